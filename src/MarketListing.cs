/*
 * One row of the market list. LoadFromData stores the listing data and fills the seller, localized
 * type and current bid texts. The view button hands this row to the BuyP2PController that created
 * it.
 */
using UnityEngine;
using TMPro;

public class MarketListing : MonoBehaviour
{

    public BuyP2PController controller;
    public MarketListingData listingData { get; private set; }

    [SerializeField]
    TextMeshProUGUI sellerText;
    [SerializeField]
    TextMeshProUGUI typeText;
    [SerializeField]
    TextMeshProUGUI bidText;

    public void LoadFromData(MarketListingData data)
    {
        this.listingData = data;
        sellerText.text = data.seller;
        typeText.text = Lang.Say(RSBE.TypeToName(data.cardType)).ToUpper();
        bidText.text = data.currentBid.ToString();

    }

    public void OnViewPressed()
    {
        controller.ShowDetails(this);
    }
}
