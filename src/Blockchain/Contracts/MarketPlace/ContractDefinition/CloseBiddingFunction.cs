/*
 * Transaction message for closeBidding, carrying a single token id as its uint256 argument.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class CloseBiddingFunction : CloseBiddingFunctionBase
    {
    }

    /// <summary>
    /// The Function attribute declares no output type, so nothing is decoded from this function as
    /// a result.
    /// </summary>
    [Function("closeBidding")]
    public class CloseBiddingFunctionBase : FunctionMessage
    {
        [Parameter("uint256", "tokenId", 1)]
        public virtual BigInteger TokenId { get; set; }
    }
}
