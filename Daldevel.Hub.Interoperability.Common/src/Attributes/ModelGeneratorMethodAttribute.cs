using System;

namespace Daldevel.Hub.Interoperability.Common.Attributes
{
    /// <summary>
    /// Used to mark methods with additional hints for the ModelGenerator
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ModelGeneratorMethodAttribute : Attribute
    {
        public ModelGeneratorMethodAttribute()
        {
            // JSON is the default response format unless it is set otherwise.
            this.ResponseFormat = ModelGeneratorResponseFormat.Json;
        }

        public bool Ignore { get; set; }

        public ModelGeneratorResponseFormat ResponseFormat { get; set; }

        public bool UseBlobContent { get; set; }

        public bool UseUint8ArrayContent { get; set; }
    }
}
