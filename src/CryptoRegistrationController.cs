/*
 * Takes a private key typed by the user, derives its public wallet address through WalletManager,
 * and stores both in Static before clearing the field. Control then returns to MainMenuController,
 * which opens login or registration depending on privateKeySubmitForLogin. Any exception during
 * derivation shows a localized invalid-key message instead.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Roshambo.Blockchain;
using Nethereum.Signer.Crypto;
using Nethereum.Util;
using Nethereum.Hex.HexConvertors.Extensions;

public class CryptoRegistrationController : MonoBehaviour
{
    [SerializeField] MainMenuController mainMenuController;
    [SerializeField] TMP_InputField privateKey;
    [SerializeField] Button submit;
    [SerializeField] TextMeshProUGUI explanation;
    [SerializeField] TextMeshProUGUI validationMessage;

    private void Start() {
        ShowValidationMessage("");
        explanation.text = Lang.Say("crypto_reg_explain");
    }

    public void ResetForm()
    {
        privateKey.text = "";
    }

    public void OnSubmitPressed()
    {
        try
        {
            string pubKey = WalletManager.PublicAddressFromPrivateKey(privateKey.text);
            Debug.Log("Pubkey: "+pubKey);
            Static.PrivateKey = privateKey.text;
            Static.walletAddress = pubKey;
            // The field is emptied once the key is stored, so it is not left on screen.
            privateKey.text = "";
            if(mainMenuController.privateKeySubmitForLogin)
            {
                mainMenuController.OpenLogin();
            }
            else
            {
                mainMenuController.ShowRegistrationMenu();
            }
        }
        catch(System.Exception)
        {
            ShowValidationMessage(Lang.Say("invalid_private_key"));
            Debug.LogError("Invalid Private Key");
        }
    }

    void ShowValidationMessage(string message)
    {
        validationMessage.text = message;
    }
}
