/*
 * Base for drop targets. CardIsPlaced is virtual and empty here, so subclasses can react to a
 * placed card.
 */
using UnityEngine;
using Roshambo.Scripts.Gameplay;

public class DropPlace : MonoBehaviour {

    public virtual void CardIsPlaced(DragAndDrop card)
    {

    }

}
