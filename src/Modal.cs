/*
 * Provides one shared modal window for the scenes; Start registers it as Static.modal and hides
 * it. The same panel serves several modes: a two-option prompt whose answer OptionResponse waits
 * for, a message with an optional close callback, the menu, the key output window, a blockchain
 * progress animation, or a timed error line. Close hides every part through Hide and then runs any
 * pending close callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Modal : MonoBehaviour
{
    //HELPER OBJECTS
    [SerializeField]
    GameObject Prompt;
    [SerializeField]
    GameObject Menu;
    [SerializeField]
    KeyOutputManager KeyOutput;


    [SerializeField]
    TextMeshProUGUI Header;
    [SerializeField]
    TextMeshProUGUI Message;

    [SerializeField]
    Button optionButton1;
    [SerializeField]
    Button optionButton2;

    [SerializeField]
    TextMeshProUGUI option1Text;
    [SerializeField]
    TextMeshProUGUI option2Text;

    [SerializeField]
    BlockchainProcess blockchainProcess;

    /// <summary>
    /// Set by ShowMessage and consumed by Close; a second ShowMessage before Close replaces the
    /// first callback.
    /// </summary>
    Action closeAction;

    [SerializeField]
    Button xOut;
    [SerializeField]
    Button okay;



    [SerializeField]
    GameObject panel;
    [SerializeField]
    Canvas canvas;
    [SerializeField]
    TextMeshProUGUI errorMessage;

    public bool open;
    /// <summary>
    /// Rises by one per ShowError call and is compared again in that call's delayed hide.
    /// </summary>
    int errorsShown;

    /// <summary>
    /// Placeholder with two empty labels until ShowOption receives a real Option; ChooseOption
    /// writes into whichever Option is current.
    /// </summary>
    public Option option = new Option(new string[2] { "", "" });

    void Start()
    {
        Static.modal = this;
        Close();

    }

    void RevealPrompt()
    {
        canvas.worldCamera = Camera.current;
        Prompt.SetActive(true);
        panel.SetActive(true);
        gameObject.SetActive(true);

    }


    void Hide()
    {
        // Turns every section off, so each Show method starts from a blank window and enables only
        // its own parts.
        optionButton1.gameObject.SetActive(false);
        optionButton2.gameObject.SetActive(false);
        okay.gameObject.SetActive(false);
        Prompt.SetActive(false);
        Menu.SetActive(false);
        errorMessage.gameObject.SetActive(false);
        blockchainProcess.gameObject.SetActive(false);
        if (KeyOutput.isOpen) {
            KeyOutput.CloseWindow();

        }
        gameObject.SetActive(false);
    }


    /// <summary>
    /// begin the option prompt choice.
    /// </summary>
    public void ShowOption(string header, string message, Option option)
    {
        // Storing it lets ChooseOption write the choice into the same object that OptionResponse
        // polls.
        this.option = option;
        // The prompt offers no X, so it is answered through one of the two option buttons.
        xOut.gameObject.SetActive(false);
        Header.text = header;
        Message.text = message;
        optionButton1.gameObject.SetActive(true);
        optionButton2.gameObject.SetActive(true);
        option1Text.text = option.options[0];
        option2Text.text = option.options[1];
        RevealPrompt();
    }


    /// <summary>
    /// hangs (without hanging) until an option is chosen.
    /// </summary>
    /// <param name="header"></param>
    /// <param name="body"></param>
    /// <param name="option"></param>
    /// <param name="action1"></param>
    /// <param name="action2"></param>
    /// <returns></returns>
    public IEnumerator OptionResponse(string header, string body, Option option, Action action1, Action action2)
    {

        // Goes through Static.modal, the instance registered in Start.
        Static.modal.ShowOption(header, body, option);
        // Yields one frame at a time while choice is 0. A choice of 1 runs action1, 2 runs
        // action2, and any other value ends the coroutine without running either. The Option
        // passed in must start at 0, or an earlier choice is acted on at once.
        while (option.choice == 0)
        {
            yield return null;
        }
        if (option.choice == 1)
        {
            action1();
        }
        else if (option.choice == 2)
        {
            action2();
        }

    }







    /// <summary>
    /// Skips RevealPrompt, so the prompt stays hidden and the canvas camera is left as it was.
    /// </summary>
    public void ShowMenu()
    {
        xOut.gameObject.SetActive(true);
        panel.SetActive(true);
        gameObject.SetActive(true);
        Menu.SetActive(true);
    }




    public void ChooseOption(int num)
    {
        option.choice = num;
    }
    /// <summary>
    /// Shows an error message, hides it again after a delay.
    /// </summary>
    /// <param name="message"></param>
    public void ShowError(string message)
    {
        errorMessage.text = message;
        errorMessage.gameObject.SetActive(true);
        // Only the timer of the latest error hides it.
        int shown = ++errorsShown;
        Routines.waitAndDo(5, () =>
        {
            if (shown == errorsShown) errorMessage.gameObject.SetActive(false);
        });
    }

    public void ShowMessage(string header, string message, string response, Action callback)
    {
        open = true;
        xOut.gameObject.SetActive(true);
        okay.gameObject.SetActive(true);
        // Looks up the okay button's child named "text" on every call; if that child or its
        // TextMeshProUGUI is missing, this line throws.
        okay.transform.Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = response;
        Header.text = header;
        Message.text = message;
        closeAction = callback;
        RevealPrompt();


    }

    public void ShowMessage(string header, string message)
    {


        // A plain message with the localized OK label and no close callback.
        ShowMessage(header, message, Lang.Say("OK"), null);
    }


    public void ShowKeyOutput()
    {
        KeyOutput.ShowWindow();
    }
    public void OpenKeyOutput()
    {
        // An empty-bodied message is opened first to reveal the prompt frame, then the key window
        // is shown over it; Close later also closes the key window through Hide.
        ShowMessage(Lang.Say("crypto_wallet"), "");
        ShowKeyOutput();
    }


    public void ShowBlockchainProcess(string message)
    {
        open = true;
        // With no X, the progress view ends through EndBlockchainProcess or another Close.
        xOut.gameObject.SetActive(false);
        gameObject.SetActive(true);
        blockchainProcess.gameObject.SetActive(true);
        blockchainProcess.StartProcess(message);
    }

    public void EndBlockchainProcess()
    {
        blockchainProcess.EndProcess();
        // Close deactivates the process object, and a deactivated object also stops its running
        // coroutines.
        Close();
    }

    public void SetBlockchainProcessMessage(string message)
    {
        blockchainProcess.SetMessage(message);
    }

    /// <summary>
    /// closeAction is cleared before it runs, so it runs once.
    /// </summary>
    public void Close()
    {
        open = false;
        Hide();
        if (closeAction != null)
        {
            Action action = closeAction;
            // Clearing before the call lets the callback open a new message with its own callback
            // without that one being wiped afterward.
            closeAction = null;
            action();
        }

    }
}
