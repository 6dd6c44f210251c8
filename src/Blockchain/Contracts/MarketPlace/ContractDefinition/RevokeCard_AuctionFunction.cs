/*
 * Transaction message for revokeCard_Auction, carrying one uint256 token id. No output type is
 * declared, so no result is decoded.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class RevokeCard_AuctionFunction : RevokeCard_AuctionFunctionBase
    {
    }

    [Function("revokeCard_Auction")]
    public class RevokeCard_AuctionFunctionBase : FunctionMessage
    {
        [Parameter("uint256", "tokenid_", 1)]
        public virtual BigInteger Tokenid_ { get; set; }
    }
}
