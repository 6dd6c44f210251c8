/*
 * Shows the total supply of rock, paper and scissors cards and refreshes it every refreshRate
 * seconds. Each pass reads the totals from CardFunctions first and then calls UpdateSupply.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Roshambo.Blockchain;

public class Counter : MonoBehaviour {

    /// <summary>
    /// Static, so changing it affects every Counter; the loop reads it again before each wait.
    /// </summary>
    public static float refreshRate = 5f;

    [SerializeField]
    Text rockCount;
    [SerializeField]
    Text paperCount;
    [SerializeField]
    Text scissorCount;

    // Restarts the refresh each time the object is shown again
    void OnEnable () {
        // Starts a loop on each enable. Deactivating the GameObject stops the running loop.
        StartCoroutine(refreshTotals());
    }
	
	// Update is called once per frame
	void Update () {

	}

    public void UpdateCounter()
    {
        foreach (RSBE.TYPE type in new RSBE.TYPE[] { RSBE.TYPE.ROCK, RSBE.TYPE.PAPER, RSBE.TYPE.SCISSORS })
        {
            setCountForType(type);
        }
    }

    public void setCountForType(RSBE.TYPE cardType)
    {
        Text text;
        switch (cardType)
        {
            case RSBE.TYPE.ROCK:
                text = rockCount;
                break;
            case RSBE.TYPE.PAPER:
                text = paperCount;
                break;
            case RSBE.TYPE.SCISSORS:
                text = scissorCount;
                break;
            // Any type other than the three shown is logged and leaves all texts unchanged.
            default: Debug.Log("Invalid Type Used"); return;
        }
        var count = CardFunctions.getTotalSupply(cardType);
        setCount(text, count);
    }

    void setCount(Text textbox, int count)
    {
        // Counts above 1000 are shown in whole thousands, cut down rather than rounded: 1999 shows
        // as 1k, while exactly 1000 shows as 1000.
        if (count > 1000)
        {
            textbox.text = ((int)(count/1000f)).ToString() + "k";
        }
        else {
            textbox.text = count.ToString();
        }
    }

    private IEnumerator refreshTotals()
    {
        while (true)
        {
            UpdateCounter();
            CardFunctions.UpdateSupply();
            yield return new WaitForSeconds(refreshRate);
        }
    }
}
