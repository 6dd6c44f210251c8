/*
 * Handles the modal menu's buttons: log out, close the modal and return to the main menu scene, or
 * open the tutorial scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Roshambo.Networking;

public class ModalMenu : MonoBehaviour
{
    [SerializeField]
    Modal modalWindow;
    void Start()
    {
    }

    public void LogOutPressed()
    {
        ServerManager.LogOut();
        modalWindow.Close();
        SceneManager.LoadScene("MainMenu");
        
    }

    public void TutorialPressed()
    {
        SceneManager.LoadScene("Tutorial");
    }

}
