/*
 * Output type for a call that returns one address. Because the parameter name is empty, the value
 * is matched by position alone.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class ErcOutputDTO : ErcOutputDTOBase { }

    [FunctionOutput]
    public class ErcOutputDTOBase : IFunctionOutputDTO 
    {
        [Parameter("address", "", 1)]
        public virtual string ReturnValue1 { get; set; }
    }
}
