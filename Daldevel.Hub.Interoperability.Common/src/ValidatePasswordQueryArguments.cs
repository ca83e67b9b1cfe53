/*
 * Extends QueryArguments with an optional element ID and a password string to validate.
 */
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    using Daldevel.Hub.Interoperability.Common.Attributes;

    [Serializable]
    [AngularModelGenerator]
    public class ValidatePasswordQueryArguments : QueryArguments
    {
        public Guid? ElementID { get; set; }

        public String Password { get; set; }

        /// <summary>
        /// Copies only ElementID and Password into a new instance; members inherited from
        /// QueryArguments are not copied.
        /// </summary>
        public ValidatePasswordQueryArguments Clone()
        {
            var validatePasswordQueryArguments = new ValidatePasswordQueryArguments();

            validatePasswordQueryArguments.ElementID = this.ElementID;
            validatePasswordQueryArguments.Password = this.Password;

            return validatePasswordQueryArguments;
        }
    }
}
