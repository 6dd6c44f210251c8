using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Counts down from duration seconds and raises onTimeUp once when it reaches zero.
/// </summary>
public class UTimer : MonoBehaviour {
    [SerializeField] float duration = 10;
    public UnityEvent onTimeUp = new UnityEvent();
    public float timeLeft { get; private set; }

    void Awake() {
        timeLeft = duration;
    }

    void Update() {
        if (timeLeft <= 0) return;
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0) {
            timeLeft = 0;
            onTimeUp.Invoke();
        }
    }

    public override string ToString() {
        int seconds = Mathf.Max(0, (int)System.Math.Ceiling(timeLeft));
        return string.Format("{0}:{1:D2}", seconds / 60, seconds % 60);
    }
}
