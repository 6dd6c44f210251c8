/*
 * Switches the marketplace between its home, buy, sell and mint panels, and tracks the open one in
 * currentScreen. Back from any sub-panel returns to home. Back from home leaves the marketplace:
 * to the game menu when no card debt is owed, otherwise to the debt scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MarketplaceController : MonoBehaviour
{

    enum SCREEN
    {
        MAIN,
        BUY,
        SELL,
        MINT
    }
    /// <summary>
    /// Starts as MAIN, the enum default, which matches the panels Start shows.
    /// </summary>
    SCREEN currentScreen;

    [SerializeField]
    Menu marketMain;
    [SerializeField]
    GameObject home, buying, selling, mint;

    void Start()
    {
        marketMain.gameObject.SetActive(true);
        home.SetActive(true);
        buying.SetActive(false);
        selling.SetActive(false);
        mint.SetActive(false);
    }

    public void BackButtonPressed()
    {

        if (currentScreen == SCREEN.MAIN)
        {
            checkCardDebtAndExit();
        }
        else {
            // Turns off every sub-panel, so whichever one was open is hidden.
            currentScreen = SCREEN.MAIN;
            home.SetActive(true);
            buying.SetActive(false);
            selling.SetActive(false);
            mint.SetActive(false);
        }

    }

    public void BuyPressed()
    {
        currentScreen = SCREEN.BUY;
        home.SetActive(false);
        buying.SetActive(true);
    }

    public void SellPressed()
    {
        currentScreen = SCREEN.SELL;
        home.SetActive(false);
        selling.SetActive(true);
    }

    public void BuyNewPressed()
    {
        currentScreen = SCREEN.MINT;
        home.SetActive(false);
        mint.SetActive(true);
    }

    private void checkCardDebtAndExit()
    {
        if (Static.playerData.cardDebt == 0)
        {
            SceneManager.LoadScene("GameMenu");
        }
        else
        {
            SceneManager.LoadScene("CardDebtManager");
        }
    }
}
