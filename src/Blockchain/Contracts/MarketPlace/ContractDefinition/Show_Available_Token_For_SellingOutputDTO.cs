/*
 * Decodes the string array returned by show_Available_Token_For_Selling into a List. An empty
 * array from the contract produces an empty list.
 */
using System.Collections.Generic;
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class Show_Available_Token_For_SellingOutputDTO : Show_Available_Token_For_SellingOutputDTOBase { }

    [FunctionOutput]
    public class Show_Available_Token_For_SellingOutputDTOBase : IFunctionOutputDTO 
    {
        [Parameter("string[]", "available", 1)]
        public virtual List<string> Available { get; set; }
    }
}
