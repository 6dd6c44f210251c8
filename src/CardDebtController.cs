/*
 * Lets a player pay off a card debt by dragging cards onto a drop zone and then burning them on
 * chain. Each drop takes one card out of the player's stock into selectedCards and lowers the
 * local debt counter. When the counter reaches zero, a confirmation modal opens. Cancelling hands
 * the cards back through reset. Confirming burns each card, reports the failed burns to the
 * server, then polls user data until the stored debt is cleared. It then loads the game menu, or
 * reloads the debt scene on timeout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using System.Text;
using Roshambo.Networking;

public class CardDebtController : MonoBehaviour
{
    [SerializeField]
    DropZone dropZone;
    [SerializeField]
    CardSelector cardSelector;

    [SerializeField]
    TextMeshProUGUI details;
    [SerializeField]
    TextMeshProUGUI cardList;

    /// <summary>
    /// Cards taken out of the player's stock but not yet burned; reset puts them back.
    /// </summary>
    List<CardData> selectedCards = new List<CardData>();
    /// <summary>
    /// Local countdown of cards still to drop, seeded from Static.playerData.cardDebt by reset.
    /// </summary>
    int cardDebt;

    // Use this for initialization
    void Start()
    {
        reset();
    }

    /// <summary>
    /// Returns the selected cards before re-reading the debt, so the selector counts and the debt
    /// counter agree again after a cancel or a failed burn.
    /// </summary>
    void reset()
    {
        if (selectedCards.Count > 0)
        {
            foreach (var c in selectedCards)
            {
                Static.playerData.AddCard(c);
            }
            selectedCards.Clear();
        }

        cardSelector.UpdateCardCounts();
        cardDebt = Static.playerData.cardDebt;
        updateText();
    }

    void OnMouseUp()
    {
        var cardType = RSBE.TYPE.NONE;
        CardData card = CardData.NoCard;

        if (dropZone.selected)
        {
            cardType = cardSelector.draggingType;
            // NONE means nothing is being dragged. The method returns before ResetDraggingFace is
            // reached.
            if (cardType == RSBE.TYPE.NONE) return;
            // Remove from Card Selector stock

            card = Static.playerData.RemoveFirstCard(cardType);
            selectedCards.Add(card);
            cardDebt--;
            cardSelector.UpdateCardCounts();
            updateText();
            Debug.Log(string.Format("Dropped id: {0}", card.id));

            // Only the drop that brings the counter to exactly zero opens the confirmation.
            if (cardDebt == 0)
            {
                StartCoroutine(confirmSettlement());
            }

        }
        else
        {
            Debug.Log("Not Dropped");
        }

        cardSelector.ResetDraggingFace();
    }

    IEnumerator confirmSettlement()
    {
        Debug.Log("Confirm Settlement");
        // In this code the choice matches the label position plus one: 1 is Cancel and 2 is
        // Confirm, and 0 means no answer yet.
        Option opt = new Option(new string[] { Lang.Say("Cancel"), Lang.Say("Confirm") });

        Static.modal.ShowOption(Lang.Say("ConfirmSettle_Header"),
            Lang.Say("ConfirmSettle_Body") + ":\n"
            + CardListString(),
            opt);

        // Polls once per frame until the modal records a choice.
        while (opt.choice == 0) { yield return null; }
        if (opt.choice == 1)
        {
            reset();
        }
        else
        {
            //Submit to server which removes cards from the player holding them
            StartCoroutine(settleCardDebt());
        }
    }

    IEnumerator settleCardDebt()
    {
        var burnCount = 0;
        var burnAttempts = 0;

        // Refuses to settle unless the local counter is zero and at least as many cards are
        // selected as the stored debt.
        if (cardDebt != 0 || selectedCards.Count < Static.playerData.cardDebt)
        {
            Debug.LogError("Cards have not be assigned to settle!");
            yield break;
        }

        //Try to burn all cards:
        foreach (var card in selectedCards)
        {
            // BurnCard reports through its callback. burnAttempts counts every reply, whether it
            // succeeded or not, so the wait below can end.
            Roshambo.Blockchain.CardFunctions.BurnCard(card.id, (bool success) =>
            {
                burnAttempts++;
                if (success)
                {
                    burnCount++;
                }
                else
                {
                    Debug.LogError("Burn attempt failed: did not return TX Hash");
                }
            });
        }

        // Waits until the number of replies reaches the stored debt rather than
        // selectedCards.Count. With a debt of 3, it resumes after the third callback.
        while (burnAttempts < Static.playerData.cardDebt)
        {
            yield return null;
        }

        // For example, 3 attempts with 2 successes gives 1 failed burn, and that count is passed
        // to SettleCardDebt.
        var failedAttempts = burnAttempts - burnCount;

        // Try to settle debt
        attemptToSettleDebt(failedAttempts);

        if (failedAttempts != 0)
        {
            Static.modal.ShowMessage(Lang.Say("burn_fail_header"), Lang.Say("burn_fail_body"));
            // Once fresh user data arrives, reset puts the selected cards back into the local
            // stock and re-reads the debt.
            ServerManager.RefreshUserdata(() => { reset(); });
            yield break;
        }

        Static.modal.ShowBlockchainProcess(Lang.Say("settling_card_debt"));
        ServerManager.RefreshUserdata(() => { });
        yield return new WaitForSeconds(0.2f);
        // The loop below polls up to 10 times, half a second apart, so the debt has about five
        // seconds to reach zero after the 0.2-second pause.
        float timeout = 10;

        while (Static.playerData.cardDebt > 0 && timeout > 0)
        {
            float delay = .5f;
            ServerManager.RefreshUserdata(() => { });
            timeout--;
            yield return new WaitForSeconds(delay);
        }

        if (Static.playerData.cardDebt > 0)
        {
            Debug.LogError("Debt Settlement timedout - something went wrong");
            SceneManager.LoadScene("CardDebtManager");
        }
        else
        {
            // timeout is 10 minus the polls made. If the debt cleared with no polls, the extra
            // wait is 10 - 9.2 = 0.8 seconds; after one or more polls it is zero.
            float waitTime = Mathf.Max(timeout - 9.2f, 0);
            if (waitTime > 0)
            {
                yield return new WaitForSeconds(waitTime);
            }
            Static.modal.EndBlockchainProcess();
            SceneManager.LoadScene("GameMenu");
        }
    }

    /// <summary>
    /// On failure it calls itself again with the same count from the callback, starting a new
    /// coroutine each time, until the server reports success.
    /// </summary>
    void attemptToSettleDebt(int count)
    {
        StartCoroutine(ServerManager.SettleCardDebt(count, (bool success) =>
        {
            if (success)
            {
                Debug.Log(string.Format("Card Debt set successfully at {0}", count));
            }
            else
            {
                Debug.LogWarning("Card Debt settle failed - retying");
                attemptToSettleDebt(count);
            }
        }));
    }


    void updateText()
    {
        // Uses "card" only when cardDebt is exactly 1; any other count, including zero, reads
        // "cards".
        details.text = "You currently must forfeit"
            + string.Format(" {0} ", cardDebt)
            + (cardDebt == 1 ? "card" : "cards")
            + " to continue playing. Submit a card by dragging it into the box on the right.";

        var cardString = CardListString();

        cardList.text = Lang.Say("cards_to_forfeit") + "\n" + cardString;

    }

    /// <summary>
    /// Joins each card as its type name plus its id, with a comma between entries and none after
    /// the last. An empty selection gives an empty string.
    /// </summary>
    string CardListString()
    {
        StringBuilder cardString = new StringBuilder("");
        for (int i = 0; i < selectedCards.Count; i++)
        {
            var card = selectedCards[i];
            cardString.Append(RSBE.TypeToName(card.type));
            cardString.Append(string.Format(" id: {0} ", card.id));

            if (i < selectedCards.Count - 1)
            {
                cardString.Append(", ");
            }
        }

        return cardString.ToString();
    }

    public void MarketPlacePressed()
    {
        SceneManager.LoadScene("Marketplace");
    }

    public void ProfilePressed()
    {
        SceneManager.LoadScene("Profile");
    }

    public void ModalMenuPressed()
    {
        Static.modal.ShowMenu();
    }
}
