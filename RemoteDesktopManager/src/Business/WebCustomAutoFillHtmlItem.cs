/*
 * Describes one value to fill into an HTML form control. Secure picks where the value lives: in
 * plain text in Value, or encrypted in SecureSafeValue through SecureValue. GetSecureOrNotValue
 * reads whichever side Secure selects.
 */
using System;
using System.ComponentModel;
using Daldevel.Cryptography;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [SharedModel]
    public class WebCustomAutoFillHtmlItem
    {
        public WebCustomAutoFillHtmlItem(string iName, string iHtmlControlID, string iValue, string iFormID, string iInputType, bool iPrompt, bool iIsSecure)
            : this()
        {
            this.Name = iName;
            this.HtmlControlID = iHtmlControlID;
            // Secure is set before the value because the branch below reads it to pick the field.
            this.Secure = iIsSecure;
            if (this.Secure)
            {
                this.SecureValue = iValue;
            }
            else
            {
                this.Value = iValue;
            }
            this.FormID = iFormID;
            this.InputType = iInputType;
            this.Prompt = iPrompt;
        }

        public WebCustomAutoFillHtmlItem()
        {
        }

        public string FormID { get; set; }
        public string HtmlControlID { get; set; }
        public System.String InputType { get; set; }
        public string Name { get; set; }
        public bool Prompt { get; set; }

        [DefaultValue(false)]
        public bool Secure { get; set; }

        [DefaultValue("")]
        public string SecureSafeValue { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute]
        public string SecureValue
        {
            get
            {
                // SecureValue decrypts on each read with the key from KeySecure. Nothing is
                // cached.
                return string.IsNullOrEmpty(this.SecureSafeValue) ? string.Empty : CipherService.Decrypt(this.SecureSafeValue, KeySecure());
            }

            set
            {
                // Null or empty text is stored as an empty string without encryption, and the
                // getter turns empty back into empty.
                if (string.IsNullOrEmpty(value))
                {
                    this.SecureSafeValue = string.Empty;
                    return;
                }

                this.SecureSafeValue = CipherService.Encrypt(value, KeySecure());
            }
        }

        [DefaultValue("")]
        public string Value { get; set; }

        public WebCustomAutoFillHtmlItem Duplicate()
        {
            // A shallow copy is enough here, since every field is a string or a bool and the copy
            // shares nothing mutable.
            WebCustomAutoFillHtmlItem obj = MemberwiseClone() as WebCustomAutoFillHtmlItem;
            return obj;
        }

        public string GetSecureOrNotValue()
        {
            // Changing Secure after a value was set does not move the value. An item built with
            // Secure false and value "x", then switched to Secure true, returns an empty string.
            return (this.Secure) ? this.SecureValue : this.Value;
        }

        private static string KeySecure()
        {
            return KeyGenerator.FromSeed(1083465);
        }
    }
}
