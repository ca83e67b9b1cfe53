/*
 * Carries the values exchanged for a sign-in: display name, locale, avatar URL, a breach-warning
 * flag, and string fields for the password, new password, session key and validation code. The
 * constructor sets every string property to the empty string, so none starts as null, and sets the
 * breach flag to false.
 */
using System;
using Daldevel.Hub.Interoperability.Common.Attributes;
using System.ComponentModel;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetLogin
    {
        // The [DefaultValue] attributes below only record defaults as metadata. These assignments
        // are what actually give a new instance its values.
        public AssetLogin()
        {
            DisplayName = String.Empty;
            Locale = String.Empty;
            HasBeenPasswordBreachWarned = false;
            GravatarUrl = String.Empty;
            SafeNewPassword = String.Empty;
            SafePassword = String.Empty;
            SafeSessionKey = String.Empty;
            SafeValidationCode = String.Empty;
        }

        [DefaultValue("")]
        public String DisplayName { get; set; }

        [DefaultValue("")]
        public String GravatarUrl { get; set; }

        public bool HasBeenPasswordBreachWarned { get; set; }

        [DefaultValue("")]
        public String Locale { get; set; }

        [DefaultValue("")]
        public String SafeNewPassword { get; set; }

        [DefaultValue("")]
        public String SafePassword { get; set; }

        [DefaultValue("")]
        public String SafeSessionKey { get; set; }

        [DefaultValue("")]
        public String SafeValidationCode { get; set; }
    }
}
