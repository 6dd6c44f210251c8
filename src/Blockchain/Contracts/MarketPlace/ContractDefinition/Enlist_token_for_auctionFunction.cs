/*
 * Transaction message that sends three uint256 arguments to enlist_token_for_auction, in the order
 * given by the Parameter numbers.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class Enlist_token_for_auctionFunction : Enlist_token_for_auctionFunctionBase
    {
    }

    [Function("enlist_token_for_auction")]
    public class Enlist_token_for_auctionFunctionBase : FunctionMessage
    {
        [Parameter("uint256", "tokenId", 1)]
        public virtual BigInteger TokenId { get; set; }
        [Parameter("uint256", "token_reserve_price", 2)]
        public virtual BigInteger Token_reserve_price { get; set; }
        /// <summary>
        /// The auction type is passed as a raw number. The meaning of each value is decided by the
        /// contract, not by this class.
        /// </summary>
        [Parameter("uint256", "auction_type", 3)]
        public virtual BigInteger Auction_type { get; set; }
    }
}
