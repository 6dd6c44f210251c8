/*
 * Drives the card-selection screen. It loads the player's pending card selection into the grid,
 * fills a dropdown with the player's active or waiting matches, and lets cards dragged from the
 * CardSelector be dropped onto grid zones. Dropdown index 0 stands for the selection for the next
 * new match. Higher indices map through matchMap to match IDs whose selections live in
 * CardSelectionsByMatchID. After each drop the grid, stock counts and dropdown labels are rebuilt,
 * so the asterisk marking matches with cards stays current. The start button either opens the
 * new-match menu or enters the chosen match, depending on the same stored index.
 */
using System.Collections.Generic;
using Roshambo.Networking;
using Roshambo.Scripts.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using static RSBE;
using Roshambo.Blockchain;

public class CardSelectController : MonoBehaviour
{
    [SerializeField] private Menu CardSelectMenu;
    [SerializeField] private CardGrid SelectionGrid;
    [SerializeField] private CardSelector cardSelector;
    [SerializeField] private TMP_Dropdown matchSelector;
    [SerializeField] private Button startMatchButton;
    [SerializeField] private TextMeshProUGUI startMatchLabel;
    /// <summary>
    /// Maps each dropdown index from 1 upward to a match ID. It is cleared and rebuilt on every
    /// LoadMatchOptions call, so it stays aligned with the option list.
    /// </summary>
    private Dictionary<int,string> matchMap = new Dictionary<int,string>();
    
    /// <summary>
    /// Static, so the chosen dropdown index outlives this component; LoadMatchOptions reapplies it
    /// and StartMatchPressed reads it.
    /// </summary>
    static int currentIndex = 0;

    const string nextMatchKey = "Next Match";

    void Start()
    {
        // The callback refreshes the stock counts once the server has returned user data.
        ServerManager.RefreshUserdata(()=>{
            cardSelector.UpdateCardCounts();
        });
        startMatchLabel.text = Lang.Say("New Match");
        
        CardSelectMenu.gameObject.SetActive(true);

        SelectionGrid.cardSelection = Static.playerData.nextCardSelection;
        SelectionGrid.loadCards();
        LoadMatchOptions();
    }
    
    void LoadMatchOptions()
    {
        matchMap.Clear();
        matchSelector.ClearOptions();
        var optionsList = new List<string>(){nextMatchKey};

        var key = 1;//First Key is 1 since 0 is default next match selection

        var selections = Static.playerData.CardSelectionsByMatchID;

        foreach(MatchData match in Static.MatchHistory)
        { 
            if(match.status == MATCH_STATUS.ACTIVE || match.status == MATCH_STATUS.WAITING)
            {
                // A leading "* " marks matches that already have at least one card chosen; e.g. ID
                // "abcdef123" against opponent Bob with cards chosen becomes "* abcde... vs.Bob".
                string matchText = (selections.ContainsKey(match.id) && selections[match.id].Count > 0 ? "* " : "")
                    +match.id.Substring(0,5)+"... vs."+match.GetOpponentName();
                optionsList.Add(matchText);
                matchMap.Add(key, match.id);
                key++;
            }
        }
        matchSelector.AddOptions(optionsList);
        matchSelector.value = currentIndex;
    }

    public void onBackButton()
    {
        SceneManager.LoadScene("GameMenu");
    }

    void OnMouseUp()
    {
        DropZone selectedZone = null;
        foreach (DropZone dropZone in SelectionGrid.dropZones)
        {
            if(dropZone.selected)
            {
                selectedZone = dropZone;
            }
        }
        if(selectedZone != null && cardSelector.draggingType != TYPE.NONE)
        {
            Debug.Log($"Droped {cardSelector.draggingType} on {selectedZone.position}");
            // Places the dragged card type at the zone's position in whichever selection the grid
            // currently shows, either the next-match one or a per-match one; options are reloaded
            // afterwards so the asterisk reflects the change.
            Static.playerData.AutoSelectCard(cardSelector.draggingType, selectedZone.position,SelectionGrid.cardSelection);
            SelectionGrid.loadCards();
            cardSelector.UpdateCardCounts();
            LoadMatchOptions();
        }
        cardSelector.ResetDraggingFace();
    }

    public void MatchSelected(int index)
    {
        SelectionGrid.ClearCards();

        currentIndex = index;
        if(index == 0)
        {//next match selected
            SelectionGrid.cardSelection = Static.playerData.nextCardSelection;
            
            startMatchLabel.text = Lang.Say("New Match");
        }
        else
        {//Enter Match With ID
            startMatchLabel.text = Lang.Say("Enter Match");
            var id = matchMap[index];
            if(Static.playerData.CardSelectionsByMatchID.ContainsKey(id))
            {
                SelectionGrid.cardSelection = Static.playerData.CardSelectionsByMatchID[id];
            } 
            else
            {
                // Creates and stores an empty selection for this match, so later drops are kept
                // under its ID.
                SelectionGrid.cardSelection = Static.playerData.CardSelectionsByMatchID[id] = new CardSelection();
            }
        }
        

        SelectionGrid.loadCards();

        Debug.Log("Match: "+matchSelector.options[matchSelector.value].text+"selection: "+SelectionGrid.cardSelection);
        
    }

    public void StartMatchPressed()
    {
        if(currentIndex == 0)
        {
            // Started on Static.routines rather than on this component, because the coroutine
            // replaces this scene.
            Static.routines.StartCoroutine(GameMenuController.LoadWithNewMatchMenu());
        }
        else
        {
            ServerManager.EnterMatch(matchMap[currentIndex]);
        }
    }
}
