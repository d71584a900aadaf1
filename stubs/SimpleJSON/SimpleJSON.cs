// Small working replacement of the SimpleJSON parser, handing the parsing on to System.Text.Json:
// JSON.Parse, key lookup (a missing key gives null), AsInt/AsFloat/AsString/Value and ToString as JSON text.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonNode _node;
        internal JSONNode(JsonNode node) { _node = node; }

        static JSONNode Wrap(JsonNode n) => n == null ? null : new JSONNode(n);

        public JSONNode this[string key] => _node is JsonObject o && o.TryGetPropertyValue(key, out var v) && v != null ? new JSONNode(v) : null;
        public IEnumerable<JSONNode> Children
        {
            get
            {
                if (_node is JsonArray a) foreach (var n in a) yield return Wrap(n);
                else if (_node is JsonObject o) foreach (var p in o) yield return Wrap(p.Value);
            }
        }

        public string Value => _node is JsonValue v && v.TryGetValue(out string s) ? s : _node.ToJsonString();
        public string AsString => Value;
        public int AsInt => _node is JsonValue v && v.TryGetValue(out int i) ? i : (int)AsDouble;
        public long AsLong => _node is JsonValue v && v.TryGetValue(out long l) ? l : (long)AsDouble;
        public float AsFloat => (float)AsDouble;
        public double AsDouble => _node is JsonValue v && v.TryGetValue(out double d) ? d : double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;

        public override string ToString() => _node.ToJsonString();
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            // Malformed text gives null here. The real SimpleJSON parser throws an exception for
            // it.
            try { return text == null ? null : new JSONNode(JsonNode.Parse(text)); }
            catch (System.Text.Json.JsonException) { return null; }
        }
    }
}
