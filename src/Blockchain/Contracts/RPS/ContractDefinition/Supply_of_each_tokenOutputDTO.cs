using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;

namespace Blockchain.Contracts.RPS.ContractDefinition
{
    public class Supply_of_each_tokenOutputDTO : Supply_of_each_tokenOutputDTOBase { }

    [FunctionOutput]
    public class Supply_of_each_tokenOutputDTOBase : IFunctionOutputDTO 
    {
        [Parameter("uint256", "", 1)]
        public virtual BigInteger ReturnValue1 { get; set; }
    }
}
