// Small working replacement of the SimpleJSON library: JSON.Parse to a JSONNode read by key,
// children, string and int, handed on to Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Text that is no JSON gives a node holding nothing (it equals null).</summary>
        public static JSONNode Parse(string text)
        {
            try { return new JSONNode(JsonConvert.DeserializeObject<JToken>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })); }
            catch (JsonException) { return new JSONNode(null); }
        }
    }

    public class JSONNode
    {
        readonly JToken token;
        internal JSONNode(JToken token) { this.token = token; }

        bool IsEmpty => token == null || token.Type == JTokenType.Null;
        public string Value => IsEmpty ? null : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);

        public JSONNode this[string key] => new JSONNode((token as JObject)?[key]);
        public JSONNode this[int index] => new JSONNode(token is JArray a && index < a.Count ? a[index] : null);

        public IEnumerable<JSONNode> Children =>
            token is JContainer c ? (token is JObject o ? o.Properties().Select(p => p.Value) : c.Children()).Select(t => new JSONNode(t)) : Enumerable.Empty<JSONNode>();

        public static implicit operator string(JSONNode node) => node?.Value;
        /// <summary>
        /// A number with a fraction such as 3.5 gives 0 here, while SimpleJSON converts through a
        /// double and gives 3.
        /// </summary>
        public static implicit operator int(JSONNode node) => int.TryParse(node?.Value, out var n) ? n : 0;

        public static bool operator ==(JSONNode a, object b)
        {
            if (a is null || a.IsEmpty) return b == null || b is JSONNode n && n.IsEmpty;
            return b != null && a.Value == (b is JSONNode node ? node.Value : b.ToString());
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        public override string ToString() => IsEmpty ? "null" : token.ToString(Formatting.None);
    }
}
