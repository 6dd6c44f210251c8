using TMPro; 
using UnityEngine; 
using UnityEngine.Serialization; 
 
// These are required to access the TMP input fields 
 
public class DropdownSample : MonoBehaviour 
{ 
    [SerializeField] private TextMeshProUGUI text; 
 
    // References the Dropdowns => Unfortunately requires to manually set it via the Inspector 
    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder; 
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder; 
 
    public void OnButtonClick() 
    { 
        //Check if the Selection is valid. If there is no placeholder the first element is always valid, otherwise the second element is the first valid element 
        bool validInput = dropdownWithPlaceholder.value > -1 ? true : false; 
        // Example output: "Selected values:\n0 - 2" when the dropdowns hold indices 0 and 2.
        text.text = !validInput ? "Error: Please make a selection" : "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value; 
    } 
}
