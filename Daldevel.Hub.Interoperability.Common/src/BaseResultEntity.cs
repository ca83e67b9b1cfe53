/*
 * Base shape for operation results: an error message, a detailed error ID and message, a warning
 * flag, an existence flag and a save result. It converts implicitly to string through ToString,
 * which joins the error parts line by line.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Newtonsoft.Json;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [Serializable]
    [AngularModelGenerator]
    public class BaseResultEntity
    {
        [DefaultValue(null)]
        public int? DetailedErrorID { get; set; }

        [DefaultValue("")]
        public string DetailedErrorMessage { get; set; }

        [DefaultValue("")]
        public string ErrorMessage { get; set; }

        [DefaultValue(null)]
        public bool? Exists { get; set; }

        public bool IsWarning { get; set; }

        [DefaultValue(null)]
        public SaveResult Result { get; set; }

        /// <summary>
        /// A null result converts to the empty string instead of throwing, so a result can be used
        /// directly where a string is expected.
        /// </summary>
        public static implicit operator string(BaseResultEntity result) 
        { 
            if (result == null) 
                return string.Empty; 
 
            return result.ToString(); 
        }

        /// <summary>
        /// Appends ErrorMessage, then the detailed ID, then DetailedErrorMessage, each on its own
        /// line and skipping any that are empty. Exists, IsWarning and Result are not included.
        /// Example: ErrorMessage "Save failed" and ID 42 give "Save failed", a newline, "Detailed
        /// error ID: 42", a newline. Invariant culture keeps the number free of locale formatting.
        /// </summary>
        public override string ToString() 
        {             
            StringBuilder builder = new StringBuilder(1024); 
 
            if (!string.IsNullOrEmpty(ErrorMessage)) 
                builder.AppendLine(ErrorMessage); 
 
            if (DetailedErrorID != null) 
            { 
                builder.Append("Detailed error ID: "); 
                builder.AppendLine(DetailedErrorID.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)); 
            } 
 
            if (!string.IsNullOrEmpty(DetailedErrorMessage)) 
                builder.AppendLine(DetailedErrorMessage); 
 
            return builder.ToString(); 
        }
    }
}
