/*
 * Handles the email and password login form and the password reset request. LoginPressed checks
 * the email length and format and the password length. It then hides the button, starts the
 * spinner and posts the lowercased email with a hashed password to the sign-in endpoint. A 201
 * response stores the session token and email, asks through a modal whether to save the password,
 * then confirms the token with ServerManager. Errors or any other response code restore the button
 * and show a message. Reset asks for confirmation in a modal and, if accepted, requests a reset
 * email.
 */
using System.Collections;
using System.Collections.Generic;
using Roshambo.Networking;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Nethereum.Util;

using static RSBE;

public class LoginMenu : MonoBehaviour
{
    [SerializeField] MainMenuController mainMenuController;

    [SerializeField] TextMeshProUGUI validationMessage;
    [SerializeField] TMP_InputField username;
    [SerializeField] TMP_InputField email;
    [SerializeField] TMP_InputField password;
    [SerializeField] Button loginButton;
    [SerializeField] Spinner spinner;
    [SerializeField] Button resetButton;

    [SerializeField] private float SuccessMsgTime = 2.0f;

    void Start()
    {
        // A remembered email prefills the form; with none, the reset button starts hidden until
        // InputTextChange shows it.
        if(Static.email != null)
        {
            email.text = Static.email;
        }
        else
        {
            resetButton.gameObject.SetActive(false);
        }
    }

    public void LoginPressed()
    {
        // An email of 3 characters or fewer is rejected, using the username length message.
        if(email.text.Length <= 3)
        {
            ShowValidationMessage(Lang.Say("username_length_error"));
            return;
        }

        if(!UTools.IsValidEmail(email.text))
        {
            ShowValidationMessage(Lang.Say("email_invalid"));
            return;
        }

        if(password.text.Length < RSBE.PASSWORD_MIN_LENGTH)
        {
            ShowValidationMessage(Lang.Say("password_length_error"));
            return;
        }
        ShowValidationMessage("");
        SubmitLogin();
    }

    void SubmitLogin()
    {
        loginButton.gameObject.SetActive(false);
        spinner.Spin();
        StartCoroutine(RequestLogin());
    }

    IEnumerator RequestLogin()
    {
        // Only a hash of the password is sent; the lowercased email here is also what gets stored
        // in Static.email on success.
        Dictionary<string, string> data = new Dictionary<string, string>
        {
            { "email", email.text.ToLower() },
            { "password", Hasher.Hash(password.text) }
        };

        using UnityWebRequest req = UnityWebRequest.Post(API.SIGNIN,new JSONObject(data));
        yield return req.SendWebRequest();
        // HTTP or network failures stop the spinner and restore the button so the player can
        // retry.
        if (req.isHttpError || req.isNetworkError)
        {
            Debug.LogError("Web request failed at Signin, Response Code: " + req.responseCode);
            ShowValidationMessage( Lang.Say("login_failed"));
            spinner.Stop();
            loginButton.gameObject.SetActive(true);
        }
        else if (req.responseCode == 201)//login success
        {

            // The whole response body is taken as the session token.
            Static.sessionToken = req.downloadHandler.text;
            Static.email = data["email"];
            Debug.Log("Login good");
            ShowValidationMessage(Lang.Say("login_success"));
            spinner.Stop();

            //AskToSavePW
            var opt = new Option(new string[]{Lang.Say("SAVE"),Lang.Say("DONT SAVE")});
            Static.modal.ShowOption(Lang.Say("Save Password"),Lang.Say("save_pw_body"),opt);

            // Option.choice stays 0 until the modal closes, and the loop yields one frame at a
            // time meanwhile. Choice 1 is the first button, SAVE.
            while(opt.choice == 0)
            {//while not closed
                yield return null;
            }//choice made
            
            if(opt.choice == 1)
            {//Save
                Storage.SavePW = true;
                // Kept in Static so QuickLogin in MainMenuController can resubmit it.
                Static.password = password.text;
            }
            else
            {//Dont Save
                Storage.SavePW = false;
            }
            ShowValidationMessage("");
            spinner.Stop();
            loginButton.gameObject.SetActive(true);

            // Reached only after the save choice is made, so the answer is recorded before the
            // session is confirmed.
            ServerManager.ConfirmSessionToken();
            yield return null;

        }
        else
        {
            ShowValidationMessage(Lang.Say("catchall_error"));
            Debug.Log("Response "+req.responseCode);
            spinner.Stop();
             loginButton.gameObject.SetActive(true);
        }
    }

    public void resetForm()
    {
        username.text = "";
        email.text = "";
        password.text = "";
        spinner.Stop();
         loginButton.gameObject.SetActive(true);
        ShowValidationMessage("");
    }

    public void ShowValidationMessage(string msg)
    {
        validationMessage.text = msg;
    }

    public void ShowResetButton(bool showing)
    {
        resetButton.gameObject.SetActive(showing);
    }

    public void InputTextChange()
    {
        // The reset button shows only while the email has text and the password is empty, for
        // example after clearing the password of a prefilled form.
        ShowResetButton(password.text == "" && email.text != "");
    }

    public void ResetPressed()
    {
        if(!UTools.IsValidEmail(email.text))
        {
            ShowValidationMessage(Lang.Say("email_invalid"));
            return;
        }
        StartCoroutine(ConfirmReset());
        
        
    }

    public IEnumerator ConfirmReset()
    {
        Option confirmation = new Option(new string[]{Lang.Say("Cancel"), Lang.Say("Reset")});
        Static.modal.ShowOption(Lang.Say("reset_header"),Lang.Say("reset_message")+email.text,confirmation);
        // The buttons are Cancel then Reset, so choice 1 cancels and choice 2 sends the request.
        while(confirmation.choice == 0)
        {
            yield return null;
        }
        //1 = cancel, 2 = Yes
        if(confirmation.choice == 1)//Canceled
        { 
            yield break;
        }
        else if(confirmation.choice == 2)
        {
            // Stored lowercased, matching how login sends the email.
            Static.email = email.text.ToLower();
            StartCoroutine(ServerManager.PasswordForgotRequest(Static.email,()=>{
                    Static.modal.ShowMessage(Lang.Say("reset_header"),Lang.Say("reset_confirmation"));
                    
                }));
        }
    }
}
