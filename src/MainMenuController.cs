/*
 * Controls the main menu's sub-menus for login, registration and private-key submission, keeping
 * the current one shown and the previous one hidden. Opening login checks whether wallet data is
 * stored on the device. Without it, the player chooses between submitting a private key and
 * registering, and privateKeySubmitForLogin records which path CryptoRegistrationController should
 * return to. Registration first asks to replace any existing user or wallet data, then asks
 * whether to use an existing wallet or create a new one. Replacement goes through two confirmation
 * modals, shows the stored keys when user data exists, and clears the saved identity before
 * continuing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;

using Roshambo.Blockchain;

using Roshambo.Networking;

public class MainMenuController : MonoBehaviour
{

    [SerializeField] GameObject MainMenu;
    [SerializeField] GameMenuController GameMenu;
    [SerializeField] GameObject LogRegWindow;
    [SerializeField] GameObject Logo;
    [SerializeField] SubMenu main;
    [SerializeField] SubMenu LoginMenu;
    [SerializeField] SubMenu RegisterMenu;
    [SerializeField] SubMenu CryptoRegMenu;
    [SerializeField] Button Login;
    [SerializeField] Button Register;
    [SerializeField] Button LogRegWithCrytpo;
    [SerializeField] GameObject QuickLoginButton;
    [SerializeField] Button DeleteDataButton;
    [SerializeField] TextMeshProUGUI version;

    private SubMenu currentMenu;
    private SubMenu previousMenu;

    /// <summary>
    /// True when the key form was opened from login, so CryptoRegistrationController goes to login
    /// afterwards instead of registration.
    /// </summary>
    public bool privateKeySubmitForLogin {get;private set;}  
  
    void Start()
    {
        Static.modal.EndBlockchainProcess();
        currentMenu = main;
        main.Display(true);
        version.text = "Northwind Studio - Version "+$"{Static.MajorVersion}.{Static.MinorVersion}.{Static.Revision}";

        // Quick login is offered only when the password was saved.
        QuickLoginButton.SetActive(Storage.SavePW);
        privateKeySubmitForLogin = false;
        DeleteDataButton.gameObject.SetActive(Storage.WalletDataExists());
    }

    IEnumerator blockTest()
    {
        Static.modal.ShowBlockchainProcess("Testing");
        yield return new WaitForSeconds(3f);
        Static.modal.EndBlockchainProcess();
    }

    internal void ShowRegistrationMenu()
    {
        ShowMenu(RegisterMenu);
    }

    public void OpenLogin(){
        StartCoroutine(OpenLoginRoutine());
    }

    
    public IEnumerator OpenLoginRoutine()
    {
        if(!Storage.WalletDataExists()){
            //if wallet data does not exist on device, show modal with message for user to register or submit private key
            var opt = new Option(new string[]{Lang.Say("submit_private_key"),Lang.Say("go_to_reg")});
            Static.modal.ShowOption(Lang.Say("no_private_key_on_device_header"),Lang.Say("no_private_key_on_device_body"),opt);

            // Choices follow button order from 1: choice 1 submits a private key and choice 2 goes
            // to registration.
            while(opt.choice == 0)
            {//while not closed
                yield return null;
            }//choice made
            
            if(opt.choice == 2)
            {//Go To Registration
                OpenRegistration(false);
                yield break;
            }
            else
            {//Goto Submit KEy
                privateKeySubmitForLogin = true;
                ShowMenu(CryptoRegMenu);
                yield break;
            }
        }
        //else, no private key check needed
        ShowMenu(LoginMenu);
    }


    /// <summary>
    /// Records the outgoing menu in previousMenu before hiding it. If the menu passed in is already
    /// current, it is hidden and shown again and ends up visible.
    /// </summary>
    public void ShowMenu(SubMenu menu)
    {
        previousMenu = currentMenu;
        currentMenu = menu;
        previousMenu.Display(false);
        menu.Display(true);
    }

    public void HideMenu(SubMenu menu)
    {
        menu.Display(false);
    }

    public void showLogReg(bool display)
    {
        Logo.SetActive(display);
        LogRegWindow.SetActive(display);
    }

    public void OpenRegistration(bool existingWallet)
    {
        // Stored user or wallet data must be replaced first. The callback continues with the same
        // existing-or-new wallet path once the user confirms deletion.
        if(Storage.UserDataExists() || Storage.WalletDataExists())
        {
            StartCoroutine(askToReplaceUser(()=>{
                if(existingWallet)
                {
                    ShowMenu(CryptoRegMenu);
                }
                else
                {
                    StartCoroutine(askForWalletAndOpenReg());
                }
                    
            }));
            
        }
        else
        {
            if(existingWallet)
            {
                ShowMenu(CryptoRegMenu);//Goto Existing wallet submit form
            }
            else
            {
                StartCoroutine(askForWalletAndOpenReg());
            }
        }
    }

    IEnumerator askForWalletAndOpenReg()
    {
        var opt = new Option(new string[]{Lang.Say("EXISTING"), Lang.Say("CREATE NEW")});
        Static.modal.ShowOption(Lang.Say("REGISTRATION"),Lang.Say("new_or_existing_wallet"),opt);

        while(opt.choice == 0)
        {//while not closed
            yield return null;
        }//choice made

        // Choice 2 is CREATE NEW. Choice 1, EXISTING, opens the key form with login turned off, so
        // submission leads to registration.
        if(opt.choice == 2)
        {
            ShowRegistrationMenu();//Goto new reg form
        }
        else
        {
            privateKeySubmitForLogin = false;
            ShowMenu(CryptoRegMenu);//Goto Existing wallet submit form
        }
    }

    IEnumerator askToReplaceUser(System.Action callback)
    {
        
        var replaceUser = new Option(new string[]{"NO", "YES"});
        bool userData = Storage.UserDataExists();
        // The header names the existing user only when user data exists; with only wallet data it
        // is empty.
        string replaceHeader = userData ?  "Existing User: "+Static.username : "";
        string replaceBody = "There is already user data on this device. Would you like to replace it?";
        string replaceMessage = "\n(You will be given a chance to record the wallet keys before replacing the account)";
        Static.modal.ShowOption(replaceHeader,replaceBody+(userData ? replaceMessage : ""),replaceUser);

        while(replaceUser.choice == 0)
        {//while not closed
            yield return null;
        }//choice made

        //1 = cancel, 2 = Yes
        if(replaceUser.choice == 2)
        {
            var areYouSure = new Option(new string[]{"Cancel", "Delete From Device"});
            Static.modal.ShowOption("Keys Will Be Replaced","",areYouSure);

            if(userData)
            {
                // Shown while the second confirmation is open, so the keys can be recorded before
                // they are cleared.
                Static.modal.ShowKeyOutput();
            }

            while(areYouSure.choice == 0)
            {//while not closed
                yield return null;
            }//choice made

            if(areYouSure.choice == 1)//Canceled
            {
                yield break;
            }
            else if(areYouSure.choice == 2)
            {
                // Clears the identity in memory and writes it through SaveUserData. The callback
                // runs only on this path, so cancelling at either prompt leaves the data as it
                // was.
                Static.email = "";
                Static.username = "";
                Static.walletAddress = "";
                Static.PrivateKey = "";
                Storage.SavePW = false;
                Storage.SaveUserData();

                QuickLoginButton.gameObject.SetActive(false);

                callback();//next step
            }
            
        }        
    }

    public void StartGameplay()
    {
        SceneManager.LoadScene("Gameplay");
    }

    public void QuickLogin()
    {
        // Resubmits the email and password held in Static; QuickLoginButton is shown only when
        // Storage.SavePW is set.
        StartCoroutine(ServerManager.automateLogin(Static.email,Static.password));
    }

    public void DeleteUserPressed()
    {
        StartCoroutine(askToReplaceUser(()=>{
                    // After a confirmed deletion, the delete button reflects whether wallet data
                    // remains.
                    DeleteDataButton.gameObject.SetActive(Storage.WalletDataExists());
                }));
    }
}
