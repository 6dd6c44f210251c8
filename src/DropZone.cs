/*
 * Flags whether the mouse is over this zone, so CardSelectController can find the drop target on
 * mouse release.
 */
using UnityEngine;

public class DropZone : MonoBehaviour
{
    public bool selected {get; private set;}
    public int position;
    

    void OnMouseEnter()
    {
        selected = true;
    }
    void OnMouseExit()
    {
        selected = false;
    }
}
