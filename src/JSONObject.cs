using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A form whose fields are the entries of a string dictionary.
/// </summary>
public class JSONObject : WWWForm {
    public JSONObject(Dictionary<string, string> data) {
        foreach (var pair in data) {
            AddField(pair.Key, pair.Value);
        }
    }
}
