/*
 * Transaction message for revokeCard, carrying one uint256 token id and declaring no output type.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class RevokeCardFunction : RevokeCardFunctionBase
    {
    }

    [Function("revokeCard")]
    public class RevokeCardFunctionBase : FunctionMessage
    {
        [Parameter("uint256", "tokenid_", 1)]
        public virtual BigInteger Tokenid_ { get; set; }
    }
}
