/*
 * Shows one text message at a time with fade animations, and queues any message that arrives while
 * another is on screen. displayMessage sets the text, then starts a routine that waits messageTime
 * seconds and fades out. After the animator finishes, the routine shows the next queued message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class GameMessage : MonoBehaviour {

    Animator anim;
    TextMeshProUGUI textbox;
    Queue<string> messageQueue = new Queue<string>();

    public int messageTime = 2;
    bool isShowingMessage;

	// Use this for initialization
	void Start () {
        anim = GetComponent<Animator>();
        textbox = GetComponent<TextMeshProUGUI>();
        anim.SetTrigger("Reset");
    }

    public void ShowMessage(string msg)
    {
        // A message that comes while another is showing waits its turn in the queue.
        if (isShowingMessage) { messageQueue.Enqueue(msg); return; }
        displayMessage(msg);
    }

    void displayMessage(string msg)
    {
        textbox.text = msg;
        anim.SetTrigger("FadeIn");
        StartCoroutine(showAndFadeRoutine());
    }

    /// <summary>
    /// Time is counted in whole one-second waits. A messageTime of 2 shows for about two seconds,
    /// and 0 or less goes straight to the fade.
    /// </summary>
    IEnumerator showAndFadeRoutine()
    {
        isShowingMessage = true;
        float timeLeft = messageTime;
        while (timeLeft > 0)
        {
            var lastTime = Time.time;
            yield return new WaitForSeconds(1);
            timeLeft -= (Time.time - lastTime);
        }
        anim.SetTrigger("FadeOut");
        while (UTools.AnimatorIsPlaying(anim)) { yield return null; }
        // Cleared only after the fade finishes, so a message that arrives during the fade is
        // queued.
        isShowingMessage = false;
        if (messageQueue.Count > 0) displayMessage(messageQueue.Dequeue());
        yield return null;
    }
}
