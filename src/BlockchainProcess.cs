/*
 * Shows an open-ended progress animation. StartProcess sets the message and starts a coroutine
 * that raises the image fill each frame until EndProcess clears the active flag, which ends the
 * loop on the coroutine's next frame.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BlockchainProcess : MonoBehaviour
{

    [SerializeField]
    Image blocks;
    [SerializeField]
    TextMeshProUGUI message;

    Coroutine process;

    bool active;

    public void StartProcess(string messageText)
    {
        active = true;
        blocks.fillAmount = 0;
        message.text = messageText;
        process = StartCoroutine(runProcess());
    }

    IEnumerator runProcess() {
        float blockFill = 0;
        while (active) {
           
            blockFill += Time.deltaTime;
            blocks.fillAmount = blockFill;
            // fillAmount is clamped to 1, so fill values from 1 to 2 hold the bar full for about a
            // second before it restarts empty.
            if (blockFill > 2)
            {
                blockFill = 0;
            }
            yield return null;
        }
       
    }

    public void EndProcess() {
        active = false;
       
    }

    internal void SetMessage(string messageText)
    {
        message.text = messageText;
    }
}
