// Stand-in for LitJSON's JsonMapper: ToObject(string) parses with System.Text.Json into JsonData; ToJson writes real JSON.
using System.Text.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        static readonly JsonDocumentOptions Options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        public static JsonData ToObject(string json)
        {
            using (var doc = JsonDocument.Parse(json, Options)) return JsonData.From(doc.RootElement);
        }

        public static string ToJson(object obj) =>
            obj == null ? "null" : obj is JsonData d ? d.ToJson() : JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true });
    }
}
