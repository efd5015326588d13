// Replacement for SimpleJSON's JSONArray: a JSON array, enumerated as its items.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        internal JSONArray(JsonElement element) : base(element) { }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            foreach (JsonElement item in m_Element.EnumerateArray()) yield return Wrap(item);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
