/*
 * Quits the application when Escape is pressed. It also runs a callback after a delay through a
 * coroutine hosted on Static.routines, so that field must hold an active MonoBehaviour first.
 */
using System.Collections;
using UnityEngine;
public class Routines : MonoBehaviour {


    void Start() {

    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit(); //FOR TESTING ONLY!
        }
    }

    public static void waitAndDo(float time, System.Action callback) {
        Static.routines.StartCoroutine(waitAndDoRoutine(time, callback));
    }

    public static IEnumerator waitAndDoRoutine(float time, System.Action callback) {
        // WaitForSeconds counts scaled time, so Time.timeScale stretches or shortens the delay.
        yield return new WaitForSeconds(time);
        callback();
    }
}
