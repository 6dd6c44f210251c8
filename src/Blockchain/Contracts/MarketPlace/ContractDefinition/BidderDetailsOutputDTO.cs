/*
 * Holds seven decoded outputs that describe a token's bidding state. Nethereum places each ABI
 * output into the property whose Parameter order number matches its position in the returned data.
 */
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Nethereum.ABI.FunctionEncoding.Attributes;

namespace Blockchain.Contracts.MarketPlace.ContractDefinition
{
    public class BidderDetailsOutputDTO : BidderDetailsOutputDTOBase { }

    [FunctionOutput]
    public class BidderDetailsOutputDTOBase : IFunctionOutputDTO 
    {
        /// <summary>
        /// Order numbers 1 to 7 must follow the contract's output order exactly. Reordering or
        /// renumbering these attributes shifts each decoded value into a different property.
        /// </summary>
        [Parameter("bool", "is_available", 1)]
        public virtual bool Is_available { get; set; }
        [Parameter("address", "owner", 2)]
        public virtual string Owner { get; set; }
        [Parameter("uint256", "max_bid", 3)]
        public virtual BigInteger Max_bid { get; set; }
        [Parameter("uint256", "reserve_price", 4)]
        public virtual BigInteger Reserve_price { get; set; }
        [Parameter("address", "bid_winner", 5)]
        public virtual string Bid_winner { get; set; }
        [Parameter("bool", "bid_close", 6)]
        public virtual bool Bid_close { get; set; }
        [Parameter("bool", "ownershipOnly", 7)]
        public virtual bool OwnershipOnly { get; set; }
    }
}
