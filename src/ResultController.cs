/*
 * Shows the end-of-match screen from values handed over through static fields. setResult must be
 * called before this scene's Start, which reads result, player and opponent to fill the text,
 * names and star arcs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Roshambo.Scripts.Gameplay;
using TMPro;
using Roshambo.Networking;

public class ResultController : MonoBehaviour
{
    /// <summary>
    /// Static, so the values survive the scene load between setResult and Start.
    /// </summary>
    static string result;
    static GamePlayer player;
    static GamePlayer opponent;

    [SerializeField]
    StatBox playerStats;
    [SerializeField]
    StatBox opponentStats;
    [SerializeField]
    StarArc playerStarArc;
    [SerializeField]
    StarArc opponentStarArc;
    [SerializeField]
    TextMeshProUGUI ResultText;



    void Start()
    {

        ResultText.text = result;

        //For UI update
        playerStats.UpdateData(player.data.username, null);
        opponentStats.UpdateData(opponent.data.username, null);

        playerStarArc.SetStarCount(player.stars);
        opponentStarArc.SetStarCount(opponent.stars);
    }

    public void Exit()
    {
        SceneManager.LoadScene("GameMenu", LoadSceneMode.Single);
    }

    public static void setResult(string _result, GamePlayer _player, GamePlayer _opponent)
    {
        result = _result;
        player = _player;
        opponent = _opponent;
    }

}
