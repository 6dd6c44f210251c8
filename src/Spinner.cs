/*
 * Busy indicator that starts hidden. After Spin, it turns 24 degrees clockwise every 0.05 real
 * seconds until Stop.
 */
using UnityEngine;
using System.Collections;

public class Spinner : MonoBehaviour
{
    bool active;
    RectTransform spinner;
    float stepAngle = 24;//360/15
    void Awake()
    {
        spinner = GetComponent<RectTransform>();
        gameObject.SetActive(false);
    }

    public void Spin()
    {
        gameObject.SetActive(true);
        active = true;
        StartCoroutine(spinRoutine());
    }


    public void Stop()
    {
        active = false;
        gameObject.SetActive(false);
    }

     IEnumerator spinRoutine() {


        while (active)
        {
            Vector3 angles = spinner.localEulerAngles;
            angles.z -= stepAngle;
            spinner.localEulerAngles = angles;

            // Real time keeps it turning when Time.timeScale is 0; 15 steps of 0.05 s make one
            // turn in 0.75 s.
            yield return new WaitForSecondsRealtime( .05f);
        }

        gameObject.SetActive(false);
    }




}
