// Replacement for SimpleJSON's JSON entry point; System.Text.Json does the parsing.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        private static readonly JsonDocumentOptions s_Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        /// <summary>The tree of the text, or null for an empty text; malformed text throws JsonException.</summary>
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            using (JsonDocument doc = JsonDocument.Parse(text, s_Options))
            {
                return JSONNode.Wrap(doc.RootElement.Clone());
            }
        }
    }
}
