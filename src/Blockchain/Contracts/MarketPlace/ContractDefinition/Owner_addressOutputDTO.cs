/*
 * Holds the single address returned by owner_address. Position 1 is the only link between the
 * property and the output.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class Owner_addressOutputDTO : Owner_addressOutputDTOBase { }

    [FunctionOutput]
    public class Owner_addressOutputDTOBase : IFunctionOutputDTO 
    {
        [Parameter("address", "", 1)]
        public virtual string ReturnValue1 { get; set; }
    }
}
