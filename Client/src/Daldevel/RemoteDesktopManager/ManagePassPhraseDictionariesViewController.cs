/*
 * Lists passphrase dictionaries in an array controller and lets the user add, edit, download,
 * delete and refresh them through action bar buttons. AwakeFromNib creates the buttons, binds
 * their enabled state to three observable flags, loads the list and starts watching the selection.
 * Each action reads SelectedDictionary, calls Engine.Context, then calls RefreshDictionaries,
 * which reloads the entities, recomputes the limit flag and rebuilds the rows through BuildTable.
 * Hub data sources exchange raw file bytes, while other sources carry the word list as text in the
 * entity's Content.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using Avalonia.Controls;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Client.Views.MyAccountSettings.Credentials;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ManagePassPhraseDictionariesViewController")]
    public class ManagePassPhraseDictionariesViewController : BaseViewController
    {
        /// <summary>
        /// Backing fields for the bound flags; change them through their properties so the bound
        /// buttons are notified.
        /// </summary>
        private bool hasMaximumDictionaryLimitReached;
        private bool hasSelection;
        private bool canEdit;
        private PassphraseDictionaryEntity[] passphraseDictionaryEntities;

        public ManagePassPhraseDictionariesViewController(NativeHandle handle) : base(handle)
        {
        }

        // Called when created from unmanaged code
        [Export("initWithCoder:")]
        public ManagePassPhraseDictionariesViewController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public ManagePassPhraseDictionariesViewController(Managers.ConnectionEngine engine) : base(engine, "ManagePassPhraseDictionariesView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// The WillChangeValue/DidChangeValue pair in each setter is what makes the bound buttons
        /// re-read the value; writing the field directly would leave them stale.
        /// </summary>
        [Export("canEdit")]
        private bool CanEdit
        {
            get { return this.canEdit; }
            set
            {
                WillChangeValue("canEdit");
                this.canEdit = value;
                DidChangeValue("canEdit");
            }
        }

        [Export("hasMaximumDictionaryLimitReached")]
        private bool HasMaximumDictionaryLimitReached
        {
            get { return this.hasMaximumDictionaryLimitReached; }
            set
            {
                WillChangeValue("hasMaximumDictionaryLimitReached");
                this.hasMaximumDictionaryLimitReached = value;
                DidChangeValue("hasMaximumDictionaryLimitReached");
            }
        }

        [Export("hasSelection")]
        private bool HasSelection
        {
            get { return this.hasSelection; }
            set
            {
                WillChangeValue("hasSelection");
                this.hasSelection = value;
                DidChangeValue("hasSelection");
            }
        }

        /// <summary>
        /// Returns the first selected row, or null when nothing is selected or the object is not a
        /// row model; with several rows selected only the first is used.
        /// </summary>
        private PassphraseDictionaryEntityTableModel SelectedDictionary
        {
            get
            {
                if (acDictionaries.SelectedObjects.IsNullOrEmpty())
                    return null;
                PassphraseDictionaryEntityTableModel dictionary = acDictionaries.SelectedObjects[0] as PassphraseDictionaryEntityTableModel;

                return dictionary;
            }
        }
        public new ManagePassPhraseDictionariesView View => (ManagePassPhraseDictionariesView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.Title = UIResources.lblManagePassphraseDictionaries;
            hvHeader.Image = Resources.NavAllTemplate;

            var addBtn = actionBar.AddActionButton(AddClick, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblAdd);
            // The negate transformer enables Add while the limit flag is false and disables it
            // once the limit is reached.
            addBtn.Bind("enabled", this, "self.hasMaximumDictionaryLimitReached", new BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            var editBtn = actionBar.AddActionButton(Edit_Click, Resources.EditEntryTemplate, UIResources.lblEdit);
            editBtn.Bind("enabled", this, "self.hasSelection", null);
            // AppKit combines several enabled bindings with a logical AND, so Edit, Download and
            // Delete are active only with a selection that is also editable.
            editBtn.Bind("enabled2", this, "self.canEdit", null);

            var downloadBtn = actionBar.AddActionButton(Download_Click, Resources.DownloadTemplate, UIResources.lblDownload);
            downloadBtn.Bind("enabled", this, "self.hasSelection", null);
            downloadBtn.Bind("enabled2", this, "self.canEdit", null);

            var deleteBtn = actionBar.AddActionButton(Delete_Click, Resources.DeleteTemplate, UIResources.lblDelete);
            deleteBtn.Bind("enabled", this, "self.hasSelection", null);
            deleteBtn.Bind("enabled2", this, "self.canEdit", null);

            actionBar.AddActionButton(Refresh_Click, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.lblRefresh);

            // The list is loaded before observing starts; the Initial option runs
            // SelectionIndexesChanged at once so the flags match the starting selection.
            RefreshDictionaries();

            ObservingHandler.StartObserving(acDictionaries, "selectionIndexes", NSKeyValueObservingOptions.Initial, SelectionIndexesChanged);
        }

        /// <summary>
        /// Asks for a text file, reads it according to the data source type, lets the user edit the
        /// new dictionary in a sheet, then saves it and reloads the list.
        /// </summary>
        private void AddClick(object sender, EventArgs args)
        {
            var dict = new PassphraseDictionaryEntity();
            string filePath = string.Empty;
            DialogHelper.ShowOpenPanel(FilterConsts.TEXT_FILE_FILTER, false, delegate (string[] file)
            {
                if (!file.IsNullOrEmpty()) filePath = file[0];
            }
            );
            // filePath stays empty unless the panel callback received a file, and an empty path
            // ends the add.
            if (string.IsNullOrEmpty(filePath))
                return;

            byte[] fileBytes = null;
            // Hub sources keep the raw bytes and leave Content unset; other sources parse the file
            // into a term list and stop if that list is empty, leaving fileBytes null.
            if (Engine.DataSource.IsHub)
                fileBytes = PassphraseDictionaryManager.GetPassphraseFile(filePath);
            else
            {
                string termList = PassphraseDictionaryManager.GetPassphraseDictionaryFromTextFile(Engine, filePath);
                if (string.IsNullOrEmpty(termList)) return;
                dict.Content = termList;
            }

            EditCustomDictionnaryViewController custVC = new EditCustomDictionnaryViewController(Engine, dict, fileBytes, true);
            try
            {
                // Any result other than OK discards the new dictionary; the finally block releases
                // the native controller on both paths.
                if (DialogHelper.RunSheetForController(custVC, true) != System.Windows.Forms.DialogResult.OK)
                    return;
            }
            finally
            {
                custVC.Release();
            }

            // fileBytes is null here for non-hub sources.
            Engine.Context.AddPassphraseDictionary(custVC.CurrentDictionary, fileBytes);

            RefreshDictionaries();
        }

        private void Delete_Click(object sender, EventArgs args)
        {
            PassphraseDictionaryEntityTableModel dictionary = SelectedDictionary;
            if (dictionary == null) return;

            // The dictionary name is formatted into the prompt, and declining leaves everything
            // unchanged.
            if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.AreYouSureYouWantToDelete, dictionary.DictionaryName))) return;
            Engine.Context.DeletePassphraseDictionary(dictionary.Entity);
            
            RefreshDictionaries();
        }

        private void Download_Click(object sender, EventArgs args)
        {
            PassphraseDictionaryEntityTableModel dictionary = SelectedDictionary;
            if (dictionary == null) return;

            // Hub dictionaries are fetched from the server as bytes and written unchanged to the
            // chosen path.
            if (Engine.DataSource.IsHub)
            {
                var bytes = Engine.Context.GetPassphraseDictionaryFile(dictionary.Entity);
                // A null or empty result shows a message and no save panel appears.
                if (bytes == null || bytes.Length == 0)
                {
                    UIManager.ShowMessage(MsgResources.TheFileDoesNotExist);
                    return;
                }
                
                var path = DialogHelper.ShowSavePanel(FilterConsts.TEXT_FILE_FILTER, dictionary.DictionaryName, true, true);
                
                if (string.IsNullOrEmpty(path)) return;
                
                try
                {
                    // Write errors are caught and reported with a generic message instead of
                    // propagating.
                    System.IO.File.WriteAllBytes(path, bytes);
                }
                catch (Exception)
                {
                    UIManager.ShowMessage(MsgResources.AnUnexpectedErrorOccured);

                }
            }
            else
            {

                // For other sources only a dictionary with text Content can be saved, and the
                // method returns silently if the engine is offline or the user is not an
                // administrator of the shared engine.
                if (dictionary.Entity != null && !string.IsNullOrEmpty(dictionary.Entity.Content))
                {
                    if (this.Engine.IsOffline || !this.Engine.SharedEngine.Context.IsAdministrator)
                        return;

                    string path = DialogHelper.ShowSavePanel(FilterConsts.TEXT_FILE_FILTER, 
                        dictionary.DictionaryName, 
                        true, 
                        true);

                    if (path == null || string.IsNullOrEmpty(path))
                        return;

                    try
                    {
                        File.WriteAllText(path, dictionary.Entity.Content);
                    }
                    catch (Exception)
                    {
                        UIManager.ShowMessage(MsgResources.AnUnexpectedErrorOccured);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the selected dictionary in an edit sheet and, on OK, stores the edited entity with
        /// the editor's file bytes.
        /// </summary>
        private void Edit_Click(object sender, EventArgs args)
        {
            PassphraseDictionaryEntityTableModel dictionary = SelectedDictionary;
            if (dictionary == null) return;

            // Non-hub sources pass an empty array, never null, to the editor.
            byte[] file = Array.Empty<byte>();

            if (Engine.DataSource.IsHub)
            {
                file = Engine.Context.GetPassphraseDictionaryFile(dictionary.Entity);
                // The pattern is true for both null and zero-length results, so a hub dictionary
                // without a file silently ends the edit.
                if (file is not { Length: > 0 })
                    return;
            }

            EditCustomDictionnaryViewController custVC = new EditCustomDictionnaryViewController(Engine, dictionary.Entity, file, isNew: false);
            try
            {
                var dialogResult = DialogHelper.RunSheetForController(custVC, true);
                if (dialogResult != System.Windows.Forms.DialogResult.OK)
                    return;
            }
            finally
            {
                custVC.Release();
            }

            // custVC.File is used rather than the fetched bytes, so a file replaced in the editor
            // is the one stored.
            Engine.Context.UpdatePassphraseDictionary(custVC.CurrentDictionary, custVC.File);
            
            RefreshDictionaries();
        }

        private void Refresh_Click(object sender, EventArgs args)
        {
            RefreshDictionaries();
        }

        /// <summary>
        /// Reloads all dictionaries, recomputes the add limit and rebuilds the rows.
        /// </summary>
        private void RefreshDictionaries()
        {
            // Offline, an error is shown and the hosting dialog is closed with Cancel; without a
            // DialogHost the method goes on to load anyway.
            if (this.Engine.IsOffline)
            {
                UIManager.ShowErrorMessage(MsgResources.NoInternetDetected, null, null);
                if (this.DialogHost != null)
                {
                    this.DialogHost.Close(System.Windows.Forms.DialogResult.Cancel);
                    return;
                }
            }

            this.passphraseDictionaryEntities = this.Engine.Context.PassphraseDictionaries(true);

            // Only non-system dictionaries count toward the limit, and Add is disabled at ten or
            // more: with 3 system and 10 custom entries, 10 > 9 sets the flag, while 9 custom
            // entries leave it false.
            HasMaximumDictionaryLimitReached = passphraseDictionaryEntities.Where(dict => !dict.IsSystem).ToArray().Length > 9;

            BuildTable();
        }

        /// <summary>
        /// Runs on every selection change. Nothing selected or more than one row selected makes
        /// CanEdit false; a single row is editable only when its entity is not a system dictionary.
        /// </summary>
        private void SelectionIndexesChanged()
        {
            HasSelection = !acDictionaries.SelectedObjects.IsNullOrEmpty();
            if (!this.HasSelection || acDictionaries.SelectedObjects.Length > 1)
            {
                CanEdit = false;
                return;
            }
            var key = SelectedDictionary;
            CanEdit = key != null && !key.Entity.IsSystem;
        }

        /// <summary>
        /// Wraps each loaded entity in a row model and replaces the array controller's whole
        /// content with these rows.
        /// </summary>
        private void BuildTable()
        {
            var table = new List<PassphraseDictionaryEntityTableModel>();
            foreach (var entity in passphraseDictionaryEntities)
            {
                table.Add(new PassphraseDictionaryEntityTableModel(entity));
            }
            
            acDictionaries.Content = NSArray.FromObjects(table.ToArray());
        }

        [Outlet]
        private NSArrayController acDictionaries { get; set; }

        [Outlet]
        private ActionBar actionBar { get; set; }

        [Outlet]
        private HeaderView hvHeader { get; set; }

        /// <summary>
        /// Disposes each outlet that is set and clears the reference so it is not disposed twice.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (actionBar != null)
            {
                actionBar.Dispose();
                actionBar = null;
            }

            if (acDictionaries != null)
            {
                acDictionaries.Dispose();
                acDictionaries = null;
            }
        }

        #region PassphraseDictionaryEntityTableModel

        /// <summary>
        /// Row object for the table: exposes the name, description and system marker under exported
        /// keys for bindings, and keeps the entity for the actions.
        /// </summary>
        private class PassphraseDictionaryEntityTableModel : NSObject
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private PassphraseDictionaryEntity entity;

            public PassphraseDictionaryEntityTableModel(PassphraseDictionaryEntity entity)
            {
                this.entity = entity;
            }

            public PassphraseDictionaryEntity Entity { get => entity; }

            [Export("dictionaryName")]
            public string DictionaryName
            {
                get => this.Entity.Name;
            }

            [Export("dictionaryDescription")]
            private string DictionaryDescription
            {
                get => this.Entity.Description;
            }

            [Export("isSystem")]
            private NSImage IsSystem
            {
                // The column shows a status image for system dictionaries and nothing for the
                // others.
                get => this.Entity.IsSystem ? ImageResources.StatusSuccessSmall : null;
            }

        }

        #endregion
    }
}
