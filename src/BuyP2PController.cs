/*
 * Shows the peer-to-peer market. On Start it fetches the wallet balance and all market items, and
 * builds one MarketListing prefab for each JSON entry. Each listing keeps a reference back to this
 * controller and calls ShowDetails when viewed. ShowDetails fills the detail text and card and
 * then reveals the detail panel. Old listings are destroyed only when a later fetch gets a 200
 * response.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Roshambo.Scripts.Gameplay;
using Roshambo.Blockchain;
using System.Text;

public class BuyP2PController : MonoBehaviour
{
    [SerializeField]
    GameObject prefabListing;
    [SerializeField]
    GameObject listingsScrollContent;

    [SerializeField]
    GameObject detailUI;
    [SerializeField]
    TextMeshProUGUI details;
    [SerializeField]
    Card detailCard;

    [SerializeField]
    TextMeshProUGUI balance;

    List<MarketListing> listings = new List<MarketListing>();

    void Start()
    {
        getWalletBalance();
        GetListings();
        resetDetails();
        details.text = Lang.Say("p2p_buy_nothing_selected");
    }

    void resetDetails()
    {
        detailUI.SetActive(false);
    }

    /// <summary>
    /// Builds four lines: type, ID, current bid and bid count. The labels and the type name are
    /// passed through Lang.Say.
    /// </summary>
    public void ShowDetails(MarketListing listing)
    {
        var data = listing.listingData;

        StringBuilder cardDetailString = new StringBuilder();
        cardDetailString.Append(Lang.Say("type").ToUpper() + ": " + Lang.Say(RSBE.TypeToName(data.cardType)).ToUpper() + "\n");
        cardDetailString.Append(Lang.Say("ID") + ": " + data.cardID.ToString() + "\n");
        cardDetailString.Append(Lang.Say("current bid").ToUpper() + ": " + data.currentBid + "\n");
        cardDetailString.Append(Lang.Say("bids").ToUpper() + ": " + data.bidCount + "\n");

        details.text = cardDetailString.ToString();

        detailUI.SetActive(true);
        detailCard.setCardData(new CardData(data.cardID, data.cardType, data.seller));
    }

    public void GetListings()
    {
        StartCoroutine(RequestAllItems());
    }

    IEnumerator RequestAllItems()
    {
        // The using declaration disposes the request when the coroutine finishes.
        using var req = UnityWebRequest.Get(API.MARKET_ALL_ITMES);
        yield return req.SendWebRequest();

        // On an HTTP or network error, the existing listings stay on screen and nothing is
        // rebuilt.
        if (req.isHttpError || req.isNetworkError)
        {
            Debug.LogError("Web request failed at Market Get All Items");
        }
        else
        {
            if (req.responseCode == 200)
            {
                // Clearing waits for a successful response, so a failed refresh leaves the
                // previous listings in place.
                clearListings();
                var rootnode = SimpleJSON.JSON.Parse(req.downloadHandler.text);
                // Each child of the root JSON node becomes one listing; an empty array leaves the
                // list empty.
                foreach (var node in rootnode.Children)
                {
                    var jsonlisting = MarketListingData.FromJsonNode(node);
                    Debug.Log(jsonlisting);
                    listings.Add(fabricateListing(jsonlisting));
                }
            }
            else
            {
                Debug.LogError("Something went wrong");
            }
        }
        yield return null;
    }

    MarketListing fabricateListing(MarketListingData listingData)
    {
        var listing = Instantiate(prefabListing, listingsScrollContent.transform).GetComponent<MarketListing>();
        // The controller reference is set before the listing is used, because the listing's view
        // button calls back into ShowDetails.
        listing.controller = this;
        listing.LoadFromData(listingData);
        return listing;
    }
    void clearListings()
    {
        foreach (var listing in listings)
        {
            Destroy(listing.gameObject);
        }
        listings.Clear();
    }

    void getWalletBalance()
    {
        // The balance text is set whenever the callback fires, with the wallet label localized and
        // upper-cased.
        StartCoroutine(WalletManager.getAccountBalance(Static.walletAddress, (decimal bal) =>
        {
            balance.text = Lang.Say("wallet").ToUpper() + ": " + bal.ToString();
        }));
    }


}
