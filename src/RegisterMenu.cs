/*
 * Validates the registration form, creates a wallet on a background thread if none exists,
 * registers the user with the server and then signs in. Start prepares a thread for createWallet,
 * and Register checks the fields and shows the first failing message. SubmitRegistration starts
 * WaitForWalletAndRegister, which waits for the wallet, posts the user data, saves it on success
 * and passes the same data to Login. Login stores the session token and loads the game menu after
 * a delay, and every failure restores the register button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Threading;
using UnityEngine.SceneManagement;
using TMPro;
using System.Collections;
using System;
using Roshambo.Blockchain;
using Roshambo.Networking;

public class RegisterMenu : MonoBehaviour
{

    [SerializeField]
    MainMenuController mainMenuController;
    [SerializeField]
    SubMenu mainMenu;
    [SerializeField]
    TextMeshProUGUI validationMessage;

    [SerializeField]
    TMP_InputField username;
    [SerializeField]
    TMP_InputField email;
    [SerializeField]
    TMP_InputField password;
    [SerializeField]
    TMP_InputField passwordRepeat;

    [SerializeField]
    Button registerButton;
    [SerializeField]
    Spinner spinner;
    [SerializeField]
    float regisrtationSuccessMessageTime = 2;


    /// <summary>
    /// A Thread can be started only once, so resetWalletCreation aborts it and builds a fresh one.
    /// </summary>
    Thread walletCreation;
    void Start()
    {
        walletCreation = new Thread(createWallet);
    }
    public void BackButtonPressed()
    {
        // Leaving while the wallet is still being created aborts that thread, so a later attempt
        // starts anew.
        if (walletCreation.IsAlive)
        {
            Debug.Log("Abort wallet creation");
            resetWalletCreation();
        }
        resetForm();
        mainMenuController.ShowMenu(mainMenu);
    }
    void resetForm()
    {
        username.text = "";
        email.text = "";
        password.text = "";
        passwordRepeat.text = "";
        spinner.Stop();
        registerButton.gameObject.SetActive(true);
        ShowValidationMessage("");
    }
    public void Register()
    {
        // Checks run in order and stop at the first failure; for example, a two-letter username
        // with an empty email reports only the username error.
        if (username.text.Length < 3)
        {
            ShowValidationMessage(Lang.Say("username_length_error"));
            return;
        }
        if (email.text.Length <= 0)
        {
            ShowValidationMessage(Lang.Say("email_empty"));
            return;
        }
        // The length check above gives an empty email its own message before format is checked.
        if (!UTools.IsValidEmail(email.text))
        {
            ShowValidationMessage(Lang.Say("email_invalid"));
            return;
        }
        if (password.text.Length < RSBE.PASSWORD_MIN_LENGTH)
        {
            ShowValidationMessage(Lang.Say("password_length_error"));
            return;
        }
        if (password.text != passwordRepeat.text)
        {
            ShowValidationMessage(Lang.Say("password_mismatch"));
            return;
        }
        ShowValidationMessage("");
        SubmitRegistration();
    }

    void SubmitRegistration()
    {
        registerButton.gameObject.SetActive(false);
        spinner.Spin();

        StartCoroutine(WaitForWalletAndRegister());


    }

    /// <summary>
    /// Runs on the background thread. An abort clears the static address and key, so the next
    /// attempt finds no address and creates a wallet again.
    /// </summary>
    private void createWallet()
    {
        try
        {
            WalletManager.CreateAccount(password.text);
        }
        catch (ThreadAbortException)
        {
            Static.walletAddress = null;
            Static.PrivateKey = null;
            
        }

        Debug.Log("Wallet Creation addr: " + Static.walletAddress);

    }

    public void resetWalletCreation() {
        walletCreation.Abort();
        walletCreation = new Thread(createWallet);
    }

    IEnumerator WaitForWalletAndRegister()
    {
        // A thread still running from an earlier submit is aborted and replaced before the address
        // check.
        if (walletCreation.IsAlive) {
            resetWalletCreation();
        }
        // A wallet is created when there is no address, empty or null.
        if (string.IsNullOrEmpty(Static.walletAddress))
        {
            walletCreation.Start();
            ShowValidationMessage(Lang.Say("creating_wallet"));
            // Polls once per frame, so the UI keeps updating while the worker thread runs.
            while (walletCreation.IsAlive)
            {
                yield return null;
            }
        }
        // Also shown when an existing address was reused and no thread ran.
        ShowValidationMessage(Lang.Say("reg_new_wallet_success"));

        var data = new System.Collections.Generic.Dictionary<string, string>();
        // Username and email are lowercased before sending, and on success they are stored
        // lowercased in Static.
        data["username"] = username.text.ToLower();
        data["email"] = email.text.ToLower();
        data["publickey"] = Static.walletAddress;

        // Only the hash of the password is sent, through the same Hasher used by sign-in and
        // reset.
        data["password"] = Hasher.Hash(password.text);

        WWWForm dataForm = new JSONObject(data);
        using var req = UnityWebRequest.Post(API.CREATE_USER,dataForm);

        yield return req.SendWebRequest();

        // The body is parsed before the error checks, so the log line below runs for failed
        // requests too.
        var response = SimpleJSON.JSON.Parse(req.downloadHandler.text);
        Debug.Log("CreateUser response: " + req.responseCode + " : " + response["message"]);
        if (req.isHttpError || req.isNetworkError)
        {
            Debug.LogError("Web request failed at Registration");
            ShowValidationMessage(Lang.Say("reg_failed_network"));
            spinner.Stop();
            registerButton.gameObject.SetActive(true);
        }
        else if (req.responseCode == 201)
        {
            Debug.Log("Response: " + response["message"]);

            // A 201 alone is not enough. The message must match this text exactly; otherwise the
            // server's nested response.message is shown.
            if (response["message"] == "Signup Successful")
            {
                ShowValidationMessage(Lang.Say("reg_new_wallet_success"));

                Static.username = data["username"];
                Static.email = data["email"];

                Storage.SaveUserData();

                // The same dictionary, including username and publickey, is reused as the sign-in
                // form.
                StartCoroutine(Login(data));
            }
            else
            {
                ShowValidationMessage(response["response"]["message"]);
                spinner.Stop();
                registerButton.gameObject.SetActive(true);
            }
        }
        else
        {
            ShowValidationMessage(Lang.Say("reg_failed"));
            spinner.Stop();
            registerButton.gameObject.SetActive(true);
        }


    }

    IEnumerator Login(System.Collections.Generic.Dictionary<string, string> data)
    {

        WWWForm dataForm = new JSONObject(data);

        using var req = UnityWebRequest.Post(API.SIGNIN, dataForm);

        yield return req.SendWebRequest();
        var response = SimpleJSON.JSON.Parse(req.downloadHandler.text);

        if (req.isHttpError || req.isNetworkError)
        {
            Debug.LogError("Web request failed at Signin");
            ShowValidationMessage(Lang.Say("login_failed"));
            spinner.Stop();
            LoginIssueAfterRegistration();
        }
        else if (req.responseCode == 201)
        {
            // The whole response body is kept as the session token.
            Static.sessionToken = req.downloadHandler.text;
            Static.email = data["email"];
            ShowValidationMessage(Lang.Say("login_success"));
            spinner.Stop();
            ServerManager.ConfirmSessionToken();
            // Waits regisrtationSuccessMessageTime seconds, 2 by default, so the success message
            // is seen before the scene changes.
            yield return new WaitForSeconds(regisrtationSuccessMessageTime);
            SceneManager.LoadScene("GameMenu");
        }
        else
        {
            ShowValidationMessage(Lang.Say("catchall_error"));
            Debug.Log("Response " + req.responseCode);
            spinner.Stop();
            LoginIssueAfterRegistration();
        }
        yield return null;
    }

    void LoginIssueAfterRegistration()
    {
    }

    public void ShowValidationMessage(string msg)
    {
        validationMessage.text = msg;
    }


}
