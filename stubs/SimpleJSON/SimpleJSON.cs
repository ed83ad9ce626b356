// Stand-in for SimpleJSON (JSON.Parse, JSONNode): parsing handed on to Newtonsoft.Json.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Wrap(JToken.Parse(aJSON));
    }

    public class JSONNode
    {
        readonly JToken mToken;
        JSONNode(JToken pToken) { mToken = pToken; }

        internal static JSONNode Wrap(JToken pToken) => pToken == null ? null : new JSONNode(pToken);

        public JSONNode this[int aIndex]
        {
            get
            {
                JToken lChild = mToken switch
                {
                    JArray a => aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null,
                    JObject o => o.Properties().ElementAtOrDefault(aIndex)?.Value,
                    _ => null,
                };
                return Wrap(lChild);
            }
        }

        /// <summary>
        /// A missing key, or a node that is not an object, gives null here. SimpleJSON instead
        /// gives a lazy-creator node that compares equal to null. Nodes here are read-only: nothing
        /// can be assigned through either indexer.
        /// </summary>
        public JSONNode this[string aKey] => Wrap(mToken is JObject o ? o[aKey] : null);

        public int Count => mToken is JContainer c ? c.Count : 0;

        public string Value => mToken is JValue v ? Convert.ToString(v.Value, CultureInfo.InvariantCulture) : mToken.ToString(Newtonsoft.Json.Formatting.None);

        public override string ToString() => mToken.ToString(Newtonsoft.Json.Formatting.None);

        public static implicit operator string(JSONNode d) => d?.Value;
        public static implicit operator int(JSONNode d) => (int)AsDouble(d);
        public static implicit operator long(JSONNode d) => (long)AsDouble(d);
        public static implicit operator float(JSONNode d) => (float)AsDouble(d);
        public static implicit operator double(JSONNode d) => AsDouble(d);
        public static implicit operator bool(JSONNode d) => d != null && (d.mToken.Type == JTokenType.Boolean ? (bool)d.mToken : bool.TryParse(d.Value, out bool b) && b);

        static double AsDouble(JSONNode d)
        {
            if (d is null) return 0;
            double.TryParse(d.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double lResult);
            return lResult;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b is string s) return a is not null && a.mToken.Type != JTokenType.Null && a.Value == s;
            if (a is null || a.mToken.Type == JTokenType.Null) return b == null || b is JSONNode n && n.mToken.Type == JTokenType.Null;
            return ReferenceEquals(a, b) || b is JSONNode other && JToken.DeepEquals(a.mToken, other.mToken);
        }

        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => mToken.ToString().GetHashCode();
    }
}
