/*
 * Fills the profile screen from Static user data on Start. The balance and star count follow when
 * their requests return: the balance from WalletManager, and the stars from Static.playerData
 * after ServerManager.CardsAndStars. The other handlers change scene, open the shared modal's menu
 * or key window, copy the address, or start test transactions.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Roshambo.Blockchain;
using Roshambo.Networking;

public class Profile : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI username;
    [SerializeField]
    TextMeshProUGUI email;
    [SerializeField]
    TextMeshProUGUI stars;
    [SerializeField]
    TMP_InputField pubAddress;
    [SerializeField]
    TextMeshProUGUI balance;
    [SerializeField]
    GameObject clipboardPrefab;
    private void Start()
    {

        username.text = Static.username;
        email.text = Static.email;
        pubAddress.text = Static.walletAddress;
        // Stays in place until the balance callback replaces it.
        balance.text = "Please wait...";
        getWalletBalance();
        StartCoroutine(ServerManager.CardsAndStars(() =>
        {
            stars.text = Static.playerData.stars.ToString();
        }));

    }

    void getWalletBalance()
    {
        StartCoroutine(WalletManager.getAccountBalance(Static.walletAddress, (bal) =>
            {
                    balance.text = bal.ToString();
                }));
    }

    public void BackButton()
    {
        SceneManager.LoadScene("GameMenu");
    }
    public void MenuButton()
    {
        Static.modal.ShowMenu();
    }
    public void ViewKeys()
    {
        Static.modal.OpenKeyOutput();
    }
    public void ClickOnPublicKey()
    {
        UTools.Clipboard = pubAddress.text;
        Debug.Log("Copied pubkey");
        // Unlike KeyOutputManager.ClickField, the effect is spawned at the world origin with no
        // parent.
        Instantiate(clipboardPrefab, new Vector3(0, 0, 0), Quaternion.identity);
    }

    public void TestTransfer()
    {
        // A fresh TransferResult is handed to the transaction, and its outcome is not read here.
        var tempres = new TransferResult();

        StartCoroutine(TransferStars.Instance.StarTransaction(tempres, 1));
        
    }

    public async void TestSigning()
    {
        await OfflineSigning.Transaction();
        
        
    }
    public void TestReplenish()
    {
        StartCoroutine(ServerManager.ReplenishRequest(() => { }));
    }
    public void TestSettleDebt()
    {
        SceneManager.LoadScene("CardDebtManager");
    }
}
