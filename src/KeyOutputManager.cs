/*
 * Reveals the signed-in user's wallet keys behind a password check. ShowWindow shows the password
 * step with a hint naming Static.username. RevealPressed checks the minimum length and starts
 * Authenticate, which posts the email and hashed password to the sign-in endpoint and calls
 * ShowKeys only on a 201 response. CloseWindow, also run in Awake, clears all three fields and
 * hides the window. ClickField copies a field to the clipboard and spawns the feedback effect on
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;



public class KeyOutputManager : MonoBehaviour
{
    [SerializeField]
    TMP_InputField privateKey;
    [SerializeField]
    TMP_InputField publicKey;
    [SerializeField]
    GameObject authentication;
    [SerializeField]
    TMP_InputField password;
    [SerializeField]
    TextMeshProUGUI placeholder;

    [SerializeField]
    GameObject clipboardPrefab;
    [SerializeField]
    Canvas canvas;
    [SerializeField]
    GameObject keyoutContainer;
    public bool isOpen;

    void Awake()
    {
        CloseWindow();
    }


    public void ShowWindow()
    {
        isOpen = true;
        gameObject.SetActive(true);
       
        authentication.SetActive(true);
        setHint();
        keyoutContainer.SetActive(false);
        

    }

    public void CloseWindow()
    {
        privateKey.text = "";
        publicKey.text = "";
        // Clearing here means a reopened window never shows the previous keys or password.
        password.text = "";
        isOpen = false;
        gameObject.SetActive(false);

    }
    public void setHint()
    {
        placeholder.text = "PASSWORD FOR " + Static.username;
    }
    public void ShowKeys()
    {
        keyoutContainer.SetActive(true);
        authentication.SetActive(false);
       
        privateKey.text = Static.PrivateKey;

        publicKey.text = Static.walletAddress;

        // Read-only lets the shown keys be selected and copied but not edited.
        privateKey.readOnly = true;
        publicKey.readOnly = true;
    }

    public void RevealPressed()
    {
        if (password.text.Length >= RSBE.PASSWORD_MIN_LENGTH)
        {
            StartCoroutine(Authenticate(password.text));
        }
        else {
            password.text = "";
            placeholder.text = Lang.Say("password_length_error");
        }
    }

    IEnumerator Authenticate(string _password)
    {
        var data = new Dictionary<string, string>();
        data["email"] = Static.email;
        data["password"] = Hasher.Hash(_password);

        WWWForm dataForm = new JSONObject(data);

        using var req = UnityWebRequest.Post(API.SIGNIN, dataForm);

        // The field is cleared before the request goes out, so the typed password is off screen
        // while waiting.
        password.text = "";
        placeholder.text = "Please Wait...";

        yield return req.SendWebRequest();


        if (req.isHttpError || req.isNetworkError)
        {
            password.text = "";
            placeholder.text = Lang.Say("password_fail") + Static.username;
            Debug.LogError("Web request failed at Signin");
        }
        else if (req.responseCode == 201)    //signin successfull
        {
            ShowKeys();
        }
        else
        {
            password.text = "";
            placeholder.text = Lang.Say("password_fail") + Static.username;
            Debug.Log("Response " + req.responseCode);
        }
        yield return null;
    }





    public void ClickField(TMP_InputField field)
    {
        UTools.Clipboard = field.text;

        // Parenting to the field places the effect over the copied field; the effect removes
        // itself on its own timer.
        Instantiate(clipboardPrefab, field.transform);



    }




}
