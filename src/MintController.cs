/*
 * Lets the player mint new cards for a fixed token cost, at most once per MINT_WAIT seconds. Start
 * copies the player's current stock counts into PendingStock. It then starts two loops: one
 * refreshes the info text twice a second, the other refreshes user data and wallet balance every
 * five seconds. A confirmed purchase calls MarketFunctions.BuyCardFromAdmin, stamps lastMint and
 * raises the expected count for that type. UpdateText reports a pending purchase until refreshed
 * stock matches the expected counts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using Roshambo.Networking;
using Roshambo.Blockchain;
using System.Text;
using Random = UnityEngine.Random;

public class MintController : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI balance;

    [SerializeField]
    CardSelector cardSelector;

    [SerializeField]
    TextMeshProUGUI info;

    [SerializeField]
    TextMeshProUGUI nextMintTime;

    /// <summary>
    /// Static, so the cooldown is kept when the mint screen is left and reopened. MinValue makes
    /// the first press pass the cooldown check.
    /// </summary>
    static DateTime lastMint = DateTime.MinValue;
    /// <summary>
    /// Cooldown in seconds between mints.
    /// </summary>
    const int MINT_WAIT = 12;

    private const float DATA_REFRESH_TIME = 5;

    void Start()
    {
        ServerManager.RefreshUserdata(() =>
        {
            cardSelector.UpdateCardCounts();
        });

        foreach (var type in RSBE.CardTypes)
        {
            // Copied from Static.playerData as it stands at Start; the refresh callback above does
            // not update these values.
            PendingStock[type] = Static.playerData.stock[type].Count;
        }
        StartCoroutine(refreshText());
        StartCoroutine(refreshBalances());
        getWalletBalance();
    }

    /// <summary>
    /// Expected owned count per card type. It is set from the stock at Start and raised by one for
    /// each successful mint, and PurchaseIsPending compares it with the actual stock.
    /// </summary>
    static Dictionary<RSBE.TYPE, int> PendingStock = new Dictionary<RSBE.TYPE, int>();

    public void OnTokenPressed(int token_type)
    {
        var now = DateTime.Now;
        var difference = now - lastMint;
        double total_diff = difference.TotalSeconds;

        // Don't let users buy tokens within MINT_WAIT seconds
        if (total_diff > MINT_WAIT)
        {
            StartCoroutine(confirmToBuyToken(token_type));
        }
        else
        {
            // Five seconds after a mint, Math.Ceiling(12 - 5) gives 7 seconds to wait; 11.2
            // seconds after, it gives 1.
            var remaining = Math.Ceiling(MINT_WAIT - total_diff);

            Debug.LogWarning(string.Format("Please wait {0} seconds till next minting", remaining));
            Static.modal.ShowMessage("", string.Format("{0} : {1}", Lang.Say("wait_minting"), remaining), Lang.Say("OK"), () => { });
        }
    }

    void buyToken(int token_type, Action<bool> callback)
    {
        // The catch only covers exceptions that reach this call; the purchase result itself
        // arrives through the callback.
        try
        {
            StartCoroutine(MarketFunctions.BuyCardFromAdmin(token_type, callback));
        }
        catch (System.Exception e)
        {
            Main.Error(string.Format("Buy token error: {0}", e));
        }
    }

    IEnumerator refreshBalances()
    {
        while (true)
        {
            ServerManager.RefreshUserdata(() =>
            {
                cardSelector.UpdateCardCounts();
            });
            getWalletBalance();

            yield return new WaitForSeconds(DATA_REFRESH_TIME);
        }
    }

    void getWalletBalance()
    {
        // Skips the request when the component is inactive, because StartCoroutine fails on an
        // inactive object.
        if (this.isActiveAndEnabled)
        {
            StartCoroutine(WalletManager.getAccountBalance(Static.walletAddress, (decimal bal) =>
            {
                balance.text = Lang.Say("Eth") + ": " + bal.ToString();
            }));
        }
    }

    IEnumerator confirmToBuyToken(int token_type)
    {
        var cardName = RSBE.TypeToName(RSBE.IntToType(token_type));

        string message = Lang.Say("confirm_minting") + Lang.Say(cardName) + string.Format(" @ {0}", Static.TOKEN_COST) + Lang.Say("card_cost");

        // Here choice 1 is the first label, BUY. Any other choice, such as 2 for CANCEL, ends
        // without buying.
        Option opt = new Option(new string[2] { Lang.Say("BUY"), Lang.Say("CANCEL") });
        Static.modal.ShowOption(Lang.Say("BUY TOKEN"),
                        message,
                        opt);
        // Polls once per frame until the modal records a choice.
        while (opt.choice == 0) { yield return null; }
        if (opt.choice == 1)
        {
            Static.modal.ShowBlockchainProcess(Lang.Say("minting").ToUpper());
            buyToken(token_type, (bool success) =>
            {
                Static.modal.EndBlockchainProcess();
                if (success)
                {
                    Static.modal.ShowMessage(Lang.Say("minted_confirmed_header"), Lang.Say("minted_confirmed_body"));
                    // The cooldown starts only after a successful mint, so a failed attempt can be
                    // retried at once.
                    lastMint = DateTime.Now;
                    // Counts the new card as expected before the stock shows it, which makes
                    // PurchaseIsPending true until refreshed user data catches up.
                    PendingStock[RSBE.IntToType(token_type)] += 1;
                    Debug.Log(string.Format("{0} purchased from mint", token_type));
                    // Waits two seconds before re-reading the balance and user data, using the
                    // Routines helper rather than this component.
                    Routines.waitAndDo(2, () =>
                    {
                        getWalletBalance();

                        ServerManager.RefreshUserdata(() =>
                        {
                            cardSelector.UpdateCardCounts();
                        });
                    }
                    );
                }
                else
                {
                    Static.modal.ShowMessage("", Lang.Say("mint_error"));
                    Main.Error("Error minting token");
                }
            });
        }
    }

    IEnumerator refreshText()
    {
        while (true)
        {
            UpdateText();
            yield return new WaitForSeconds(0.5f);
        }
    }
    /// <summary>
    /// A type whose owned count differs from its expected count in either direction counts as
    /// pending. For example, expecting 4 rocks while owning 3 reports a pending purchase.
    /// </summary>
    static bool PurchaseIsPending()
    {
        var stockOwned = Static.playerData.stock;

        foreach (var type in RSBE.CardTypes)
        {
            if (stockOwned[type].Count != PendingStock[type])
            {
                return true;
            }
        }
        return false;
    }

    void UpdateText()
    {
        var now = DateTime.Now;
        var difference = now - lastMint;
        var seconds = difference.TotalSeconds;

        // Zero or less shows the ready text. For example, 3.5 seconds after a mint,
        // Math.Ceiling(8.5) shows 9.
        var remaining = Math.Ceiling(MINT_WAIT - seconds);
        nextMintTime.text = remaining > 0 ? Lang.Say("mint_wait") + string.Format(": {0}", remaining) : Lang.Say("mint_ready");

        StringBuilder text = new StringBuilder();
        text.Append(Lang.Say("Token Cost") + string.Format(": {0}\n\n", Static.TOKEN_COST));

        if (PurchaseIsPending())
        {
            text.Append(Lang.Say("purchase_pending"));
        }
        info.text = text.ToString();
    }

}
