/*
 * Holds a name label that UpdateData sets to the given name.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StatBox : MonoBehaviour {

    [SerializeField] 
    TextMeshProUGUI nameLabel;
	void Start () {
	
	}

    public void UpdateData(string name, Texture avatar) {
        nameLabel.text = name;
    }
}
