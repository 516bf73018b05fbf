// Stand-in for NiceJson's JsonNode (namespace NiceJson): a read-only JSON tree over System.Text.Json.
using System.Linq;
using System.Text.Json;

namespace NiceJson
{
    public class JsonNode
    {
        private readonly JsonElement _element;

        private JsonNode(JsonElement element)
        {
            _element = element;
        }

        /// <summary>Parses JSON text; null for null or blank input. Malformed text throws JsonException.</summary>
        public static JsonNode ParseJsonString(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return null;
            using (var document = JsonDocument.Parse(json))
                return new JsonNode(document.RootElement.Clone());
        }

        /// <summary>The member of an object; null when missing or when this is not an object.</summary>
        public JsonNode this[string key]
        {
            get
            {
                JsonElement value;
                if (_element.ValueKind == JsonValueKind.Object && _element.TryGetProperty(key, out value))
                    return new JsonNode(value);
                return null;
            }
        }

        /// <summary>The element of an array; null when out of range or when this is not an array.</summary>
        public JsonNode this[int index]
        {
            get
            {
                if (_element.ValueKind == JsonValueKind.Array && index >= 0 && index < _element.GetArrayLength())
                    return new JsonNode(_element[index]);
                return null;
            }
        }

        /// <summary>Elements of an array or members of an object; 0 for a plain value.</summary>
        public int Count
        {
            get
            {
                if (_element.ValueKind == JsonValueKind.Array)
                    return _element.GetArrayLength();
                if (_element.ValueKind == JsonValueKind.Object)
                    return _element.EnumerateObject().Count();
                return 0;
            }
        }

        /// <summary>A member as text (a number or bool as written); null when missing or null.</summary>
        public string GetString(string key)
        {
            var node = this[key];
            if (node == null || node._element.ValueKind == JsonValueKind.Null)
                return null;
            if (node._element.ValueKind == JsonValueKind.String)
                return node._element.GetString();
            return node._element.GetRawText();
        }

        /// <summary>A member as an int (a number, or text holding one); defaultValue otherwise.</summary>
        public int GetInt(string key, int defaultValue)
        {
            var node = this[key];
            int value;
            if (node == null)
                return defaultValue;
            if (node._element.ValueKind == JsonValueKind.Number && node._element.TryGetInt32(out value))
                return value;
            if (node._element.ValueKind == JsonValueKind.String && int.TryParse(node._element.GetString(), out value))
                return value;
            return defaultValue;
        }
    }
}
