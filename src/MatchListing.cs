/*
 * Fills one row of the active-match list from a MatchData and keeps its ID, so the row's buttons
 * can enter or end that match through ServerManager.
 */
using Roshambo.Networking;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

using static RSBE;

public class MatchListing : MonoBehaviour
{
    public MatchData match {get; private set;}
    string id;
    [SerializeField] TextMeshProUGUI matchName;
    [SerializeField] TextMeshProUGUI startDate;
    [SerializeField] TextMeshProUGUI matchType;
    [SerializeField] TextMeshProUGUI rounds;
    [SerializeField] TextMeshProUGUI roundLength;
    [SerializeField] TextMeshProUGUI opponentName;

    public void LoadMatch(MatchData match)
    {
        id = match.id;
        this.match = match;
 
        // Shows the first 8 characters of the ID; e.g. "abcdef123456" becomes "abcdef12...".
        matchName.text = match.id.Substring(0,8)+"...";
        matchType.text = RSBE.MatchTypeAndRulesString(match.type,match.rules);
        rounds.text = match.rounds.ToString();
        roundLength.text = UTools.timeString(match.roundLength);
        opponentName.text = match.GetOpponentName();

        // DateTime.MinValue means the match has no start date yet, so the row shows the waiting
        // text instead.
        startDate.text = match.startDate != System.DateTime.MinValue ? match.startDate.ToString() : Lang.Say("waiting_to_start");
    }

    public void EnterMatch()
    {
        ServerManager.EnterMatch(id);
    }

    public void QuitMatch()
    {
        ServerManager.EndGame(id);
    }
}
