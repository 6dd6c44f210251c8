using System;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts.
/// </summary>
public static class UTools {

    public static bool IsAllNull(object[] items) {
        foreach (var item in items) {
            if (item != null) return false;
        }
        return true;
    }

    public static Vector3 getMousePos() {
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    public static bool AnimatorIsPlaying(Animator anim) {
        return anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
    }

    public static bool IsValidEmail(string email) {
        return Regex.IsMatch(email ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    public static string Clipboard {
        get { return GUIUtility.systemCopyBuffer; }
        set { GUIUtility.systemCopyBuffer = value; }
    }

    /// <summary>
    /// Seconds as hours, minutes and seconds, e.g. 3725 gives "1h 2m 5s" and 90 gives "1m 30s".
    /// </summary>
    public static string timeString(int seconds) {
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        string text = "";
        if ((int)t.TotalHours > 0) text += (int)t.TotalHours + "h ";
        if (t.Minutes > 0) text += t.Minutes + "m ";
        if (t.Seconds > 0 || text == "") text += t.Seconds + "s";
        return text.Trim();
    }

    static readonly string[] nameStarts = { "Swift", "Stone", "Paper", "Sharp", "Lucky", "Iron", "Silent", "Brave" };
    static readonly string[] nameEnds = { "Fox", "Fist", "Blade", "Crane", "Wolf", "Hand", "Tiger", "Owl" };

    public static string generateName() {
        return nameStarts[UnityEngine.Random.Range(0, nameStarts.Length)]
            + nameEnds[UnityEngine.Random.Range(0, nameEnds.Length)]
            + UnityEngine.Random.Range(10, 100);
    }
}
