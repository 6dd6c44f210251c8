using SimpleJSON;
using static RSBE;

/// <summary>
/// One card offered on the market, as the server lists it.
/// </summary>
public class MarketListingData {
    public TYPE cardType { get; private set; }
    public int cardID { get; private set; }
    public int currentBid { get; private set; }
    public int bidCount { get; private set; }
    public string seller { get; private set; }

    public static MarketListingData FromJsonNode(JSONNode node) {
        return new MarketListingData {
            cardType = NameToType(node["token_type"]),
            cardID = node["token_id"],
            currentBid = node["current_bid"],
            bidCount = node["bid_count"],
            seller = node["seller"],
        };
    }

    public override string ToString() {
        return $"Listing {TypeToName(cardType)} id: {cardID}, bid: {currentBid}, bids: {bidCount}, seller: {seller}";
    }
}
