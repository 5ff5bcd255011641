// Stand-in for SimpleJSON: JSON.Parse and the node's string indexer and Value, handed to System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonElement? element;

        internal JSONNode(JsonElement? element) { this.element = element; }

        /// <summary>
        /// The member of that name, or an empty node when there is none.
        /// </summary>
        public JSONNode this[string aKey] =>
            new JSONNode(element?.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(aKey, out JsonElement member) ? member : (JsonElement?)null);

        public string Value =>
            element == null || element.Value.ValueKind == JsonValueKind.Null ? ""
            : element.Value.ValueKind == JsonValueKind.String ? element.Value.GetString() : element.Value.GetRawText();
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument document = JsonDocument.Parse(aJSON))
            {
                return new JSONNode(document.RootElement.Clone());
            }
        }
    }
}
