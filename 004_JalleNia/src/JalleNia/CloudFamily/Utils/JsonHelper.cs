// Written from its callers (UrlManage, 003's forms): JSON text to objects and back, done by Newtonsoft.Json.
using Newtonsoft.Json;

namespace JalleNia.CloudFamily.Utils
{
    public static class JsonHelper
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
