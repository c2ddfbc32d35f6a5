// Stand-in for the CodeTitans.JSon library (JSonReader, IJSonObject), which NuGet does not serve;
// it hands on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CodeTitans.JSon
{
    public interface IJSonObject
    {
        IJSonObject this[string name] { get; }
        string StringValue { get; }
    }

    public class JSonReader
    {
        // Strings stay as written (no date parsing) and numbers keep their text (decimal, not double).
        public IJSonObject ReadAsJSonObject(string json) => new Node(JToken.ReadFrom(new JsonTextReader(new StringReader(json))
            { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal }));
    }

    class Node : IJSonObject
    {
        readonly JToken token;
        public Node(JToken token) { this.token = token; }
        public IJSonObject this[string name] => new Node(((JObject)token)[name] ?? throw new KeyNotFoundException(name));
        public string StringValue => token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
    }
}
