/*
 * Lets the user browse a HashiCorp Vault server from key/value secrets engines, down through
 * secret folders, to the key/value pairs of one secret, and pick one pair. Row activation calls
 * LoadSecrets or LoadVersions, which refill the single tree store and push a PathData onto
 * pathDatas. That list is the navigation stack: RefreshBreadCrumbs maps its last entries onto four
 * link buttons, and clicking one pops the stack back to that entry and reloads it without pushing
 * again. OK is enabled only while a pair row is selected, and the Selected* properties read that
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using VaultSharp.V1.AuthMethods;
using VaultSharp.V1.Commons;
using VaultSharp.V1.SecretsEngines;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows.Select
{
    public class SelectHashiCorpVaultEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Index of the store column that holds the entity object itself. Every loader appends rows
        /// as image, name, entity, so columns 0 and 1 are for display only.
        /// </summary>
        private const int MODEL_COLUMN_VALUE = 2;

        [UI] private readonly Image imgTitle = null;

        [UI] private readonly TreeView tvSecrets = null;
        [UI] private readonly TreeStore storeSecrets = null;
        [UI] private readonly Button butOk = null;

        [UI] private readonly LinkButton lbPath1 = null;
        [UI] private readonly LinkButton lbPath2 = null;
        [UI] private readonly LinkButton lbPath3 = null;
        [UI] private readonly LinkButton lbPath4 = null;
        /// <summary>
        /// Maps each breadcrumb button to the stack entry it currently shows. The constructor adds
        /// all four keys with null values, and RefreshBreadCrumbs rebinds the buttons it makes
        /// visible on each refresh.
        /// </summary>
        private Dictionary<LinkButton, PathData> linkedData;
        /// <summary>
        /// The navigation stack, root first. When the engines load, index 0 is the engine-list
        /// entry, and each later entry is a secret level opened below it. The last entry is the
        /// level currently shown in the tree.
        /// </summary>
        private readonly List<PathData> pathDatas = new List<PathData>();

        /// <summary>
        /// Set while OnSecretSelected is handling an activation, so a further activation that
        /// arrives before it finishes is ignored.
        /// </summary>
        bool isClicking = false;

        /// <summary>
        /// One stack entry, holding what is needed to reload a level: the entity kind that picks
        /// the loader, the secret path under the engine, the engine mount point and, for secret
        /// levels, the engine version.
        /// </summary>
        private class PathData
        {
            public PathData(string path, string mountPoint, HashiCorpVaultEntityType type, HashiCorpVaultEngineType? engineType)
            {
                Path = path;
                MountPoint = mountPoint;
                Type = type;
                EngineType = engineType;
            }

            public HashiCorpVaultEngineType? EngineType { get; private set; }

            public string MountPoint { get; private set; }

            public string Path { get; private set; }

            public HashiCorpVaultEntityType Type { get; private set; }
        }
        public SelectHashiCorpVaultEntryWindow(HashiCorpVaultAuthenticationMethod authenticationMethod, string server, string vaultNamespace, string username, string password, 
            string token, string mountPoint) : this(authenticationMethod, server, vaultNamespace, username, password, token, mountPoint, BuilderHelper.CreateBuilder())
        {
            
        }

        private SelectHashiCorpVaultEntryWindow(HashiCorpVaultAuthenticationMethod authenticationMethod, string server, string vaultNamespace, string username, string password,
            string token, string mountPoint, Builder builder) : base (builder.GetRawOwnedObject("SelectHashiCorpVaultEntryWindow"))
        {
            // Fills the [UI] fields from the builder. Every later step here uses those widgets, so
            // this call must come first.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            imgTitle.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.RDM).ToPixbuf();

            // The Vault client is set up before LoadEngines below, since the listing goes through
            // the same HashiCorpVaultManager.
            IAuthMethodInfo authMethodInfo = HashiCorpVaultManager.GenerateAuthenticationMethodInfo(authenticationMethod, token, username, password, mountPoint);

            HashiCorpVaultManager.InitializeClient(server, vaultNamespace, authMethodInfo);

            linkedData = new Dictionary<LinkButton, PathData>
            {
                { lbPath1, null},
                { lbPath2, null},
                { lbPath3, null},
                { lbPath4, null}
            };

            LoadEngines();
            // Runs after the first load, so OK starts disabled when no row is selected.
            SetControlStates();

        }
        /// <summary>
        /// Returns the object in the entity column of the selected row (an engine, a secret or a
        /// key/value pair), or null when no row is selected.
        /// </summary>
        public IHashiCorpVaultEntity CurrentHashiCorpVaultEntity
        {
            get
            {
                if (tvSecrets.Selection.GetSelected(out var model, out var iter))
                {
                    return model.GetValue(iter, MODEL_COLUMN_VALUE) as IHashiCorpVaultEntity;
                }
                return null;
            }
        }

        /// <summary>
        /// This property and the next three give a value only when the selected row is a
        /// HashiCorpVaultVersion, that is, one key/value pair of an opened secret. Otherwise this
        /// one returns null and the string ones return an empty string.
        /// </summary>
        public HashiCorpVaultEngineType? SelectedEngineType
        {
            get
            {
                if (tvSecrets.Selection.GetSelected(out var model, out var iter) &&
                model.GetValue(iter, MODEL_COLUMN_VALUE) is HashiCorpVaultVersion hashiCorpVaultVersion)
                {
                    return hashiCorpVaultVersion.EngineType;
                }

                return null;
            }
        }

        public string SelectedKey
        {
            get
            {
                if (tvSecrets.Selection.GetSelected(out var model, out var iter) &&
                    model.GetValue(iter, MODEL_COLUMN_VALUE) is HashiCorpVaultVersion hashiCorpVaultVersion)
                {
                    return hashiCorpVaultVersion.Name;
                }

                return string.Empty;
            }
        }

        public string SelectedValue
        {
            get
            {
                if (tvSecrets.Selection.GetSelected(out var model, out var iter) &&
                    model.GetValue(iter, MODEL_COLUMN_VALUE) is HashiCorpVaultVersion hashiCorpVaultVersion)
                {
                    return hashiCorpVaultVersion.Value;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the full reference of the selected pair from the top stack entry, which is the
        /// opened secret. It joins the mount point, then the secret path, then the key name, with
        /// the first two each passed through EnsureTraillingSlash. The Count check guards against
        /// an empty stack.
        /// </summary>
        public string SelectedVersionPath
        {
            get
            {
                if (tvSecrets.Selection.GetSelected(out var model, out var iter) &&
                    model.GetValue(iter, MODEL_COLUMN_VALUE) is HashiCorpVaultVersion hashiCorpVaultVersion &&
                    pathDatas.Count >= 1)
                {
                    return $"{HashiCorpVaultManager.EnsureTraillingSlash(pathDatas[pathDatas.Count - 1].MountPoint)}{HashiCorpVaultManager.EnsureTraillingSlash(pathDatas[pathDatas.Count - 1].Path)}{hashiCorpVaultVersion.Name}";
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Labels a breadcrumb with the last segment of the entry's path. When GetLastItemInPath
        /// gives null or empty, it falls back to the mount point with RemoveTraillingSlash applied.
        /// </summary>
        private static string GenerateLinkLabel(PathData pathData)
        {
            string folderName = HashiCorpVaultManager.GetLastItemInPath(pathData.Path);
            if (!string.IsNullOrEmpty(folderName))
            {
                return folderName;
            }
            else
            {
                return HashiCorpVaultManager.RemoveTraillingSlash(pathData.MountPoint);
            }
        }

        /// <summary>
        /// Shows only KV version 1 and version 2 engines, one row per mount. savePath is false when
        /// a breadcrumb reopens the engine level, because its entry is already on the stack.
        /// </summary>
        private void LoadEngines(bool savePath = true)
        {
            try
            {
                // Load Secconds Engine
                Secret<Dictionary<string, SecretsEngine>> secretsEngine = HashiCorpVaultManager.ListEngines();

                // When the listing has no data, the tree and the stack keep their previous
                // contents. The finally block still refreshes the breadcrumbs, even when
                // ListEngines throws.
                if (secretsEngine?.Data == null) { return; }

                storeSecrets.Clear();

                foreach (var entry in (secretsEngine.Data).Where(e => e.Value.Type == SecretsEngineType.KeyValueV1 || e.Value.Type == SecretsEngineType.KeyValueV2))
                {
                    HashiCorpVaultEngine hashiCorpVaultEngine = new HashiCorpVaultEngine(entry.Key, HashiCorpVaultManager.GetKeyValueEngineVersion(entry.Value));

                    storeSecrets.AppendValues(hashiCorpVaultEngine.Image.ToPixbuf(), hashiCorpVaultEngine.Name, hashiCorpVaultEngine);
                }

                if (savePath)
                {
                    pathDatas.Add(new PathData(UIResources.lblEngines, string.Empty, HashiCorpVaultEntityType.Engine, null));
                }
            }
            finally
            {
                RefreshBreadCrumbs();
            }
        }

        /// <summary>
        /// Lists the keys directly under path in the given engine. A key ending in "/" becomes a
        /// folder row, and the child path is the plain concatenation path + key. For example, with
        /// path "" and key "app/", the folder path is "app/"; opening it then turns key "db" into
        /// path "app/db".
        /// </summary>
        private void LoadSecrets(string path, string mountPoint, HashiCorpVaultEngineType engineType, bool savePath = true)
        {
            try
            {
                Secret<ListInfo> listInfo = HashiCorpVaultManager.ListSecrets(path, mountPoint, engineType);

                // As in LoadEngines, missing data leaves the tree and the stack unchanged.
                if (listInfo?.Data == null) { return; }

                storeSecrets.Clear();

                foreach (var keyType in listInfo.Data.Keys)
                {
                    HashiCorpVaultSecret hashiCorpVaultSecret = new HashiCorpVaultSecret(keyType, path + keyType, mountPoint, engineType, keyType.EndsWith("/"));

                    storeSecrets.AppendValues(hashiCorpVaultSecret.Image.ToPixbuf(), hashiCorpVaultSecret.Name, hashiCorpVaultSecret);
                }

                if (savePath)
                {
                    pathDatas.Add(new PathData(path, mountPoint, HashiCorpVaultEntityType.Secret, engineType));
                }
            }
            finally
            {
                RefreshBreadCrumbs();
            }
        }

        /// <summary>
        /// Reads the key/value pairs of the secret at path and shows each pair as a row, with its
        /// value converted by ToString. These rows are the only ones that enable OK.
        /// </summary>
        private void LoadVersions(string path, string mountPoint, HashiCorpVaultEngineType engineType, bool savePath = true)
        {
            try
            {
                IDictionary<string, object> versions = HashiCorpVaultManager.ListVersions(path, mountPoint, engineType);

                if (versions == null) { return; }

                storeSecrets.Clear();

                foreach (var version in versions)
                {
                    HashiCorpVaultVersion hashiCorpVaultVersion = new HashiCorpVaultVersion(version.Key, version.Value.ToString(), engineType);

                    storeSecrets.AppendValues(hashiCorpVaultVersion.Image.ToPixbuf(), hashiCorpVaultVersion.Name, hashiCorpVaultVersion);
                }

                if (savePath)
                {
                    pathDatas.Add(new PathData(path, mountPoint, HashiCorpVaultEntityType.Version, engineType));
                }
            }
            finally
            {
                RefreshBreadCrumbs();
            }
        }

        /// <summary>
        /// Shows at most the last four stack entries on the four link buttons, ordered left to
        /// right from oldest to newest. The rightmost shown button is the current level and stays
        /// insensitive; the others get a "&lt;  " prefix and are enabled. Example: with six
        /// entries, buttons 1 to 4 show entries 2 to 5 and only buttons 1 to 3 are clickable. With
        /// one entry, only button 1 shows, without a prefix and disabled.
        /// </summary>
        private void RefreshBreadCrumbs()
        {
            //button text reset
            lbPath1.Label = string.Empty;
            lbPath2.Label = string.Empty;
            lbPath3.Label = string.Empty;
            lbPath4.Label = string.Empty;

            lbPath1.Visible = pathDatas.Count > 0;
            lbPath2.Visible = pathDatas.Count > 1;
            lbPath3.Visible = pathDatas.Count > 2;
            lbPath4.Visible = pathDatas.Count > 3;

            //button desensitize
            lbPath1.Sensitive = false;
            lbPath2.Sensitive = false;
            lbPath3.Sensitive = false;
            lbPath4.Sensitive = false;

            // With four or more entries the buttons are a window onto the last four; older entries
            // drop out of view but stay on the stack.
            if (pathDatas.Count > 3)
            {
                lbPath1.Label = $"<  {GenerateLinkLabel(pathDatas[pathDatas.Count - 4])}"; // <  label

                lbPath2.Label = $"<  {GenerateLinkLabel(pathDatas[pathDatas.Count - 3])}"; // <  label
                lbPath3.Label = $"<  {GenerateLinkLabel(pathDatas[pathDatas.Count - 2])}"; // <  label
                lbPath4.Label = $"<  {GenerateLinkLabel(pathDatas[pathDatas.Count - 1])}"; // <  label

                //bind the clicked button to the data
                this.linkedData[lbPath1] = pathDatas[pathDatas.Count - 4];
                this.linkedData[lbPath2] = pathDatas[pathDatas.Count - 3];
                this.linkedData[lbPath3] = pathDatas[pathDatas.Count - 2];
                this.linkedData[lbPath4] = pathDatas[pathDatas.Count - 1];

                lbPath1.Sensitive = true;
                lbPath2.Sensitive = true;
                lbPath3.Sensitive = true;

                return;
            }

            // With three, two or one entries, the buttons map directly to stack indexes starting
            // at 0.
            if (pathDatas.Count > 2)
            {
                lbPath1.Label = $"<  {GenerateLinkLabel(pathDatas[0])}"; // < label
                lbPath2.Label = $"<  {GenerateLinkLabel(pathDatas[1])}"; // < label
                lbPath3.Label = $"<  {GenerateLinkLabel(pathDatas[2])}"; // < label

                //bind the clicked button to the data
                this.linkedData[lbPath1] = pathDatas[0];
                this.linkedData[lbPath2] = pathDatas[1];
                this.linkedData[lbPath3] = pathDatas[2];

                lbPath1.Sensitive = true;
                lbPath2.Sensitive = true;

                return;
            }

            if (pathDatas.Count > 1)
            {
                lbPath1.Label = $"<  {GenerateLinkLabel(pathDatas[0])}"; // < label
                lbPath2.Label = $"<  {GenerateLinkLabel(pathDatas[1])}"; // < label

                //bind the clicked button to the data
                this.linkedData[lbPath1] = pathDatas[0];
                this.linkedData[lbPath2] = pathDatas[1];

                lbPath1.Sensitive = true;
                return;
            }

            if (pathDatas.Count > 0)
            {
                lbPath1.Label = GenerateLinkLabel(pathDatas[0]); // no < label

                //bind the clicked button to the data
                this.linkedData[lbPath1] = pathDatas[0];
            }
        }

        /// <summary>
        /// Pops up to count entries from the top, stopping early once the top entry's Path equals
        /// stopPoint, so the clicked entry itself stays. Example: with entries E, S1, S2 and E's
        /// path as stopPoint, count 3 pops S2 and S1, then stops at E.
        /// </summary>
        private void RemoveLastPathsFromList(int count, string stopPoint)
        {
            for (int i = 1; i <= count; i++)
            {
                if (pathDatas.Count > 0)
                {
                    if (string.Equals(pathDatas[pathDatas.Count - 1].Path, stopPoint))
                    {
                        return;
                    }

                    pathDatas.RemoveAt(pathDatas.Count - 1);
                }
            }
        }

        /// <summary>
        /// OK is enabled only when the selected row holds a HashiCorpVaultVersion.
        /// </summary>
        private void SetControlStates()
        {
            butOk.Sensitive = tvSecrets.Selection.GetSelected(out var model, out var iter) &&
                              model.GetValue(iter, MODEL_COLUMN_VALUE) is HashiCorpVaultVersion;
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Row activation moves one level down. An engine opens its root secrets, a folder secret
        /// lists its children, and a plain secret lists its key/value pairs. Activating a pair
        /// changes nothing here, because that row is the dialog's result.
        /// </summary>
        private void OnSecretSelected(object sender, RowActivatedArgs args)
        {
            if (isClicking)
            {
                return;
            }

            isClicking = true;

            try
            {
                //prevent a strange behaviour when we double click on a non selected row first
                if (tvSecrets.Selection.CountSelectedRows() == 0)
                {
                    SetControlStates();
                    return;
                }

                switch (CurrentHashiCorpVaultEntity)
                {
                    case HashiCorpVaultEngine hashiCorpVaultEngine:
                        // An engine's root level is loaded with an empty path and the engine's
                        // name as the mount point.
                        LoadSecrets(string.Empty, hashiCorpVaultEngine.Name, hashiCorpVaultEngine.EngineType);
                        break;
                    case HashiCorpVaultSecret hashiCorpVaultSecret:
                        if (hashiCorpVaultSecret.IsFolder)
                        {
                            LoadSecrets(hashiCorpVaultSecret.Path, hashiCorpVaultSecret.MountPoint, hashiCorpVaultSecret.EngineType);
                        }
                        else
                        {
                            LoadVersions(hashiCorpVaultSecret.Path, hashiCorpVaultSecret.MountPoint, hashiCorpVaultSecret.EngineType);
                        }
                        break;
                    case HashiCorpVaultVersion _:
                        //This is the selected HashiCorpVaultVersion for the Window result
                        return;
                }

                SetControlStates();
            }
            finally
            {
                // Reset in finally so that an exception from a load does not leave later
                // activations blocked.
                isClicking = false;
            }
        }

        /// <summary>
        /// Rebuilds from the engine list. The stack is emptied first so that LoadEngines pushes a
        /// fresh root entry.
        /// </summary>
        private void OnRefresh(object sender, EventArgs args)
        {
            pathDatas.Clear();
            LoadEngines();
        }

        /// <summary>
        /// Ignores any sender that is not one of the four buttons keyed in linkedData.
        /// </summary>
        private void OnPath(object sender, EventArgs args)
        {
            if (!(sender is LinkButton linkButton) || !linkedData.ContainsKey(linkButton))
            {
                return;
            }

            LinkButtonClicked(linkButton);


        }
        /// <summary>
        /// Pops the stack back to the clicked entry, then reloads that level with savePath false
        /// because the entry stays on top. The pop count is the number of buttons to the right when
        /// four are shown. Example: with six entries lbPath1 holds entry 2, and popping 3 leaves
        /// three entries with entry 2 on top. When fewer buttons are shown, the stop point ends the
        /// popping early.
        /// </summary>
        private void LinkButtonClicked(LinkButton linkButton)
        {
            PathData pathData = linkedData[linkButton];

			//no switch case allowed with GTK objects

            if (linkButton == lbPath1)
            {
                RemoveLastPathsFromList(3, pathData.Path);
            }
            else if (linkButton == lbPath2)
            {
                RemoveLastPathsFromList(2, pathData.Path);
            }
            else if (linkButton == lbPath3)
            {
                RemoveLastPathsFromList(1, pathData.Path);
            }
            else
            {
                //LinkButton lbPath4 is the current location
                return;
            }

            // Reloads through the loader that matches the entry's kind; secret and pair levels
            // also need the stored engine version.
            switch (pathData.Type)
            {
                case HashiCorpVaultEntityType.Engine:
                    LoadEngines(false);
                    break;
                case HashiCorpVaultEntityType.Secret:
                    if (pathData.EngineType.HasValue)
                    {
                        LoadSecrets(pathData.Path, pathData.MountPoint, pathData.EngineType.Value, false);
                    }
                    break;
                case HashiCorpVaultEntityType.Version:
                    if (pathData.EngineType.HasValue)
                    {
                        LoadVersions(pathData.Path, pathData.MountPoint, pathData.EngineType.Value, false);
                    }
                    break;
            }

            // Recomputes OK from whatever selection the reload left.
            SetControlStates();
        }
    }
}
