using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Roshambo.Networking
{
    public partial class ServerManager
    {
        /// <summary>
        /// Turns Newtonsoft's nested objects into Dictionary&lt;string, object&gt; and List&lt;object&gt;
        /// (integers as long), the shapes the socket events carry.
        /// </summary>
        public static Dictionary<string, object> deepParse(Dictionary<string, object> data)
        {
            return data.ToDictionary(pair => pair.Key, pair => deepParse(pair.Value));
        }

        static object deepParse(object value)
        {
            switch (value)
            {
                case JObject obj:
                    return deepParse(obj.ToObject<Dictionary<string, object>>());
                case JArray array:
                    return array.Select(item => deepParse(item is JValue plain ? plain.Value : item)).ToList();
                default:
                    return value;
            }
        }
    }
}
