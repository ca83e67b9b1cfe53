/*
 * Decides whether a connection matches a custom-field search item. It first picks the field's
 * text, then compares it with the search value using the item's text operation. The fixed labels
 * "Custom #1" to "Custom #5" pick a slot by position. Any other label is looked up among the
 * connection's slot titles and then its list of custom field entities. A hidden field's value is
 * used only when the connection's engine role allows viewing sensitive information. An empty
 * result never matches.
 */
using System;

using Daldevel.RemoteDesktopManager.Business;


namespace Daldevel.RemoteDesktopManager.Managers
{
    public class SearchCustomFieldDescriptor : SearchDescriptor
    {
        /// <summary>
        /// Marks the descriptor as handling custom-field search items.
        /// </summary>
        public SearchCustomFieldDescriptor()
        {
            SearchItemType = SearchItemType.CustomField;
        }

        /// <summary>
        /// Returns false when either argument is null, before any field is read.
        /// </summary>
        public override bool IsIncluded(SearchItemData data, Connection connection)
        {
            if (data is null || connection is null) return false;
            // Starts empty so that a slot with no value, or a hidden field the role may not see,
            // ends in the empty-value rejection below.
            string value = string.Empty;

            // The fixed labels select a slot by number whatever title the user gave that slot;
            // every other label goes through the title lookup.
            switch (data.CustomFieldTitle)
            {
                case "Custom #1":
                    if (connection.MetaInformation.CustomField1Hidden)
                    {
                        // For a hidden slot the sensitive value is resolved only if the role
                        // permits it; otherwise the value stays empty and the item does not match.
                        value = EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField1ValueSensitive, true) : string.Empty;
                    }
                    else
                    {
                        value = connection.MetaInformation.CustomField1Value;
                    }
                    break;
                case "Custom #2":
                    if (connection.MetaInformation.CustomField2Hidden)
                    {
                        value = EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField2ValueSensitive, true) : string.Empty;
                    }
                    else
                    {
                        value = connection.MetaInformation.CustomField2Value;
                    }
                    break;
                case "Custom #3":
                    if (connection.MetaInformation.CustomField3Hidden)
                    {
                        value = EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField3ValueSensitive, true) : string.Empty;
                    }
                    else
                    {
                        value = connection.MetaInformation.CustomField3Value;
                    }
                    break;
                case "Custom #4":
                    if (connection.MetaInformation.CustomField4Hidden)
                    {
                        value = EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField4ValueSensitive, true) : string.Empty;
                    }
                    else
                    {
                        value = connection.MetaInformation.CustomField4Value;
                    }
                    break;
                case "Custom #5":
                    if (connection.MetaInformation.CustomField5Hidden)
                    {
                        value = EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField5ValueSensitive, true) : string.Empty;
                    }
                    else
                    {
                        value = connection.MetaInformation.CustomField5Value;
                    }
                    break;
                default:
                    // A label that is not one of the fixed five is treated as a user-defined title
                    // and matched by name.
                    value = GetCustomFieldValueFromCustomTitle(data.CustomFieldTitle, connection);
                    break;
            }

            // Rejecting empty text before the operation switch means DoesNotContain also returns
            // false for a missing or unviewable field, instead of matching it.
            if (string.IsNullOrEmpty(value))
                return false;

            // Variables are resolved after the empty check and before comparing, so the search is
            // run against the resolved text rather than the stored form.
            value = ResolveVariables(value, connection);
            var stringComparison = GetStringComparison(data);

            // For example, value "Server-01" with data.Value "server" under Contains gives true
            // only if GetStringComparison returns a case-insensitive comparison.
            switch (data.ExpressionOption)
            {
                case SearchItemText.Contains:
                    return value.Contains(data.Value, stringComparison);
                case SearchItemText.StartsWith:
                    return value.StartsWith(data.Value, stringComparison);
                case SearchItemText.EndsWith:
                    return value.EndsWith(data.Value, stringComparison);
                case SearchItemText.DoesNotContain:
                    return !value.Contains(data.Value, stringComparison);
            }

            // Any option other than the four above falls through to a whole-value equality test.
            return value.Equals(data.Value, stringComparison);
        }


        /// <summary>
        /// Checks slot titles 1 to 5 in order, then the entity list, returning the first match, so
        /// a title used more than once resolves to the lowest slot or earliest entity. Returns
        /// empty when nothing matches.
        /// </summary>
        private static string GetCustomFieldValueFromCustomTitle(string customTitle, Connection connection)
        {
            if (connection.MetaInformation.CustomField1Title == customTitle)
            {
                if (connection.MetaInformation.CustomField1Hidden)
                {
                    return EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField1ValueSensitive, true) : string.Empty;
                }
                else
                {
                    return connection.MetaInformation.CustomField1Value;
                }
            }
            else if (connection.MetaInformation.CustomField2Title == customTitle)
            {
                if (connection.MetaInformation.CustomField2Hidden)
                {
                    return EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField2ValueSensitive, true) : string.Empty;
                }
                else
                {
                    return connection.MetaInformation.CustomField2Value;
                }
            }
            else if (connection.MetaInformation.CustomField3Title == customTitle)
            {
                if (connection.MetaInformation.CustomField3Hidden)
                {
                    return EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField3ValueSensitive, true) : string.Empty;
                }
                else
                {
                    return connection.MetaInformation.CustomField3Value;
                }
            }
            else if (connection.MetaInformation.CustomField4Title == customTitle)
            {
                if (connection.MetaInformation.CustomField4Hidden)
                {
                    return EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField4ValueSensitive, true) : string.Empty;
                }
                else
                {
                    return connection.MetaInformation.CustomField4Value;
                }
            }
            else if (connection.MetaInformation.CustomField5Title == customTitle)
            {
                if (connection.MetaInformation.CustomField5Hidden)
                {
                    return EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(connection.MetaInformation.CustomField5ValueSensitive, true) : string.Empty;
                }
                else
                {
                    return connection.MetaInformation.CustomField5Value;
                }
            }
            else if (connection.MetaInformation.CustomFieldEntities != null)
            {
                foreach (var customFieldEntity in connection.MetaInformation.CustomFieldEntities)
                {
                    if (customFieldEntity.CustomFieldTitle == customTitle)
                    {
                        if (customFieldEntity.CustomFieldHidden)
                        {
                            // Entity fields follow the same role gate as the five slots.
                            return EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection) ? ActionManager.ResolveSensitiveOrPassword(customFieldEntity.CustomFieldValueSensitive, true) : string.Empty;
                        }
                        else
                        {
                            return customFieldEntity.CustomFieldValue;
                        }
                    }
                }
            }

            // No slot or entity had this title, which leads the caller to reject the connection.
            return string.Empty;
        }
    }
}
