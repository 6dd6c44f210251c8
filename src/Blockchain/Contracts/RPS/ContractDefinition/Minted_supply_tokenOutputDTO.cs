using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;

namespace Blockchain.Contracts.RPS.ContractDefinition
{
    public class Minted_supply_tokenOutputDTO : Minted_supply_tokenOutputDTOBase { }

    [FunctionOutput]
    public class Minted_supply_tokenOutputDTOBase : IFunctionOutputDTO 
    {
        [Parameter("uint256", "", 1)]
        public virtual BigInteger ReturnValue1 { get; set; }
    }
}
