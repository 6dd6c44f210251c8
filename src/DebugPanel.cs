/*
 * Shows an on-screen debug readout toggled with the backtick key. Start destroys the object unless
 * Main.useDebugPanel is set, and the first surviving instance becomes shared. Watch stores named
 * values, which Update prints each frame while the panel is active, along with the burn list
 * count.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanel : MonoBehaviour
{
    [SerializeField]
    GameObject panel;
    [SerializeField]
    Text textBox;

    public static DebugPanel shared;
    public bool active;
    Dictionary<string, object> watching = new Dictionary<string, object>();

    void Start()
    {
        if (!Main.useDebugPanel)
        {
            Destroy(gameObject);
            return;
        }

        if (!shared)
        {
            shared = this;
        }

        panel.SetActive(false);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            Toggle();
        }
        if (active)
        {
            StringBuilder message = new StringBuilder();

            message.Append("Debug:\n");

            message.Append($"\nBurnList Count: {Static.BurnLists.Count}");


            foreach (var pair in watching)
            {
                // Each entry prints as KeyValuePair text, "[key, value]", with the value formatted
                // by its ToString.
                message.Append($"\n\n{pair}");
            }

            textBox.text = message.ToString();

        }
    }

    public void Toggle()
    {
        panel.SetActive(!panel.activeSelf);
        active = !active;
    }

    void watch(string key, object obj)
    {
        // Replacing an existing key keeps one entry per key, where Dictionary.Add would throw on a
        // duplicate.
        if (watching.ContainsKey(key))
        {
            watching[key] = obj;
            return;
        }
        watching.Add(key, obj);
        return;

    }

    public static void Watch(string key, object obj)
    {
        // shared is assigned only in Start, so callers must wait until a DebugPanel has started.
        if (Main.useDebugPanel)
        {
            shared.watch(key, obj);
        }
    }

}
