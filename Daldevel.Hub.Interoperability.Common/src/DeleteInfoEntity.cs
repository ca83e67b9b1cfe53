/*
 * Reports the outcome of a delete through the inherited Result and ErrorMessage. It starts as an
 * error with an empty message, so success must be set explicitly.
 */
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    [Serializable]
    [Attributes.AngularModelGenerator]
    public class DeleteInfoEntity : BaseResultEntity
    {
        public DeleteInfoEntity()
        {
            ErrorMessage = string.Empty;
            Result = SaveResult.Error;
        }

        /// <summary>
        /// A message alone always means an Error result.
        /// </summary>
        public DeleteInfoEntity(string errorMessage) : this()
        {
            Result = SaveResult.Error;
            ErrorMessage = errorMessage;
        }

        public DeleteInfoEntity(SaveResult result): this()
        {
            Result = result;
        }
    }
}
