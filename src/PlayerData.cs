/*
 * Holds one player's counters, their card stock split into ROCK, PAPER and SCISSORS lists, and
 * their card selections keyed by match id. Cards move from stock into a CardSelection through
 * AutoSelectCard and go back through CardSelection.ReturnCardToStock. The selection being built
 * for the coming match lives in nextCardSelection until assignNextCardsToMatch files it under a
 * real match id.
 */
using System.Collections.Generic;
using UnityEngine;
using static RSBE;

public class PlayerData {
    public string username {get; private set;}
    public string email {get; private set;}
    public void AddCard(CardData card) {
        stock[card.type].Add(card);
    }
    public void RemoveCard(CardData card) {
        stock[card.type].Remove(card);
    }

    /// <summary>
    /// Only the three keys set by resetStock exist, so any other TYPE passed to AddCard, RemoveCard
    /// or the lookups throws KeyNotFoundException.
    /// </summary>
    public Dictionary <TYPE , List<CardData>> stock {get; private set;}
    public int stars { get; set;}
    public int cards { get; set;}
    public int number {get; set;}
    public Dictionary <string, CardSelection> CardSelectionsByMatchID = new Dictionary<string, CardSelection>();
    public CardSelection nextCardSelection = new CardSelection();
    public int cardDebt {get; set;}
    
    public static string NEXT_MATCH = "next_match";
    

    public PlayerData(string username) {
        this.username = username;
        resetStock();
        this.number = 0;
        this.stars = 0; 
        this.cards =0;
        this.CardSelectionsByMatchID[NEXT_MATCH] = nextCardSelection;
    }

    public void assignNextCardsToMatch(string matchID) {
        this.nextCardSelection.AssignToMatch(matchID);
        this.CardSelectionsByMatchID[matchID] = this.nextCardSelection;
        // The fresh selection starts empty, so the selection just filed can no longer be changed
        // through nextCardSelection.
        this.nextCardSelection = new CardSelection();
    }
    
    public void resetStock() {
        // Replacing the dictionary drops every card that was held before.
        stock = new Dictionary<TYPE, List<CardData>>();
        stock[TYPE.ROCK] = new List<CardData>();
        stock[TYPE.PAPER] = new List<CardData>();
        stock[TYPE.SCISSORS] = new List<CardData>();
    }

     public bool AutoSelectCard(TYPE type, int position, CardSelection selection) {
        // If the slot is taken, this fails without touching stock. Otherwise the front card of
        // that type is placed and then removed from the front of its list.
        if (selection.cards[position] != null) { return false; }
        CardData card = getFirstCard(type);
        if (!card.isNoCard) {
            card.Select(position);
            selection.AddCard(card, position);
            stock[type].RemoveAt(0);

            Debug.Log($"Selecting {card.id} at position {position}");

            return true;
            }

        Debug.Log("NO CARD FOUND FOR SELECTION");
        return false;
    }

    public CardData GetCardByTypeAndID(TYPE type, int id) {
        if (stock[type].Count > 0) {
            CardData card = stock[type].Find(card => card.id == id);
            if(card != null) {
                return card;
            }
        }
        return CardData.NoCard;
    }

    /// <summary>
    /// On empty stock this returns NoCard and removes nothing.
    /// </summary>
    public CardData RemoveFirstCard(TYPE type) {
        CardData card = getFirstCard(type);
        if (!card.isNoCard) RemoveCard(card);
        return card;
    }
    private CardData getFirstCard(TYPE type) {
        // Returns the front card without removing it from the list.
        if (stock[type].Count > 0) { return stock[type][0]; }
        return CardData.NoCard;
    }

    public override string ToString() {
        return $"Player {username} num: {number} " 
        + $"\nRock: {stock[TYPE.ROCK].Count} " 
        + $" PAPER: {stock[TYPE.PAPER].Count}" 
        + $" Scissors: {stock[TYPE.SCISSORS].Count}"
        + $" Selected: {CardSelection.SelectedCards.Count}";
    }
}
