using Newtonsoft.Json;

namespace Plugin.Sdk.Extensions
{
    public static class JsonExtensions
    {
        /// <summary>
        /// Serializes the object to JSON; null gives "null".
        /// </summary>
        public static string ToJson(this object value, Formatting formatting)
        {
            return JsonConvert.SerializeObject(value, formatting);
        }
    }
}
