using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.RPS.ContractDefinition
{
    public class BurnFunction : BurnFunctionBase
    {
    }

    /// <summary>
    /// Destroys one of the sender's cards; declares no return.
    /// </summary>
    [Function("burn")]
    public class BurnFunctionBase : FunctionMessage
    {
        [Parameter("uint256", "tokenId", 1)]
        public virtual BigInteger TokenId { get; set; }
    }
}
