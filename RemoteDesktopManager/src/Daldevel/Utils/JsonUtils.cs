using System;
using System.Text;
using Newtonsoft.Json;

namespace Daldevel.Utils
{
    /// <summary>
    /// JSON as UTF-8 bytes.
    /// </summary>
    public static class JsonUtils
    {
        public static byte[] ToJsonBytes(object value) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));

        public static object FromJsonBytes(byte[] json, Type type) => JsonConvert.DeserializeObject(Encoding.UTF8.GetString(json), type);
    }
}
