/*
 * Holds one card's id, type, owner and grid slot, where position -1 means not placed. Select sets
 * the slot and Deselect resets it to -1.
 */
using UnityEngine;
using static RSBE;
public class CardData
{
    /// <summary>
    /// A single shared sentinel with id -1 and type NONE. Lookups return it instead of null when no
    /// card is found.
    /// </summary>
    public static readonly CardData NoCard = new CardData(-1, TYPE.NONE, "");

    public int id { get; private set; }
    public TYPE type { get; private set; }
    public string owner { get; private set; }
public  int position  { get; set; }

public bool isNoCard => type == TYPE.NONE;

public CardData(int id, TYPE type, string owner) {
    this.id = id;
    this.type = type;
    this.owner = owner;
    this.position = -1;
}

public void setOwner(string newOwner) {
    this.owner = newOwner;
}

    public void Select(int position) {
        this.position = position;
    }

    public void Deselect() { 
        this.position = -1;
     }

     public override string ToString() {
        return $"Card id: {id}, type {TypeToName(type)}, position: {position}, owner: {owner}";
     }
}
