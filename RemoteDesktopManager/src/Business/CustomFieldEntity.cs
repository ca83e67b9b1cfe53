using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A custom field of an entry beyond the five numbered ones: title, kind, and its value, kept in the
    /// protected form when the field is hidden.
    /// </summary>
    [Serializable]
    public class CustomFieldEntity
    {
        public CustomFieldEntity()
        {
        }

        /// <summary>
        /// The plain value and the protected one are given apart (an importer of a hidden field passes
        /// its secret as valueSensitive and leaves value empty).
        /// </summary>
        public CustomFieldEntity(bool hidden, string title, string value, CustomFieldType type = default, string valueSensitive = null)
        {
            CustomFieldHidden = hidden;
            CustomFieldTitle = title;
            CustomFieldType = type;
            CustomFieldValue = value;
            CustomFieldValueSensitive = valueSensitive;
        }

        public bool CustomFieldHidden { get; set; }

        public string CustomFieldTitle { get; set; }

        public CustomFieldType CustomFieldType { get; set; }

        public string CustomFieldValue { get; set; }

        public string CustomFieldValueSensitive { get; set; }

        public string SafeCustomFieldValueSensitive { get; set; }

        /// <summary>
        /// Stores the value in its protected form when the field is hidden, in its plain form otherwise.
        /// </summary>
        public void SetCustomFieldValueOrSensitive(string value)
        {
            if (CustomFieldHidden)
                CustomFieldValueSensitive = value;
            else
                CustomFieldValue = value;
        }
    }
}
