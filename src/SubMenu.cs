/*
 * A menu page that starts hidden. Display shows or hides it and shows the back icon only when the
 * page is displayed and usesBackButton is set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SubMenu : MonoBehaviour
{
    public bool usesBackButton = true;
    [SerializeField]
    UnityEvent onBackButton;
    [SerializeField]
    Button BackIcon;
    void Awake()
    {
        Display(false);
    }

    public void Display(bool isDisplayed)
    {
        gameObject.SetActive(isDisplayed);
        ShowBackIcon(isDisplayed && usesBackButton);
    }

    void ShowBackIcon(bool show)
    {
        BackIcon.gameObject.SetActive(show);
    }
}
