/*
 * Lets the user choose which session types are excluded, with one ExcludedSessionOptionsView per
 * connection category shown as a page of a stack. The caller sets ExcludedTypes, which copies the
 * list into every view, and each view then tracks the user's changes in ItemsChanged. On Ok,
 * SaveExclusions merges those changes from all five views into the shared excluded list before the
 * dialog responds. Reading ExcludedTypes afterwards therefore gives the updated list.
 */
using System.Collections.Generic;
using Client.Helpers;
using Client.Views.Options.ExcludedTypes;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Client.Windows.Options.ExcludedTypes
{
    public class ExcludedSessionOptionsWindow : BaseModalDialog
    {
        #region Constants

        private const string GENERAL = "general";

        private const string REMOTE_CONNECTIONS = "remoteConnections";

        private const string VIRTUALIZATION = "virtualization";

        private const string FILE_BROWSER = "fileBrowser";

        private const string OTHER = "other";

        #endregion

        #region Fields

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.Stack stack;

        /// <summary>
        /// Excluded type IDs shared by all pages; this is what ExcludedTypes returns.
        /// </summary>
        private readonly List<string> excludedList = new List<string>();

        /// <summary>
        /// The views are created with the dummy engine at field initialization and only receive the
        /// dialog's engine in the constructor, through LoadEngine.
        /// </summary>
        private ExcludedSessionOptionsView generalView = new(ConnectionEngine.Dummy, ConnectionCategory.General);

        private ExcludedSessionOptionsView remoteConnectionsView = new(ConnectionEngine.Dummy, ConnectionCategory.Native);

        private ExcludedSessionOptionsView virtualizationView = new(ConnectionEngine.Dummy, ConnectionCategory.Virtualization);

        private ExcludedSessionOptionsView fileBrowserView = new(ConnectionEngine.Dummy, ConnectionCategory.FileBrowser);

        private ExcludedSessionOptionsView otherView = new(ConnectionEngine.Dummy, ConnectionCategory.Other);

        #endregion

        #region Constructors

        public ExcludedSessionOptionsWindow(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        private ExcludedSessionOptionsWindow(ConnectionEngine engine, Gtk.Builder builder) : base(engine, builder.GetRawOwnedObject("ExcludedSessionOptionsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            generalView.LoadEngine(Engine);
            remoteConnectionsView.LoadEngine(Engine);
            virtualizationView.LoadEngine(Engine);
            fileBrowserView.LoadEngine(Engine);
            otherView.LoadEngine(Engine);

            // The second argument is the stack page name taken from the constants; the third is
            // the localized category title shown to the user.
            stack.AddTitled(generalView, GENERAL, LocalizationManager.GetEnumText(ConnectionCategory.General));
            stack.AddTitled(remoteConnectionsView, REMOTE_CONNECTIONS, LocalizationManager.GetEnumText(ConnectionCategory.Native));
            stack.AddTitled(virtualizationView, VIRTUALIZATION, LocalizationManager.GetEnumText(ConnectionCategory.Virtualization));
            stack.AddTitled(fileBrowserView, FILE_BROWSER, LocalizationManager.GetEnumText(ConnectionCategory.FileBrowser));
            stack.AddTitled(otherView, OTHER, LocalizationManager.GetEnumText(ConnectionCategory.Other));
        }

        #endregion

        #region Properties

        public string[] ExcludedTypes
        {
            get => excludedList.ToArray();
            set
            {
                excludedList.Clear();

                // A null or empty value leaves the list empty, and the views' exclusions too.
                if (!value.IsNullOrEmpty())
                {
                    excludedList.AddRange(value);
                }

                // Each view gets its own array copy, so changes inside a view don't alter this
                // list directly.
                generalView.ExcludedTypes = excludedList.ToArray();
                remoteConnectionsView.ExcludedTypes = excludedList.ToArray();
                virtualizationView.ExcludedTypes = excludedList.ToArray();
                fileBrowserView.ExcludedTypes = excludedList.ToArray();
                otherView.ExcludedTypes = excludedList.ToArray();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Uses Dictionary.Add, so a key already present throws ArgumentException; the changed keys
        /// of the five views must not overlap.
        /// </summary>
        private void AddToDictionary(Dictionary<string, bool> mainDictionary, Dictionary<string, bool> dictionary)
        {
            foreach (KeyValuePair<string, bool> pair in dictionary)
            {
                mainDictionary.Add(pair.Key, pair.Value);
            }
        }

        private void SaveExclusions()
        {
            Dictionary<string, bool> exclusions = new Dictionary<string, bool>();
            AddToDictionary(exclusions, generalView.ItemsChanged);
            AddToDictionary(exclusions, remoteConnectionsView.ItemsChanged);
            AddToDictionary(exclusions, virtualizationView.ItemsChanged);
            AddToDictionary(exclusions, fileBrowserView.ItemsChanged);
            AddToDictionary(exclusions, otherView.ItemsChanged);

            // A true value re-enables the type, removing every matching entry regardless of case.
            // A false value excludes it, adding it only if it is not already listed. Example: the
            // list ["A","B"] with changes {"a": true, "C": false} becomes ["B","C"].
            foreach (KeyValuePair<string, bool> item in exclusions)
            {
                if (item.Value)
                {
                    excludedList.RemoveAll(x => string.Equals(x, item.Key, System.StringComparison.OrdinalIgnoreCase));
                    continue;
                }

                if (!excludedList.Contains(item.Key))
                {
                    excludedList.Add(item.Key);
                }
            }
        }

        #endregion


        #region Event Handling

        private void OnOk(object sender, System.EventArgs args)
        {
            // Saving comes before Respond so that a caller reading ExcludedTypes after an Ok
            // response sees the merged result.
            SaveExclusions();
            Respond(Gtk.ResponseType.Ok);
            Hide();
        }

        #endregion
    }
}
