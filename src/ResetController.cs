/*
 * Handles the password reset form. submitPressed checks the length and that the repeat matches,
 * then starts ServerManager.PasswordResetConfirmation with the typed code; its callback restores
 * the button and shows whether the reset worked.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Roshambo.Networking;

public class ResetController : MonoBehaviour
{
    [SerializeField]
    Button submit;

    [SerializeField]
    TMP_InputField verifyCode;
    [SerializeField]
    TMP_InputField newPassword;
    [SerializeField]
    TMP_InputField passwordRepeat;
    [SerializeField]
    TextMeshProUGUI validationMessage;
    [SerializeField]
    Spinner spinner;
    /// <summary>
    /// Sends the code and the new password, hashed as at sign-up, for the e-mail the reset was
    /// asked for.
    /// </summary>
    public void submitPressed()
    {
        if (newPassword.text.Length < RSBE.PASSWORD_MIN_LENGTH)
        {
            validationMessage.text = Lang.Say("password_length_error");
            return;
        }
        if (newPassword.text != passwordRepeat.text)
        {
            validationMessage.text = Lang.Say("password_mismatch");
            return;
        }
        // The button stays hidden and the spinner runs until the callback, so the form can't be
        // resubmitted from the button meanwhile.
        validationMessage.text = "";
        submit.gameObject.SetActive(false);
        spinner.Spin();
        StartCoroutine(ServerManager.PasswordResetConfirmation(Static.email, verifyCode.text, Hasher.Hash(newPassword.text), (bool success) =>
        {
            spinner.Stop();
            submit.gameObject.SetActive(true);
            // Both outcomes bring the button back, so a failed code can be retried.
            validationMessage.text = Lang.Say(success ? "reset_success" : "reset_failed");
        }));
    }



}
