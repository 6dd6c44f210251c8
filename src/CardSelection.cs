/*
 * Tracks which cards a player has placed on a grid of RSBE.cardGridSize slots, with null marking
 * an empty slot. AddCard and RemoveCard keep four things in step: the slot array, each card's own
 * position, Count and the static SelectedCards id list. SelectedCards is shared by every
 * selection. ReturnCardToStock moves cards back into the stock in Static.playerData.
 * ManageCardSelections handles selections still held for matches listed in Static.MatchHistory.
 */
using System.Collections.Generic;
using UnityEngine;
using static RSBE;
public class CardSelection {
    
  static  CardSelection  PlaceholderSelection;
  /// <summary>
  /// Because this list is static, it collects ids from all selections together, and
  /// PlayerData.ToString reports its size.
  /// </summary>
  public static List<int> SelectedCards = new List<int>();
    public CardData[] cards {get; private set;} 
    public string matchID { get; private set;}
    bool assigned => matchID != null;
    public int Count { get; private set; }

    /// <summary>
    /// A new array is built on each read with every slot true, so changing one copy does not affect
    /// the next.
    /// </summary>
    public static bool[] fullLayout {
        get {
            bool[] layout = new bool[RSBE.cardGridSize];
            for (int ix = 0; ix < RSBE.cardGridSize; ix++) {
                layout[ix] = true;
            }
            return layout;
        }
    }

    public CardSelection() {
        cards = new CardData[RSBE.cardGridSize];
        this.Count = 0;
    }


    public void AssignToMatch(string id) {
            matchID = id;
        }
    /// <summary>
    /// A card refused for an occupied slot is left as it was and not recorded in SelectedCards.
    /// </summary>
    public bool AddCard(CardData card, int position) {
        // The position must lie between 0 and cardGridSize-1; an index outside that range throws
        // instead of returning false.
        if (cards[position] != null) {
            return false;
        }
        SelectedCards.Add(card.id);
        card.position = position;
        cards[position] = card;
        card.Select(position);
        Count++;
        return true;
    }
    public CardData RemoveCard(int position) {
        // An out-of-range position returns the shared NoCard rather than throwing. Each successful
        // removal lowers Count by one.
        if (position >= 0 && position < RSBE.cardGridSize ) {
            CardData card = cards[position];
            SelectedCards.Remove(card.id);
            card.Deselect();
            cards[position] = null;
            Count--;
            return card;
        } 
        return CardData.NoCard;  
    }

    
    public void Clear() {
        cards = new CardData[RSBE.cardGridSize];
        this.Count = 0;

    }
    public static CardSelection Placeholder(bool[] layout) {


        string debugLayout = "";
        foreach (var item in layout) {
            debugLayout += item? " ! " : " - ";
        }
        Debug.LogWarning("Placehodler layout "+debugLayout);


        PlaceholderSelection = new CardSelection();
        for (int ix = 0; ix < RSBE.cardGridSize; ix++) {
            if (layout[ix]) {
                // Each slot marked true gets a dummy card whose id is (ix+1)*-10, so slot 0 gets
                // -10 and slot 2 gets -30. The id is taken back out of SelectedCards at once, so
                // placeholders do not count as selected.
                CardData card = new CardData((ix+1)*-10, TYPE.NONE, "placeholder");
                PlaceholderSelection.AddCard(card, ix);
                SelectedCards.Remove(card.id);
            }

        }
        return PlaceholderSelection;
  
    }
    public void ReturnCardToStock (int index) {
        CardData card = cards[index];
        if (card == null) { return; }
        Debug.Log($"Return card {card.id}, {card.type} to stock");
        // Removal goes by the card's stored position, which AddCard set to the same slot that
        // index names.
        RemoveCard(card.position);
        Static.playerData.stock[card.type].Add(card);
    }
    public void ReturnAllCards() {
        // Setting slots to null inside this loop is allowed, because foreach over an array does
        // not throw when elements change.
        foreach (CardData card in cards) {
            if (card != null) {
                ReturnCardToStock(card.position);
            }
        }
    }

    public override string ToString() {
        System.Text.StringBuilder sBuilder = new System.Text.StringBuilder($" | ");
        foreach (CardData cardD in cards) {
            if (cardD == null) { sBuilder.Append("___"); }
            else { sBuilder.Append(cardD.id.ToString()); }
            sBuilder.Append(" | ");
        }
          sBuilder.Append($" Count: {Count}");
          return sBuilder.ToString();
    }

    internal bool[] ToPositionArray() {
        bool[] positions = new bool[RSBE.cardGridSize];
        for (int ix = 0; ix < RSBE.cardGridSize; ix++) {
            positions[ix] = cards[ix] != null ? true : false;
        }
        return positions;
    }

    public static void ManageCardSelections() {
        Dictionary<string, CardSelection> cardSelections = Static.playerData.CardSelectionsByMatchID;

        List<MatchData> oldHistory = Static.MatchHistory;
            foreach (MatchData match in oldHistory) {
                if ( cardSelections.ContainsKey(match.id)) 
                {
                    Debug.Log("Completed or Aborted match " + match.id + " still has cards");

                    // If the next selection is still empty, the leftover selection is reused as
                    // the next one and keeps its cards. Otherwise the leftover cards go back to
                    // stock. Either way the entry leaves the dictionary.
                    if (Static.playerData.nextCardSelection.Count == 0) {
                        Static.playerData.nextCardSelection = cardSelections[match.id];
                        cardSelections.Remove(match.id);   
                    } else {
                         cardSelections[match.id].ReturnAllCards();
                         cardSelections.Remove(match.id);  
                    }
                }
            }
        
    }
}
