/*
 * Holds one DataSourcePermission for each of 29 data source rights as a named property, and
 * converts between that property-per-right shape and a flat array of permissions. The constructor
 * fills every property with a new permission whose Right matches the property, so a fresh model
 * already has an entry for each right. FillFromPermissions takes an array and looks up each
 * element's Right in a dictionary of setter lambdas built by GetPermissionSetterDictionary, then
 * assigns the element to the matching property. ToArray reads the properties back out in a fixed
 * order, so passing its result to FillFromPermissions on another instance sets all 29 properties
 * there.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using System.Collections.Generic;

namespace Daldevel.Server.ApiWrapper.Models
{
    /// <summary>
    /// The same 29 rights are listed in four places: the properties, the constructor, ToArray and
    /// the setter dictionary. A right added to only some of them is left out of ToArray, never
    /// given a starting value, or rejected by FillFromPermissions.
    /// </summary>
    public class DataSourcePermissionModel
    {
        /// <summary>
        /// Every property carries EmptyObjectDefaultValue, and each name is the
        /// SecurityRoleDataSourceRight member that the constructor stores in that property's Right.
        /// </summary>
        [EmptyObjectDefaultValue]
        public DataSourcePermission AddInRoot { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission AllowCheckinOverride { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission ConsoleManagementTools { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission DataSourceSettings { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission DefaultEntryTemplate { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission Export { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission Import { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission MacroScriptTools { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission MacroScriptToolsEntry { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission PamAccess { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission PamAllowCheckoutWithoutRequest { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission PamManageCredentials { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission PamManageRequest { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission PasswordTemplate { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission RemoteTools { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission Report { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission Repository { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission RepositoryAdd { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission Role { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission Root { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission SecurityGroup { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission Template { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission User { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission ViewAdministrationLogs { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission ViewDeleted { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission ViewLogs { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission ViewRecordings { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission ViewServerLogs { get; set; }
        [EmptyObjectDefaultValue]
        public DataSourcePermission WebManagementTools { get; set; }

        /// <summary>
        /// Gives each property its own new DataSourcePermission with only Right set, so each
        /// property starts with a value whose Right names the right it stands for.
        /// FillFromPermissions keeps that pairing because it chooses the property from the incoming
        /// Right. Other members of DataSourcePermission keep whatever defaults that type gives
        /// them.
        /// </summary>
        public DataSourcePermissionModel()
        {
            AddInRoot = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.AddInRoot };
            AllowCheckinOverride = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.AllowCheckinOverride };
            ConsoleManagementTools = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.ConsoleManagementTools };
            DataSourceSettings = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.DataSourceSettings };
            DefaultEntryTemplate = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.DefaultEntryTemplate };
            Export = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.Export };
            Import = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.Import };
            MacroScriptTools = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.MacroScriptTools };
            MacroScriptToolsEntry = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.MacroScriptToolsEntry };
            PasswordTemplate = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.PasswordTemplate };
            RemoteTools = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.RemoteTools };
            Report = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.Report };
            Repository = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.Repository };
            RepositoryAdd = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.RepositoryAdd };
            Role = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.Role };
            Root = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.Root };
            SecurityGroup = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.SecurityGroup };
            Template = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.Template };
            User = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.User };
            ViewAdministrationLogs = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.ViewAdministrationLogs };
            ViewDeleted = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.ViewDeleted };
            ViewLogs = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.ViewLogs };
            ViewServerLogs = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.ViewServerLogs };
            WebManagementTools = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.WebManagementTools };
            // The Pam assignments follow WebManagementTools in a slightly different order than
            // ToArray uses. The order has no effect here because each line sets a different
            // property.
            PamAccess = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.PamAccess };
            PamManageRequest = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.PamManageRequest };
            PamManageCredentials = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.PamManageCredentials };
            PamAllowCheckoutWithoutRequest = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.PamAllowCheckoutWithoutRequest };
            ViewRecordings = new DataSourcePermission() { Right = SecurityRoleDataSourceRight.ViewRecordings };
        }

        /// <summary>
        /// Overwrites only the properties whose right appears in permissions, and every other
        /// property keeps its current value, whether the constructor's default or one set earlier.
        /// An empty array changes nothing. If two elements share a Right, the later one wins: an
        /// array of Export A then Export B leaves Export set to B.
        /// </summary>
        public void FillFromPermissions(DataSourcePermission[] permissions)
        {
            // Built once per call, not once per element. Its lambdas capture this instance, so
            // they write into this model's properties.
            var setterDictionary = GetPermissionSetterDictionary();

            // A null array throws when the loop starts, before any property is touched.
            foreach (var permission in permissions)
            {
                // Indexing a Dictionary with a key it lacks throws KeyNotFoundException, so a
                // permission whose Right has no entry in GetPermissionSetterDictionary stops the
                // fill. Properties already set by earlier elements keep their new values, because
                // nothing is undone.
                setterDictionary[permission.Right](permission);
            }
        }

        /// <summary>
        /// Returns the current value of each of the 29 properties, one per right. The fixed order
        /// below puts the Pam rights and ViewRecordings last instead of following declaration
        /// order, so callers that depend on position must use this order. Values set through the
        /// public setters or by FillFromPermissions appear here as they were assigned.
        /// </summary>
        public DataSourcePermission[] ToArray()
        {
            // The element order matches the setter dictionary, so a FillFromPermissions call on
            // ToArray's output assigns properties in the same order they are listed here.
            return new DataSourcePermission[]
            {
                AddInRoot,
                AllowCheckinOverride,
                ConsoleManagementTools,
                DataSourceSettings,
                DefaultEntryTemplate,
                Export,
                Import,
                MacroScriptTools,
                MacroScriptToolsEntry,
                PasswordTemplate,
                RemoteTools,
                Report,
                Repository,
                RepositoryAdd,
                Role,
                Root,
                SecurityGroup,
                Template,
                User,
                ViewAdministrationLogs,
                ViewDeleted,
                ViewLogs,
                ViewServerLogs,
                WebManagementTools,
                PamAccess,
                PamAllowCheckoutWithoutRequest,
                PamManageCredentials,
                PamManageRequest,
                ViewRecordings
            };
        }

        /// <summary>
        /// Maps each right to a lambda that assigns its argument to the matching property. In this
        /// class, FillFromPermissions is its only caller. The return type is IReadOnlyDictionary,
        /// whose indexer still throws KeyNotFoundException for an absent key.
        /// </summary>
        private IReadOnlyDictionary<SecurityRoleDataSourceRight, System.Action<DataSourcePermission>> GetPermissionSetterDictionary()
        {
            // The collection initializer calls Add for each pair, so a right listed twice would
            // throw ArgumentException while the dictionary is built; the 29 keys here are all
            // distinct. Lookup does not depend on entry order, and each call returns a new
            // dictionary.
            return new Dictionary<SecurityRoleDataSourceRight, System.Action<DataSourcePermission>>
            {
                { SecurityRoleDataSourceRight.AddInRoot, (DataSourcePermission permission) => {AddInRoot = permission;} },
                { SecurityRoleDataSourceRight.AllowCheckinOverride, (DataSourcePermission permission) => {AllowCheckinOverride = permission;} },
                { SecurityRoleDataSourceRight.ConsoleManagementTools, (DataSourcePermission permission) => {ConsoleManagementTools = permission;} },
                { SecurityRoleDataSourceRight.DataSourceSettings, (DataSourcePermission permission) => {DataSourceSettings = permission;} },
                { SecurityRoleDataSourceRight.DefaultEntryTemplate, (DataSourcePermission permission) => {DefaultEntryTemplate = permission;} },
                { SecurityRoleDataSourceRight.Export, (DataSourcePermission permission) => {Export = permission;} },
                { SecurityRoleDataSourceRight.Import, (DataSourcePermission permission) => {Import = permission;} },
                { SecurityRoleDataSourceRight.MacroScriptTools, (DataSourcePermission permission) => {MacroScriptTools = permission;} },
                { SecurityRoleDataSourceRight.MacroScriptToolsEntry, (DataSourcePermission permission) => {MacroScriptToolsEntry = permission;} },
                { SecurityRoleDataSourceRight.PasswordTemplate, (DataSourcePermission permission) => {PasswordTemplate = permission;} },
                { SecurityRoleDataSourceRight.RemoteTools, (DataSourcePermission permission) => {RemoteTools = permission;} },
                { SecurityRoleDataSourceRight.Report, (DataSourcePermission permission) => {Report = permission;} },
                { SecurityRoleDataSourceRight.Repository, (DataSourcePermission permission) => {Repository = permission;} },
                { SecurityRoleDataSourceRight.RepositoryAdd, (DataSourcePermission permission) => {RepositoryAdd = permission;} },
                { SecurityRoleDataSourceRight.Role, (DataSourcePermission permission) => {Role = permission;} },
                { SecurityRoleDataSourceRight.Root, (DataSourcePermission permission) => {Root = permission;} },
                { SecurityRoleDataSourceRight.SecurityGroup, (DataSourcePermission permission) => {SecurityGroup = permission;} },
                { SecurityRoleDataSourceRight.Template, (DataSourcePermission permission) => {Template = permission;} },
                { SecurityRoleDataSourceRight.User, (DataSourcePermission permission) => {User = permission;} },
                { SecurityRoleDataSourceRight.ViewAdministrationLogs, (DataSourcePermission permission) => {ViewAdministrationLogs = permission;} },
                { SecurityRoleDataSourceRight.ViewDeleted, (DataSourcePermission permission) => {ViewDeleted = permission;} },
                { SecurityRoleDataSourceRight.ViewLogs, (DataSourcePermission permission) => {ViewLogs = permission;} },
                { SecurityRoleDataSourceRight.ViewServerLogs, (DataSourcePermission permission) => {ViewServerLogs = permission;} },
                { SecurityRoleDataSourceRight.WebManagementTools, (DataSourcePermission permission) => {WebManagementTools = permission;} },
                { SecurityRoleDataSourceRight.PamAccess, (DataSourcePermission permission) => {PamAccess = permission;} },
                { SecurityRoleDataSourceRight.PamAllowCheckoutWithoutRequest, (DataSourcePermission permission) => {PamAllowCheckoutWithoutRequest = permission;} },
                { SecurityRoleDataSourceRight.PamManageCredentials, (DataSourcePermission permission) => {PamManageCredentials = permission;} },
                { SecurityRoleDataSourceRight.PamManageRequest, (DataSourcePermission permission) => {PamManageRequest = permission;} },
                { SecurityRoleDataSourceRight.ViewRecordings, (DataSourcePermission permission) => {ViewRecordings = permission;} },
            };
        }
    }
}
