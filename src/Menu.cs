/*
 * Base panel for the game menus: it hides its back button when unused and deactivates itself in
 * Awake, so menus stay hidden until shown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Menu : MonoBehaviour
{
    [SerializeField] Button MenuButton;
    [SerializeField] Button BackButton;
    [SerializeField] TextMeshProUGUI title;
    [SerializeField] private bool usesBackButton = true;
    void Awake()
    {
        if(!usesBackButton)
        {
            BackButton.gameObject.SetActive(false);
        }
        gameObject.SetActive(false);
    }

    public void OpenModalMenu()
    {
        Static.modal.ShowMenu();
    }
}
