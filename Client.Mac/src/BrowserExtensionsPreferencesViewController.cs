/*
 * Backs the browser extensions preferences pane. It lists the stored Dwl key associations in a
 * table, lets the user delete one, and tracks whether the HTTP browser linker port needs an
 * application restart. AwakeFromNib wires the table's delete action, the port selector's default
 * and binding, and an observer on the restart flag. The list is rebuilt from the options each time
 * the window becomes key, and RemoveAssociation reuses that same rebuild after saving. Raw
 * association strings become DwlKeyItem objects, whose exported properties feed the table columns.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BrowserExtensionsPreferencesViewController")]
    public partial class BrowserExtensionsPreferencesViewController : BasePreferencesViewController
    {
        /// <summary>
        /// Backing field for the KVO-compliant flag exported below. Change it only through the
        /// property so that observers get notified.
        /// </summary>
        private bool _restartRequiredForHttpBrowserLinkerPort;

        public BrowserExtensionsPreferencesViewController(NSCoder coder) : base(coder)
        {

        }

        public BrowserExtensionsPreferencesViewController() : base("BrowserExtensionsPreferencesViewController")
        {

        }

        public override NSImage Icon
        {
            get
            {
                // Big Sur and later get a system symbol image, while older macOS versions fall
                // back to the bundled large icon.
                return SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur ? BigSurHelper.GetSystemSymbol("puzzlepiece.extension.fill") : ImageResources.PreferencesExtensionManagerLarge;
            }
        }

        public new BrowserExtensionsPreferencesView View
        {
            get { return (BrowserExtensionsPreferencesView)base.View; }
        }

        /// <summary>
        /// Exported for Cocoa bindings. The setter writes straight to the extension options and
        /// wraps the write in change notifications so that bound controls refresh.
        /// </summary>
        [Export("httpBrowserLinkerApplicationKey")]
        private string HttpBrowserLinkerApplicationKey
        {
            get { return OptionManager.OptionExtension.HttpBrowserLinkerApplicationKey; }
            set
            {
                WillChangeValue("httpBrowserLinkerApplicationKey");

                OptionManager.OptionExtension.HttpBrowserLinkerApplicationKey = value;
                
                DidChangeValue("httpBrowserLinkerApplicationKey");
            }
        }

        [Export("restartRequiredForHttpBrowserLinkerPort")]
        private bool RestartRequiredForHttpBrowserLinkerPort
        {
            get { return _restartRequiredForHttpBrowserLinkerPort; }
            set
            {
                WillChangeValue("restartRequiredForHttpBrowserLinkerPort");

                _restartRequiredForHttpBrowserLinkerPort = value;

                DidChangeValue("restartRequiredForHttpBrowserLinkerPort");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

			// Deleting a row from the table routes to RemoveAssociation, the same handler the
			// action selector exposes.
			associationsTableView.SetDeleteAction(RemoveAssociation);

            // The default port depends on whether this build runs as Remote Desktop Manager, and
            // the same value is shown as the selector's default label.
            int defaultPort = ApplicationManager.IsRemoteDesktopManager ? 19443 : 19444;
			psPort.DefaultPort = defaultPort;
			psPort.DefaultPortLabel = defaultPort;

            // Binds the selector's port to the restart flag key on this controller, with no
            // binding options.
            psPort.Bind(new NSString("port"), this, "restartRequiredForHttpBrowserLinkerPort", ObjectHelper.NSDictionaryEmpty);

            // Every new value of the flag calls OnRestartRequiredForHttpBrowserLinkerPortChanged,
            // which recomputes the flag from the model's current port.
            ObservingHandler.StartObserving(this, "restartRequiredForHttpBrowserLinkerPort", NSKeyValueObservingOptions.New, OnRestartRequiredForHttpBrowserLinkerPortChanged);
        }

        public override void UpdateWhenWindowIsKey()
        {
            base.UpdateWhenWindowIsKey();

            // Rebuilds the association list whenever the window becomes key, so keys added
            // elsewhere appear without reopening the pane.
            OnSelectionChanged();
        }

        protected override void Initialize()
        {
            Title = Properties.UIResources.gbBrowserExtensions;

			base.Initialize();
        }

        void OnRestartRequiredForHttpBrowserLinkerPortChanged(string keyPath, NSObject ofObject, NSDictionary change)
        {
            // The flag is true only when the model's port no longer matches the port the
            // application started with.
            RestartRequiredForHttpBrowserLinkerPort = ApplicationManager.InitialHttpBrowserLinkerPort != Model.HttpBrowserLinkerRDMPort;
        }

        /// <summary>
        /// Reloads the table from the options while keeping the selection position. It remembers
        /// the first selected index, replaces the content, then selects the same index again,
        /// clamped to the last row. For example, with row 5 selected and only 5 rows left after a
        /// delete, row 4 is selected. If nothing was selected or the new list is empty, no
        /// selection is set.
        /// </summary>
        private void OnSelectionChanged()
        {
            nuint? selectedRow = null;
            if (associationsArrayController.SelectionIndexes != null)
            {
                if (associationsArrayController.SelectionIndexes.Any())
                {
                    selectedRow = associationsArrayController.SelectionIndexes.FirstIndex;
                }
            }

            // Entries that did not split into exactly five fields keep a null ID and are dropped
            // here.
            associationsArrayController.Content = NSArray.FromNSObjects(OptionManager.Options.GetDwlData().Select(i => new DwlKeyItem(i)).Where(i => i.ID != null).ToArray());

            if (selectedRow != null)
            {
                nuint count = associationsArrayController.GetCount();
                if (count > 0)
                {
                    if (selectedRow >= count)
                    {
                        associationsArrayController.SelectionIndexes = new NSIndexSet(count - 1);
                    }
                    else
                    {
                        associationsArrayController.SelectionIndexes = new NSIndexSet(selectedRow.Value);
                    }
                }
            }
        }

        [Action("RemoveAssociation:")]
        private void RemoveAssociation(NSObject obj)
        {
            // Only the first selected row is removed, even when several are selected. The options
            // are then saved and the table is rebuilt from them.
            if (associationsArrayController.SelectedObjects != null && associationsArrayController.SelectedObjects.Length > 0)
            {
                if (associationsArrayController.SelectedObjects[0] is DwlKeyItem association)
                {
                    OptionManager.Options.RemoveDwlKey(association.ID);

                    OptionManager.SaveOptions(false);
                    OnSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Wraps one stored association string for display. The properties exported by name are
        /// what the table columns bind to, while ID stays unexported and is used for filtering and
        /// removal.
        /// </summary>
        public class DwlKeyItem : NSObject
        {
            private readonly string privateKey;
            private readonly string creationDate;
            private readonly string friendlyName;
            private readonly string id;
            private readonly string lastUsedDate;

            /// <summary>
            /// Expects five '|'-separated fields in the order ID, key, friendly name, creation date
            /// and last used date, so "a|b|c|d|e" gives ID "a". Any other field count leaves every
            /// field null.
            /// </summary>
            public DwlKeyItem(string data)
            {
                string[] ar = data.Split('|');

                if (ar.Length != 5)
                    return;

                id = ar[0];
                privateKey = ar[1];
                friendlyName = ar[2];
                creationDate = ar[3];
                lastUsedDate = ar[4];
            }

            [Export("creationDate")]
            public string CreationDate
            {
                get { return creationDate; }
            }

            [Export("friendlyName")]
            public string FriendlyName
            {
                get { return friendlyName; }
            }

            public string ID
            {
                get { return id; }
            }

            [Export("key")]
            public string Key
            {
                // Masks the key for display as its first four characters followed by asterisks up
                // to eight characters, so "abcdefgh12" shows as "abcd****". A null key shows as an
                // empty string.
                get { return privateKey?.Substring(0, 4).PadRight(8, '*') ?? string.Empty; }
            }

            [Export("lastUsedDate")]
            public string LastUsedDate
            {
                get { return lastUsedDate; }
            }
        }
    }
}
