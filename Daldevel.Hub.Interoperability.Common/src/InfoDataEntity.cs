using System;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Essential tracking information about data
    /// </summary>
    [AngularModelGenerator]
    public class InfoDataEntity<T> : SaveInfoEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="System.Object"/> class. Required by serializers.
        /// </summary>
        public InfoDataEntity()
        {}

        /// <summary>
        /// InfoDataEntity constructor
        /// </summary>
        /// <param name="data">Data</param>
        /// <param name="exists">If the record already existed</param>
        public InfoDataEntity(T data, bool? exists = null) : this(data, SaveResult.Success, exists)
        {}

        /// <summary>
        /// InfoDataEntity constructor
        /// </summary>
        /// <param name="result">The save result</param>
        public InfoDataEntity(SaveResult result)
        {
            // Data stays at default(T), and ErrorMessage stays at the empty string set by the base
            // constructor.
            Result = result;
        }

        /// <summary>
        /// InfoDataEntity constructor
        /// </summary>
        /// <param name="baseResult">Data</param>
        public InfoDataEntity(BaseResultEntity baseResult)
        {
            // Only Result and ErrorMessage are copied; detail ID, detail message, Exists and
            // IsWarning keep the base defaults.
            Result = baseResult.Result;
            ErrorMessage = baseResult.ErrorMessage;
        }

        /// <summary>
        /// InfoDataEntity constructor
        /// </summary>
        /// <param name="data">Data</param>
        /// <param name="result">The save result</param>
        /// <param name="exists">If the record already existed</param>
        public InfoDataEntity(T data, SaveResult result, bool? exists = null)
        {
            Data = data;
            Result = result;
            Exists = exists;
        }

        /// <summary>
        /// InfoDataEntity constructor
        /// </summary>
        /// <param name="data">Data</param>
        /// <param name="result">Data</param>
        public InfoDataEntity(T data, BaseResultEntity result)
        {
            // Only Result and ErrorMessage are copied from the result; other fields keep the base
            // defaults.
            Result = result.Result;
            ErrorMessage = result.ErrorMessage;
            Data = data;
        }

        /// <summary>
        /// The data
        /// </summary>
        public T Data { set; get; }
    }
}
