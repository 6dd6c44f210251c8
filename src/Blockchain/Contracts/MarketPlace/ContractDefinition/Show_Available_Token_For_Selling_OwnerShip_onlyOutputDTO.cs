/*
 * Decodes the available string array returned by show_Available_Token_For_Selling_OwnerShip_only.
 * Each array element becomes one List entry, in contract order.
 */
using System.Collections.Generic;
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class Show_Available_Token_For_Selling_OwnerShip_onlyOutputDTO : Show_Available_Token_For_Selling_OwnerShip_onlyOutputDTOBase { }

    [FunctionOutput]
    public class Show_Available_Token_For_Selling_OwnerShip_onlyOutputDTOBase : IFunctionOutputDTO 
    {
        [Parameter("string[]", "available", 1)]
        public virtual List<string> Available { get; set; }
    }
}
