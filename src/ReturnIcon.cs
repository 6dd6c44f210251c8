/*
 * Spins and scales the icon by progress; percent 1 gives 780 degrees and triple size.
 */
using UnityEngine;

public class ReturnIcon : MonoBehaviour
{
    public void SetCompletionPercent(float percent)
    {

         transform.eulerAngles = new Vector3(0, 0, percent * 780f);
        transform.localScale = new Vector3(percent * 3, percent * 3, 1);
    }
}
