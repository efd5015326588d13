// Replacement for SimpleJSON's JSONNode: a read-only view of a System.Text.Json element.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        /// <summary>Undefined for a key that is not there: such a node equals null and reads as "", 0 and false.</summary>
        protected readonly JsonElement m_Element;

        protected JSONNode(JsonElement element) { m_Element = element; }

        internal static JSONNode Wrap(JsonElement element)
        {
            return element.ValueKind == JsonValueKind.Array ? new JSONArray(element) : new JSONNode(element);
        }

        private bool IsNull
        {
            get { return m_Element.ValueKind == JsonValueKind.Undefined || m_Element.ValueKind == JsonValueKind.Null; }
        }

        /// <summary>
        /// Read-only here: SimpleJSON's indexer also has a setter, where assigning by key adds or
        /// replaces that key.
        /// </summary>
        public JSONNode this[string key]
        {
            get
            {
                JsonElement child;
                if (m_Element.ValueKind == JsonValueKind.Object && m_Element.TryGetProperty(key, out child)) return Wrap(child);
                // A missing key gives a plain node over an undefined element, which can only be
                // read. SimpleJSON instead gives a placeholder that creates the key when something
                // is assigned to it.
                return new JSONNode(default(JsonElement));
            }
        }

        /// <summary>The text of a string, number or boolean; "" for anything else.</summary>
        public string Value
        {
            get
            {
                switch (m_Element.ValueKind)
                {
                    case JsonValueKind.String: return m_Element.GetString();
                    case JsonValueKind.Number:
                    case JsonValueKind.True:
                    case JsonValueKind.False: return m_Element.GetRawText();
                    default: return "";
                }
            }
        }

        private double AsDouble
        {
            get
            {
                double d;
                switch (m_Element.ValueKind)
                {
                    case JsonValueKind.Number: return m_Element.GetDouble();
                    case JsonValueKind.True: return 1.0;
                    case JsonValueKind.String:
                        return double.TryParse(m_Element.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
                    default: return 0.0;
                }
            }
        }

        public int AsInt { get { return (int)AsDouble; } }
        public float AsFloat { get { return (float)AsDouble; } }

        public bool AsBool
        {
            get
            {
                bool b;
                switch (m_Element.ValueKind)
                {
                    case JsonValueKind.True: return true;
                    case JsonValueKind.Number: return m_Element.GetDouble() != 0.0;
                    case JsonValueKind.String: return bool.TryParse(m_Element.GetString(), out b) ? b : m_Element.GetString().Length > 0;
                    default: return false;
                }
            }
        }

        /// <summary>This node as an array, or null when it is not one.</summary>
        public JSONArray AsArray { get { return this as JSONArray; } }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = ReferenceEquals(a, null) || a.IsNull;
            bool bNull = ReferenceEquals(b, null) || (b is JSONNode n && n.IsNull);
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }

        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }
    }
}
