using UnityEngine;
using UnityEngine.UI;
using TMPro;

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
    /// Submitting does nothing beyond a warning, so the fields and spinner are never used.
    /// </summary>
    public void submitPressed()
    {
        Debug.LogWarning("Submit Reset Confirmation (Not Implemented)");
    }



}
