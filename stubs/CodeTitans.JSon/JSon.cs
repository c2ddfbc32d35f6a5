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
        public IJSonObject ReadAsJSonObject(string json)
        {
            var reader = new JsonTextReader(new StringReader(json))
            {
                DateParseHandling = DateParseHandling.None,
                FloatParseHandling = FloatParseHandling.Decimal
            };
            return new Node(JToken.ReadFrom(reader));
        }
    }

    class Node : IJSonObject
    {
        readonly JToken token;

        public Node(JToken token)
        {
            this.token = token;
        }

        public IJSonObject this[string name]
        {
            get
            {
                JToken value = ((JObject)token)[name];
                if (value == null)
                {
                    throw new KeyNotFoundException(name);
                }
                return new Node(value);
            }
        }

        public string StringValue
        {
            get
            {
                if (token.Type == JTokenType.String)
                {
                    return (string)token;
                }
                return token.ToString(Formatting.None);
            }
        }
    }
}
