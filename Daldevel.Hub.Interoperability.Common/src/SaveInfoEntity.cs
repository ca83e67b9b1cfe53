using System;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Essential tracking information about save operation
    /// </summary>
    [Serializable]
    [AngularModelGenerator]
    public class SaveInfoEntity : BaseResultEntity
    {
        /// <summary>
        /// SaveInformationEntity constructor
        /// </summary>
        public SaveInfoEntity() : this(SaveResult.Unknown, String.Empty)
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveInfoEntity"/> class.
        /// Return an error save with a specific error message
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        public SaveInfoEntity(string errorMessage) : this(SaveResult.Error)
        {
            // The message replaces the empty one that the SaveResult constructor sets.
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// SaveInformationEntity constructor
        /// </summary>
        /// <param name="result">The result</param>
        public SaveInfoEntity(BaseResultEntity result)
        {
            // Copies every tracked field, so the source must not be null.
            Result = result.Result;
            ErrorMessage = result.ErrorMessage;
            DetailedErrorID = result.DetailedErrorID;
            DetailedErrorMessage = result.DetailedErrorMessage;
            Exists = result.Exists;
            IsWarning = result.IsWarning;
        }

        /// <summary>
        /// SaveInformationEntity constructor
        /// </summary>
        /// <param name="result">The result</param>
        public SaveInfoEntity(SaveResult result)
        {
            Result = result;
            ErrorMessage = String.Empty;
        }

        /// <summary>
        /// SaveInformationEntity constructor
        /// </summary>
        /// <param name="result">The result</param>
        /// <param name="errorMessage">The error message associated with the result</param>
        public SaveInfoEntity(SaveResult result, string errorMessage)
        {
            Result = result;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// SaveInformationEntity constructor
        /// </summary>
        /// <param name="result">The result</param>
        /// <param name="errorID">The detailed error ID</param>
        public SaveInfoEntity(SaveResult result, int errorID) : this(result)
        {
            // The chained constructor sets ErrorMessage to empty first.
            DetailedErrorID = errorID;
        }

        /// <summary>
        /// SaveInformationEntity constructor
        /// </summary>
        /// <param name="result">The result</param>
        /// <param name="errorID">The detailed error ID</param>
        /// <param name="errorMessage">The error message associated with the result</param>
        public SaveInfoEntity(SaveResult result, int errorID, string errorMessage) : this(result, errorID)
        {
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// SaveInformationEntity constructor
        /// </summary>
        /// <param name="result">The result</param>
        /// <param name="exists">If the record already existed</param>
        public SaveInfoEntity(SaveResult result, bool? exists) : this(result)
        {
            // Null Exists means it is unknown whether the record existed.
            Exists = exists;
        }
    }
}
