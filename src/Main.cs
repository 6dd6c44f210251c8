/*
 * Boot sequence. It disables Unity logging and initializes localization. One frame later it keeps
 * the persistant object alive across scene loads, loads the stored user data, publishes the
 * routines runner and background to Static, and loads the main menu.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections;
using Nethereum.Web3;
using System.Collections.Generic;
using Roshambo.Networking;

public class Main : MonoBehaviour
{

    public static bool useDebugPanel = true;

    [SerializeField]
    GameObject persistant;
    [SerializeField]
    GameObject BG;
    [SerializeField]
    Animator bgAnim;
    [SerializeField]
    MonoBehaviour routines;

    void Start()
    {
        // Turns off all Debug output from this point on, including the Debug.Log and LogError
        // calls made later.
        Debug.unityLogger.logEnabled = false;

        Lang.Initialize();

        StartCoroutine(StartRoutine());
    }

    IEnumerator StartRoutine()
    {

        yield return null;

        // Must run before the scene change at the end, or the persistant object would be unloaded
        // with this scene.
        DontDestroyOnLoad(persistant);

        Storage.Init();
        Storage.LoadUserData();
        Debug.Log("Username " + Static.username + " Email: " + Static.email + " Public Key: " + Static.walletAddress);

        if (Storage.UserDataExists())
        {
            Debug.Log("There is user data");
        }

        Static.routines = routines;
        Static.mainBg = BG;
        bgAnim.SetTrigger("BGDolly");
        SceneManager.LoadScene("MainMenu");

    }

    /// <summary>
    /// Logs the error and shows it in the shared modal, so Static.modal must already be set.
    /// </summary>
    public static void Error(string err)
    {
        Debug.LogError(err);
        Static.modal.ShowError(err);
    }
}
