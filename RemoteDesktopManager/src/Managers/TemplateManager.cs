/*
 * Gives the rest of the program one entry point for connection templates: listing local, shared
 * and all templates, creating entries from them, and the user's personal credential, private key
 * and privileged account entries. Most members pass straight through to TemplateService. The few
 * with logic of their own filter Templates by the current UI engine's role, pick add templates
 * that match an entry's type and sub-type, show the template picker, read the data source's
 * add-entry mode and check a mandatory property value. Members that take no engine use
 * EngineCurrencyManager.CurrentUIEngine or the service's own lists, so they act on whatever engine
 * is current when they are called.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class TemplateManager
    {
        internal static bool IsLocalTemplateSupported { get { return TemplateService.IsLocalTemplateSupported; } }

        internal static Connection[] LocalTemplates { get { return TemplateService.LocalTemplates; } }

        /// <summary>
        /// Whether the current data source keeps shared templates.
        /// </summary>
        internal static bool IsSharedTemplateSupported => ConnectionManager.DataSource?.IsSharedTemplateSupported ?? false;

        internal static Connection[] SharedTemplates => TemplateService.SharedTemplates;

        /// <summary>
        /// The full template list from the service. GetTemplatesWithPermission filters this
        /// property, while GetAddTemplates reads the service's list itself and guards against null.
        /// </summary>
        internal static SortableBindingList<Connection> Templates => TemplateService.Templates;

        internal static void AddTemplate(Connection connection, bool b) => TemplateService.AddTemplate(connection, b);

        internal static void RemoveLocalTemplate(Connection connection) => TemplateService.RemoveLocalTemplate(connection);

        internal static void RemoveSharedTemplate(Connection connection) => TemplateService.RemoveSharedTemplate(connection);

        internal static void ApplySpecificSettingsToTemplate(Connection destination, Connection source, bool applyHost = true,
            bool applyUsername = true, bool applyDomain = true, bool applyPassword = true, bool applyDescription = true,
            bool applyGroup = true, bool applyVPN = false, bool applyInformation = true, bool applyCustomImage = false)
        {
            // The four trailing flags are fixed here as true, true, true, false, so callers of
            // this overload cannot change them.
            TemplateService.ApplySpecificSettingsToTemplate(destination, source, applyHost, applyUsername, applyDomain,
            applyPassword, applyDescription, applyGroup, applyVPN, applyInformation, applyCustomImage, true, true, true, false);
        }

        internal static Connection CreateDefaultTypeTemplate(ConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup, ConnectionEngine engine)
        {
            return TemplateService.CreateDefaultTypeTemplate(connectionType, connectionSubType, allowNull, currentGroup, engine);
        }

        /// <summary>
        /// This overload is for group connection types and, unlike the one above, takes no engine.
        /// </summary>
        internal static Connection CreateDefaultTypeTemplate(GroupConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup)
        {
            return TemplateService.CreateDefaultTypeTemplate(connectionType, connectionSubType, allowNull, currentGroup);
        }

        internal static Connection CreateFromTemplate(string id, bool allowEmpty = true, ConnectionType defaultType = ConnectionType.RDPConfigured, ConnectionEngine engine = null)
        {
            return TemplateService.CreateFromTemplate(id, allowEmpty, defaultType, null);
        }

        internal static Connection CreateMyPersonalCredentials(bool allowNull = false)
        {
            return TemplateService.CreateMyPersonalCredentials(allowNull);
        }

        internal static Connection CreateMyPersonalPrivateKey(bool allowNull = false)
        {
            return TemplateService.CreateMyPersonalPrivateKey(allowNull);
        }

        internal static Connection CreateMyPrivilegedAccount(bool allowNull = false)
        {
            return TemplateService.CreateMyPrivilegedAccount(allowNull);
        }

        /// <summary>
        /// Edits the credentials of the current UI engine rather than one the caller chooses.
        /// EditMyPrivilegedAccount below takes its engine explicitly.
        /// </summary>
        internal static bool EditMyPersonalCredentials()
        {
            return TemplateService.EditMyPersonalCredentials(EngineCurrencyManager.CurrentUIEngine);
        }

        internal static bool EditMyPersonalPrivateKey()
        {
            return TemplateService.EditMyPersonalPrivateKey(EngineCurrencyManager.CurrentUIEngine);
        }

        internal static bool EditMyPrivilegedAccount(ConnectionEngine engine)
        {
            return TemplateService.EditMyPrivilegedAccount(engine);
        }

        internal static Connection FindTemplate(string id)
        {
            return TemplateService.FindTemplate(id, false);
        }

        internal static Connection FindTemplateByName(string templateName)
        {
            return TemplateService.FindTemplateByName(templateName);
        }

        /// <summary>
        /// The data source's template (shared with its users) of that ID, or null.
        /// </summary>
        internal static Connection FindSharedTemplate(string id)
        {
            return TemplateService.FindTemplate(id, false);
        }

        internal static string GetTemplateName(Connection connection)
        {
            return TemplateService.GetTemplateName(connection);
        }

        /// <summary>
        /// The templates on which the current engine's role grants the given right.
        /// </summary>
        internal static Connection[] GetTemplatesWithPermission(SecurityRoleRight right)
        {
            // The engine is read once, before filtering, so every template is judged against the
            // same engine even if the current one changes while the filter runs.
            var engine = EngineCurrencyManager.CurrentUIEngine;
            // With no engine or no role, every template passes; otherwise a template passes only
            // if the role grants the right on it. For example, a null engine returns all of
            // Templates unfiltered. ToArray copies the result, so later changes to Templates do
            // not affect the returned array.
            return Templates.Where(t => engine?.Role == null || engine.Role.HasAccess(t, right)).ToArray();
        }

        internal static void InitializeTemplateInstance(Connection connection, bool resetId = true)
        {
            TemplateService.InitializeTemplateInstance(connection, resetId);
        }


        internal static void LegacyAddTemplate(Connection connection, bool b)
        {
            TemplateService.LegacyAddTemplate(connection, b);
        }

        internal static CredentialMyPersonalCredentialResolver ResolveMyDefaultCredentials(ConnectionEngine engine)
        {
            // The second argument is always passed as null from here. ResolveMyPrivilegedAccount
            // below does the same.
            return TemplateService.ResolveMyDefaultCredentials(engine, null);
        }

        internal static CredentialMyPrivilegedAccountResolver ResolveMyPrivilegedAccount(ConnectionEngine engine)
        {
            return TemplateService.ResolveMyPrivilegedAccount(engine, null);
        }

        internal static void ClearMyPersonalCredentials(ConnectionEngine engine)
        {
            TemplateService.ClearMyPersonalCredentials(engine);
        }

        internal static void ClearMyPrivilegedAccount(ConnectionEngine engine)
        {
            TemplateService.ClearMyPrivilegedAccount(engine);
        }

        /// <summary>
        /// The templates a new entry of this kind can start from: those of its type and sub-type, shared ones and,
        /// where the data source keeps them, local ones.
        /// </summary>
        internal static Connection[] GetAddTemplates(Connection connection, ConnectionEngine engine)
        {
            // A new list is built on each call, so the returned array is the caller's own and does
            // not alias the service's list.
            var list = new System.Collections.Generic.List<Connection>();
            // A null template list is treated as empty, so the method returns an empty array
            // instead of throwing.
            foreach (var template in TemplateService.Templates ?? new SortableBindingList<Connection>())
            {
                // A null connection matches nothing, which gives an empty array. Sub-types are
                // compared case-insensitively with null treated as empty: a template with a null
                // sub-type matches a connection whose sub-type is "", and "Abc" matches "abc".
                // Local templates are kept only while IsLocalTemplateSupported is true.
                if (connection != null && template.ConnectionType == connection.ConnectionType
                    && string.Equals(template.ConnectionSubType ?? string.Empty, connection.ConnectionSubType ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                    && (!template.LocalTemplate || IsLocalTemplateSupported))
                {
                    list.Add(template);
                }
            }

            return list.ToArray();
        }

        internal static void SaveMyPersonalCredentialTypeTemplate(Connection myPersonalCredentials, ConnectionEngine engine)
        {
            TemplateService.SaveMyPersonalCredentialTypeTemplate(myPersonalCredentials, engine);
        }

        internal static Connection SelectAddEntryTemplate(bool isOpenWithParameter = false)
        {
            return TemplateService.SelectAddEntryTemplate(isOpenWithParameter);
        }

        internal static Connection SelectHostConnectorTemplate(Guid[] templatesID, bool allowLocalTemplates)
        {
            return TemplateService.SelectHostConnectorTemplate(templatesID, allowLocalTemplates);
        }

        /// <summary>
        /// The templates the user picks (several allowed) among the engine's (the current ones without
        /// an engine), by ID; null when the dialog is cancelled.
        /// </summary>
        internal static Guid[] SelectTemplatesID(ConnectionEngine engine = null)
        {
            // With no engine, the service's current templates are copied into an array for the
            // dialog. The two flags go to the dialog unchanged.
            var result = UIService.ShowSelectTemplate(engine?.Templates ?? System.Linq.Enumerable.ToArray(TemplateService.Templates), false, true);
            // A null dialog result and any result other than OK both give null, so callers must
            // treat null as "nothing chosen".
            return result?.Result == System.Windows.Forms.DialogResult.OK ? result.TemplateIds : null;
        }

        /// <summary>
        /// How the engine's data source offers templates when an entry is added.
        /// </summary>
        internal static AddEntryMode AddEntryMode(ConnectionEngine engine)
        {
            // A null engine or a null DataSource falls back to AddEntryMode.Default. Context and
            // DataSourceSettings are read without null checks, so a data source must have both.
            // The global:: prefix is needed because this method's own name, AddEntryMode, hides
            // the enum type inside the class.
            return engine?.DataSource?.Context.DataSourceSettings.AddEntryMode ?? global::Daldevel.RemoteDesktopManager.AddEntryMode.Default;
        }

        /// <summary>
        /// Whether value fills the mandatory property: not blank, and within its length bounds
        /// (a bound of 0 is unset).
        /// </summary>
        internal static bool VerifyMandatoryProperty(MandatoryPropertyEntity property, string value)
        {
            // Blank input (null, empty or whitespace only) fails before any length check, whatever
            // the bounds are.
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // Length counts every char, spaces included. Example: with minimum 3 and maximum 0,
            // "ab" fails and "abcdef" passes, because a maximum of 0 means no upper bound. With
            // minimum 0 and maximum 4, "abcde" fails.
            return (property.MinimumLength <= 0 || value.Length >= property.MinimumLength)
                && (property.MaximumLength <= 0 || value.Length <= property.MaximumLength);
        }
    }
}
