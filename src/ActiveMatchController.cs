/*
 * Lists the player's active and waiting matches as prefab instances under a scroll content object,
 * and rebuilds that list every five seconds. Start builds the list once from Static.MatchHistory
 * and then starts a loop that calls Refresh. Refresh runs UpdateMatchHistory and rebuilds the
 * listings in its callback. Each rebuild destroys the existing MatchListing children, creates one
 * per qualifying match, shows or hides the empty message and resizes the content height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Roshambo.Networking;
using Nethereum.Contracts.ContractHandlers;
using Nethereum.JsonRpc.Client;
using static Roshambo.Networking.ServerManager;

public class ActiveMatchController : MonoBehaviour
{
    #region Vars

    #region Inspector Elements
    /// <summary>
    /// Not read by the listing code.
    /// </summary>
    [SerializeField]
    int listingsPerPage = 10;

    [SerializeField]
    GameObject ListingPrefab;

    [SerializeField]
    GameObject ScrollContent;

    [SerializeField]
    TextMeshProUGUI noMatchesMessage;
    #endregion

    int currentPage = 0;
    float listingHieght = 170f; // Height of each listing Prefab
    List<GameObject> matches = new List<GameObject>();

    /// <summary>
    /// Static, so the last logged count is shared by every instance and kept across scene loads; it
    /// only decides whether the log line is written.
    /// </summary>
    static int activeListings = 0;

    #endregion

    // Use this for initialization

    void Awake()
    {
        noMatchesMessage.text = Lang.Say("no_active_matches");
        noMatchesMessage.gameObject.SetActive(false);
    }

    void Start()
    {
        LoadMatchListings();
        StartCoroutine(RefreshCoroutine());
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Call directly from code
    /// </summary>
    public void Refresh()
    {
        StartCoroutine(UpdateMatchHistory(() =>
        {
            LoadMatchListings();
        }));
    }


    /// <summary>
    /// Runs for as long as the component lives, and starts a Refresh every five seconds without
    /// waiting for the previous history update to finish.
    /// </summary>
    IEnumerator RefreshCoroutine()
    {
        while (true)
        {
            Refresh();
            yield return new WaitForSeconds(5);
        }
    }

    public void getPageOfListings(int page)
    {

    }

    public void LoadMatchListings()
    {
        // Destroy takes effect at the end of the frame, so the old and new listings exist side by
        // side until then.
        var listings = ScrollContent.GetComponentsInChildren<MatchListing>();
        foreach (var listing in listings)
        {
            Destroy(listing.gameObject);
        }

        int count = 0;

        foreach (var matchData in Static.MatchHistory)
        {
            // Only ACTIVE and WAITING matches get a listing; every other status is skipped and is
            // not counted.
            if (matchData.status == RSBE.MATCH_STATUS.ACTIVE || matchData.status == RSBE.MATCH_STATUS.WAITING)
            {
                var m = Instantiate(ListingPrefab, ScrollContent.transform).GetComponent<MatchListing>();
                m.LoadMatch(matchData);
                count++;
            }
        }

        if (count == 0)
        {
            noMatchesMessage.gameObject.SetActive(true);
        }
        else
        {
            noMatchesMessage.gameObject.SetActive(false);
        }

        //Update the height of ScrollContent to include all Listings
        RectTransform rt = ScrollContent.GetComponent<RectTransform>();
        var newSizeDelta = rt.sizeDelta;
        // Reserves one slot beyond the listings. With 3 matches the height is 170 * 4 = 680, and
        // with none it stays at 170.
        newSizeDelta.y = listingHieght * (count + 1);
        rt.sizeDelta = newSizeDelta;

        // Logs only when the count differs from the previous rebuild, so the five-second refresh
        // does not repeat the same line.
        if (activeListings != count)
        {
            activeListings = count;
            Debug.Log(string.Format("Active matches updated. {0} listings", count));
        }
    }

}
