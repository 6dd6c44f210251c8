/*
 * Query message for getBidStatus_for_token_ownership, taking one token id.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class GetBidStatus_for_token_ownershipFunction : GetBidStatus_for_token_ownershipFunctionBase
    {
    }

    /// <summary>
    /// The output type points to GetBidStatus_for_token_ownershipOutputDTO because the call returns
    /// a bool, an address and a uint256 together.
    /// </summary>
    [Function("getBidStatus_for_token_ownership", typeof(GetBidStatus_for_token_ownershipOutputDTO))]
    public class GetBidStatus_for_token_ownershipFunctionBase : FunctionMessage
    {
        [Parameter("uint256", "tokenId", 1)]
        public virtual BigInteger TokenId { get; set; }
    }
}
