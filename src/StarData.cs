/*
 * Pairs a star's numeric id with its owner's id.
 */
using UnityEngine;

public class StarData {
    public int id {get; private set;}
    public string ownerID;

    public StarData(int id, string ownerID) {
        this.id = id;
        this.ownerID = ownerID;
    }
}
