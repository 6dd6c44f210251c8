/*
 * Starts a card drag on the linked CardSelector, using this element's configured type, as soon as
 * the pointer is pressed on it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using static RSBE;

public class DragHandeler : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private CardSelector selector;
    [SerializeField] private TYPE type; //Field set in editor
    public void OnPointerDown(PointerEventData eventData)
    {
        selector.StartDrag(type);
    }
}
