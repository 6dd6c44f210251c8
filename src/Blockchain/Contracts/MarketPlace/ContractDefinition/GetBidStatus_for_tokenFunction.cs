/*
 * Query message for getBidStatus_for_token, taking one token id.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class GetBidStatus_for_tokenFunction : GetBidStatus_for_tokenFunctionBase
    {
    }

    /// <summary>
    /// The result type is set to GetBidStatus_for_tokenOutputDTO because the contract returns three
    /// values instead of one.
    /// </summary>
    [Function("getBidStatus_for_token", typeof(GetBidStatus_for_tokenOutputDTO))]
    public class GetBidStatus_for_tokenFunctionBase : FunctionMessage
    {
        [Parameter("uint256", "tokenId", 1)]
        public virtual BigInteger TokenId { get; set; }
    }
}
