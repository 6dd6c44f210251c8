/*
 * Toggles a lock icon tied to Storage.SavePW, where unlocked means the password is saved. Each
 * click flips the state and writes the user data through Storage.SaveUserData.
 */
using UnityEngine;

public class PasswordLock : MonoBehaviour
{
    [SerializeField] GameObject lockImage;
    bool locked = true;
    // Start is called before the first frame update
    void Start()
    {
        locked = !Storage.SavePW;
        lockImage.SetActive(locked);
    }

    public void onClick()
    {
        SetLock(!locked);
    }

    void SetLock(bool _locked)
    {
        lockImage.SetActive(_locked);
        locked = _locked;
        if(locked)
        {
            Storage.SavePW = false;
        }
        else
        {
            Storage.SavePW = true;
        }
        Storage.SaveUserData();
    }
}
