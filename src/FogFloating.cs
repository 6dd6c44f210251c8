/*
 * Sways two fog transforms in opposite directions along x with cosine-driven steps on every
 * physics update. A larger slowFactor slows the sway, and range scales each step's distance.
 */
using UnityEngine;

public class FogFloating : MonoBehaviour
{
    [SerializeField] private Transform fog1;
    [SerializeField] private Transform fog2;
    public float range = .01f;
    public float slowFactor = 10;

    void FixedUpdate()
    {
        fog1.Translate(new Vector3(range * Mathf.Cos(Time.time / slowFactor * 1.5f), 0, 0));
        fog2.Translate(new Vector3(-range * Mathf.Cos(Time.time / slowFactor), 0, 0));
    }
}
