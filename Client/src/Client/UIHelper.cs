/*
 * Builds the NSArray and DataTable collections that macOS views bind to for pick lists: credential
 * entries, SSH keys, OTP entries, hosts, enum values and templates. The entry lists read an engine
 * held by EngineCurrencyManager (the current UI engine, the private vault engine or the data
 * source engine), or one the caller passes in. Each entry is wrapped in a ConnectionModel and
 * copied into an NSArray. The credential, key and OTP lists are sorted by FullName first, while
 * hosts keep the engine's order. The enum methods wrap EnumHelper values in EnumValueModel.
 * FilterEnumValues trims an array already built that way. No state is shared between calls apart
 * from the static binding options.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Resources;
using Foundation;
using AppKit;
using System.Collections.Generic;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using System.Collections;
using Daldevel.RemoteDesktopManager.Localizations;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager;
using Client.Scaffolds;
using Daldevel.Utils.Mac;
using Core;
using Daldevel.Utils;

namespace Client
{
    public static class UIHelper
    {
        /// <summary>
        /// The binding options of an editable field: the bound value follows each keystroke.
        /// </summary>
        public static readonly AppKit.BindingOptions defaultBindingOptions = new AppKit.BindingOptions { ContinuouslyUpdatesValue = true };

        /// <summary>
        /// The name of the nib a view controller loads: the controller's class name.
        /// </summary>
        public static string CreateRdmXibName(Type viewControllerType)
        {
            return viewControllerType.Name;
        }

        /// <summary>
        /// Unlike the other credential lists, this one uses the engine the caller passes rather
        /// than EngineCurrencyManager. It keeps only OTP-type entries and adds no prompt
        /// placeholder.
        /// </summary>
        public static NSArray GetAvailableOTPEntries(ConnectionEngine engine)
        {
            var hosts = new List<ConnectionModel>();

            engine.CredentialsAndCredentialDataEntries.Where(x => x.Credentials.CredentialType == CredentialResolverConnectionType.OTP).ForEach(x => hosts.Add(new ConnectionModel(x)));

            // String.CompareTo is culture-sensitive, so the order follows the current culture's
            // rules for FullName.
            hosts.Sort((c1, c2) => c1.FullName.CompareTo(c2.FullName));
            return NSArray.FromNSObjects(hosts.ToArray());
        }

        public static NSArray GetAvailableCredentials()
        {
            var ret = new List<ConnectionModel>();
            // This placeholder with an empty Guid ID stands for prompting at connection time. It
            // is added first, but the sort below places it by its parenthesised name like any
            // other entry.
            var prompCredential = ConnectionService.CreateConnectionInstance(ConnectionType.Credential);
            prompCredential.ID = Guid.Empty;
            prompCredential.Name = string.Format("({0})", Daldevel.RemoteDesktopManager.Properties.UIResources.lblPromptOnConnection);
            ret.Add(new ConnectionModel(prompCredential));

            // Every credential entry of the current UI engine is taken, with no filter on
            // credential type.
            EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries.ForEach(x => ret.Add(new ConnectionModel(x)));
            ret.Sort((c1, c2) => c1.FullName.CompareTo(c2.FullName));
            return NSArray.FromNSObjects(ret.ToArray());
        }

        public static NSArray GetAvailableHosts()
        {
            // There is no sort here, so the list keeps the order of the data source engine's
            // Hosts.
            return NSArray.FromNSObjects(EngineCurrencyManager.DataSourceEngine.Hosts.Select(x => new ConnectionModel(x)).ToArray());
        }

        /// <summary>
        /// This matches GetAvailableCredentials, including the prompt placeholder, but reads the
        /// private vault engine.
        /// </summary>
        public static NSArray GetAvailablePersonalCredentials()
        {
            var ret = new List<ConnectionModel>();
            var prompCredential = ConnectionService.CreateConnectionInstance(ConnectionType.Credential);
            prompCredential.ID = Guid.Empty;
            prompCredential.Name = string.Format("({0})", Daldevel.RemoteDesktopManager.Properties.UIResources.lblPromptOnConnection);
            ret.Add(new ConnectionModel(prompCredential));

            EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries.ForEach(x => ret.Add(new ConnectionModel(x)));
            ret.Sort((c1, c2) => c1.FullName.CompareTo(c2.FullName));
            return NSArray.FromNSObjects(ret.ToArray());
        }

        /// <summary>
        /// Returns every value EnumHelper yields for T, with labels overriding the descriptions it
        /// shows. The mutable array is handed out as an NSArray.
        /// </summary>
        public static NSArray GetEnumValues<T>(Dictionary<T, String> labels = null) where T : struct, IConvertible
        {
            var ret = new NSMutableArray();
            var helper = new EnumHelper();
            helper.GetValues<T>(labels).ForEach(x => ret.Add(new EnumValueModel(x)));
            return ret;
        }

        public static NSArray GetEnumValues<T>(IEnumerable<T> excluded, Dictionary<T, String> labels = null) where T : struct, IConvertible
        {
            var ret = new NSMutableArray();
            var helper = new EnumHelper();
            helper.GetValues<T>(excluded, labels).ForEach(x => ret.Add(new EnumValueModel(x)));
            return ret;
        }

        public static NSArray GetEnumValues<T>(Predicate<EnumValue> excludedPredicate, Dictionary<T, String> labels = null) where T : struct, IConvertible
        {
            var ret = new NSMutableArray();
            var helper = new EnumHelper();
            helper.GetValues<T>(excludedPredicate, labels).ForEach(x => ret.Add(new EnumValueModel(x)));
            return ret;
        }

        /// <summary>
        /// Allow to restrict an enum to a subset of values, ex only FTP and SFTP in the ImportCredentialType.
        /// </summary>
        /// <param name="labels">To override the Enum description text. </param>
        public static NSArray GetEnumValuesIncluded<T>(IEnumerable<T> included, Dictionary<T, String> labels = null) where T : struct, IConvertible
        {
            var ret = new NSMutableArray();
            var helper = new EnumHelper();
            // The predicate marks values to exclude, so it is inverted: a value is dropped when
            // its integer is not among the included ones. For example, with included {FTP, SFTP},
            // every other member matches and is removed. Cast<int> unboxes each enum value, so T
            // must have an int underlying type. included is re-enumerated for every value tested.
            helper.GetValues<T>(v => !included.Cast<int>().Contains(v.Value), labels).ForEach(x => ret.Add(new EnumValueModel(x)));
            return ret;
        }

        /// <summary>
        /// Drops from an array of enum values (as GetEnumValues builds it) those in excluded.
        /// </summary>
        public static NSArray FilterEnumValues<T>(NSArray values, IEnumerable<T> excluded) where T : struct, IConvertible
        {
            var ret = new NSMutableArray();
            // Excluded values are turned into integers so they compare with EnumValueModel.Value.
            // Items in values are read as EnumValueModel, so the array must come from the
            // GetEnumValues methods.
            var excludedValues = excluded.Select(x => x.ToInt32(null)).ToList();
            // The index is nuint because NSArray.Count is nuint.
            for (nuint i = 0; i < values.Count; i++)
            {
                var value = values.GetItem<EnumValueModel>(i);
                if (!excludedValues.Contains(value.Value))
                    ret.Add(value);
            }
            return ret;
        }

        public static NSArray GetPrivateKeys()
        {
            var ret = new List<ConnectionModel>();
            // Only SSH key entries of the current UI engine are kept.
            EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries.Where(x => x.Credentials.CredentialType == CredentialResolverConnectionType.SSHKey).ForEach(x => ret.Add(new ConnectionModel(x)));

            ret.Sort((c1, c2) => c1.FullName.CompareTo(c2.FullName));
            return NSArray.FromNSObjects(ret.ToArray());
        }


        public static NSArray GetPrivateVaultPrivateKeys()
        {
            var ret = new List<ConnectionModel>();

            // This is the same SSH key filter as GetPrivateKeys, applied to the private vault
            // engine.
            EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries.Where(x => x.Credentials.CredentialType == CredentialResolverConnectionType.SSHKey).ForEach(x => ret.Add(new ConnectionModel(x)));

            ret.Sort((c1, c2) => c1.FullName.CompareTo(c2.FullName));
            return NSArray.FromNSObjects(ret.ToArray());
        }

        public static DataTable GetTemplatesDataTable(Connection[] templates)
        {
            var dataTable = new DataTable();

            // Only Icon is typed. The other three columns use the DataTable default string type,
            // which is why the ID is added as a string.
            dataTable.Columns.Add("Icon", typeof(NSImage));
            dataTable.Columns.Add("Name");
            dataTable.Columns.Add("Shared");
            dataTable.Columns.Add("ID");

            foreach (var t in templates)
            {
                var i = ImageService.GetSmallImage(t);
                // The cast does not substitute anything, so a template without a small image gets
                // a null icon.
                var icon = (NSImage)(i ?? null);

                var name = TemplateService.GetTemplateName(t);
                // The Shared column holds localized display text, not a boolean.
                var shared = t.SharedTemplate ? Daldevel.RemoteDesktopManager.Properties.UIResources.lblShared : Daldevel.RemoteDesktopManager.Properties.UIResources.lblLocal;
                dataTable.Rows.Add(new object[] { icon, name, shared, t.ID.ToString() });
            }

            return dataTable;
        }
    }
}
