using UnityEngine.UI;
using UnityEngine;

public class TestTimer : MonoBehaviour {
    public Text text;
    UTimer timer;
    // Start is called before the first frame update
    void Start() {
        // Needs a child named "UTimer" carrying a UTimer. Otherwise Find or GetComponent gives
        // null and the chain throws here.
        timer = transform.Find("UTimer").gameObject.GetComponent<UTimer> ();
    }

    // Update is called once per frame
    void Update() {
        // Text updates only while time is left, so the last positive reading stays until
        // TestTimeup replaces it.
        if(timer.timeLeft > 0)
            text.text = timer.ToString();
    }

    public void TestTimeup() {
        text.text = "TIMES UP";
    }
}
