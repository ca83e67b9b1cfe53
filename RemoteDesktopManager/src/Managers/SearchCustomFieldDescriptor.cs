/*
 * Decides whether a connection matches a custom-field search item by first finding that field's
 * value on the connection and then comparing it with the searched text. Titles "Custom #1" to
 * "Custom #5" map straight to the five fixed slots. Any other title is matched against each slot's
 * own title and then against the extra custom field entities. A hidden field is read through
 * ActionManager.ResolveSensitiveOrPassword only when the engine's role may view sensitive
 * information for the connection; otherwise it counts as empty. Variables in the value are
 * resolved before the comparison that the item's expression option selects.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class SearchCustomFieldDescriptor : SearchDescriptor
    {

        /// <summary>
        /// Ties this descriptor to custom-field search items.
        /// </summary>
        public SearchCustomFieldDescriptor()
        {
            SearchItemType = SearchItemType.CustomField;
        }

        public override bool IsIncluded(SearchItemData data, Connection connection)
        {
            // A null search item or connection never matches.
            if (data == null || connection == null)
            {
                return false;
            }

            string customFieldName = data.CustomFieldTitle;

            // This is the text being searched for; the field's own value is built in
            // customFieldValue below.
            string cutomFieldValue = data.Value;

            // It starts empty, so a hidden field the role may not view leaves it empty and the
            // connection is rejected below.
            string customFieldValue = string.Empty;

            // A fixed label picks a slot by number. For example, "Custom #3" reads
            // CustomField3Value, or the resolved CustomField3ValueSensitive when
            // CustomField3Hidden is set and viewing is allowed.
            switch (customFieldName)
            {
                case "Custom #1":
                    customFieldValue = connection.MetaInformation.CustomField1Hidden ? EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField1ValueSensitive, true, null) : customFieldValue : connection.MetaInformation.CustomField1Value;
                    break;
                case "Custom #2":
                    customFieldValue = connection.MetaInformation.CustomField2Hidden ? EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField2ValueSensitive, true, null) : customFieldValue : connection.MetaInformation.CustomField2Value;
                    break;
                case "Custom #3":
                    customFieldValue = connection.MetaInformation.CustomField3Hidden ? EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField3ValueSensitive, true, null) : customFieldValue : connection.MetaInformation.CustomField3Value;
                    break;
                case "Custom #4":
                    customFieldValue = connection.MetaInformation.CustomField4Hidden ? EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField4ValueSensitive, true, null) : customFieldValue : connection.MetaInformation.CustomField4Value;
                    break;
                case "Custom #5":
                    customFieldValue = connection.MetaInformation.CustomField5Hidden ? EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField5ValueSensitive, true, null) : customFieldValue : connection.MetaInformation.CustomField5Value;
                    break;
                default:

                    // Any other label is treated as a user-given field title.
                    customFieldValue = GetCustomFieldValueFromCustomTitle(data.CustomFieldTitle, connection);
                    break;
            }

            // A connection with no value for the field is excluded under every expression option,
            // NotLike included.
            if (string.IsNullOrEmpty(customFieldValue))
            {
                return false;
            }

            // Variables are resolved first, so the search matches the expanded text rather than
            // the raw stored text.
            customFieldValue = ResolveVariables(customFieldValue, connection);

            // The comparison mode comes from the search data, so every branch below handles case
            // in the same way.
            var comparison = GetStringComparison(data);

            // Like and NotLike test containment, Right tests the start of the field value and Left
            // tests its end. Any other option requires equality under the same comparison.
            return data.ExpressionOption switch
            {
                SearchItemText.Like => customFieldValue.Contains(cutomFieldValue, comparison),
                SearchItemText.Right => customFieldValue.StartsWith(cutomFieldValue, comparison),
                SearchItemText.Left => customFieldValue.EndsWith(cutomFieldValue, comparison),
                SearchItemText.NotLike => !customFieldValue.Contains(cutomFieldValue, comparison),
                _ => String.Equals(customFieldValue, cutomFieldValue, comparison),
            };
        }

        /// <summary>
        /// Searches the title in slot order 1 to 5 and then in CustomFieldEntities, returning the
        /// first match, so a title used twice resolves to the earliest occurrence. Titles are
        /// compared with ==, which is ordinal and case-sensitive. A hidden value the role may not
        /// view, or a title that matches nothing, gives an empty string.
        /// </summary>
        private static string GetCustomFieldValueFromCustomTitle(string customTitle, Connection connection)
        {
            if (connection.MetaInformation.CustomField1Title == customTitle)
            {
                
                return connection.MetaInformation.CustomField1Hidden ? EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField1ValueSensitive, true, null) : string.Empty : connection.MetaInformation.CustomField1Value;
            }

            if (connection.MetaInformation.CustomField2Title == customTitle)
            {
                return connection.MetaInformation.CustomField2Hidden ? EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField2ValueSensitive, true, null) : string.Empty : connection.MetaInformation.CustomField2Value;
            }

            if (connection.MetaInformation.CustomField3Title == customTitle)
            {
                return connection.MetaInformation.CustomField3Hidden ? EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField3ValueSensitive, true, null) : string.Empty : connection.MetaInformation.CustomField3Value;
            }

            if (connection.MetaInformation.CustomField4Title == customTitle)
            {
                return connection.MetaInformation.CustomField4Hidden ? EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField4ValueSensitive, true, null) : string.Empty : connection.MetaInformation.CustomField4Value;
            }

            if (connection.MetaInformation.CustomField5Title == customTitle)
            {
                return connection.MetaInformation.CustomField5Hidden ? EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField5ValueSensitive, true, null) : string.Empty : connection.MetaInformation.CustomField5Value;
            }

            // When the entity list is null, only the five fixed slots are searched.
            if (connection.MetaInformation.CustomFieldEntities != null)
            {
                foreach (var customFieldEntity in connection.MetaInformation.CustomFieldEntities)
                {
                    if (customFieldEntity.CustomFieldTitle == customTitle)
                    {
                        return customFieldEntity.CustomFieldHidden ? EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(customFieldEntity.CustomFieldValueSensitive, true, null) : string.Empty : customFieldEntity.CustomFieldValue;
                    }
                }
            }

            return string.Empty;
        }
    }
}
