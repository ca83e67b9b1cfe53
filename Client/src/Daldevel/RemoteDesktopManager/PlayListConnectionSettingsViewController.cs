/*
 * Edits a connection that carries a playlist. The name, description and wait time of the model's
 * playlist are shown through exported properties and a read-only text view, and a validity flag
 * tracks whether a named playlist is present. The playlist can be replaced by one picked from the
 * local playlists, edited in a sheet, or exported as a local copy. After an import or an edit, the
 * fields are refreshed from the model and the flag is recomputed, and OK is refused while the
 * playlist is missing or unnamed.
 */
using System;
using Foundation;
using AppKit;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Tools;
using Newtonsoft.Json;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Forms;
using Client;
using Client.Common;
using Daldevel.RemoteDesktopManager.Controllers;
using Daldevel.RemoteDesktopManager.Models;
using Daldevel.RemoteDesktopManager.Business.PropertyGridExtenders;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PlayListConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(PlayListConnectionTypeDescriptor))]
    public partial class PlayListConnectionSettingsViewController : BaseSettingsViewController
    {
        public PlayListConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        /// <exclude />
        [Export("initWithCoder:")]
        public PlayListConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        public PlayListConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "PlayListConnectionSettingsView", NSBundle.MainBundle)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        public new PlayListConnectionSettingsView View
        {
            get
            {
                return (PlayListConnectionSettingsView)base.View;
            }
        }

        /// <summary>
        /// These are display values: SetTextFromControlPlayList fills them from the model, and
        /// setting them writes only the backing field, not the playlist.
        /// </summary>
        [Export("playListName")]
        public string PlayListName
        {
            get { return _playListName; }
            set
            {
                WillChangeValue(nameof(PlayListName));
                _playListName = value;
                DidChangeValue(nameof(PlayListName));
            }
        }
        private string _playListName;

        [Export("playListWaitTime")]
        public int PlayListWaitTime
        {
            get { return _playListWaitTime; }
            set
            {
                WillChangeValue(nameof(PlayListWaitTime));
                _playListWaitTime = value;
                DidChangeValue(nameof(PlayListWaitTime));
            }
        }
        private int _playListWaitTime;

        /// <summary>
        /// This bound state tells the view whether a named playlist exists; it is recomputed on
        /// load and after each import or edit.
        /// </summary>
        [Export("validConnectionPlayList")]
        public bool ValidConnectionPlayList
        {
            get { return _validConnectionPlayList; }
            set
            {
                WillChangeValue(nameof(ValidConnectionPlayList));
                _validConnectionPlayList = value;
                DidChangeValue(nameof(ValidConnectionPlayList));
            }
        }
        private bool _validConnectionPlayList;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            tvDescription.Editable = false;

            SetTextFromControlPlayList();

            // A null or empty name makes the flag false, as in OnBeforeOKClick.
            ValidConnectionPlayList = ConnectionModel.PlayList.ConnectionPlayList != null
                                      && !string.IsNullOrEmpty(ConnectionModel.PlayList.ConnectionPlayList.Name);
        }

        #region IObjectBindingProperties 

        public override bool OnBeforeOKClick()
        {
            // Checked at OK time because an import or an edit can leave the playlist null or
            // unnamed. The base class's own checks run only once a named playlist is present.
            if (ConnectionModel.PlayList.ConnectionPlayList == null || string.IsNullOrEmpty(ConnectionModel.PlayList.ConnectionPlayList.Name))
            {
                UIManager.ShowValidationMessage(MsgResources.APlaylistNameIsRequired);
                return false;
            }
            return base.OnBeforeOKClick();
        }
        #endregion

        #region IOutlet
        partial void butExportClick(NSObject sender)
        {
            // Nothing is exported unless the user answers Yes.
            if (DialogResult.Yes == Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouWantToExportThisPlaylListLocally))
            {
                // ClonePlayList's result is what gets saved, not the object the connection holds,
                // and the success message appears only when SavePlayList returns true.
                if (PlayListManager.SavePlayList(PlayListManager.ClonePlayList(ConnectionModel.PlayList.ConnectionPlayList, true), false))
                {
                    Kernel.UIService.ShowMessage(MsgResources.ThePlayListHasBeenImportedSuccessfully);
                }
            }
        }

        partial void butImportClick(NSObject sender)
        {
            ImportFromLocal();
            // Recomputed even when the sheet was cancelled; in that case the playlist is unchanged
            // and so is the result.
            ValidConnectionPlayList = ConnectionModel.PlayList.ConnectionPlayList != null
                                      && !string.IsNullOrEmpty(ConnectionModel.PlayList.ConnectionPlayList.Name);
        }

        partial void butPlayListClick(NSObject sender)
        {
            OpenPlayListEditor();
            ValidConnectionPlayList = ConnectionModel.PlayList.ConnectionPlayList != null
                                      && !string.IsNullOrEmpty(ConnectionModel.PlayList.ConnectionPlayList.Name);
        }
        #endregion

        #region Misc

        private void OpenPlayListEditor()
        {
            if (ConnectionModel.Connection == null)
            {
                return;
            }

            // The editor gets a new ConnectionModel wrapping Connection.Clone(true, false), not
            // this controller's model. Results come back only through the OK branch below.
            PlayListEditorViewController childController = new PlayListEditorViewController(new ConnectionModel(ConnectionModel.Connection.Clone(true, false)), false);
            // The pattern match also requires the sheet's Connection to be a Connection, binding
            // it as editedConnection; otherwise nothing is applied.
            if (DialogHelper.RunSheetForController(childController) == DialogResult.OK && childController.Connection is Connection editedConnection)
            {
                // Only the PlayList is taken from the edited connection; other changes made in the
                // editor are not brought back.
                ConnectionModel.Connection.PlayList = editedConnection.PlayList;
                SetTextFromControlPlayList();
            }
        }
        #endregion

        private void ImportFromLocal()
        {
            PlayListSelectorViewController childController = new PlayListSelectorViewController();
            if (DialogHelper.RunSheetForController(childController) == DialogResult.OK)
            {
                // On OK, the model's playlist is replaced by the selection's ConnectionPlayList,
                // and then the fields are refreshed.
                ConnectionModel.PlayList.ConnectionPlayList = childController.SelectedPlayList.ConnectionPlayList;
                SetTextFromControlPlayList();
            }
        }

        private void SetTextFromControlPlayList()
        {
            // With no playlist, the fields keep whatever they showed before.
            if (ConnectionModel.PlayList.ConnectionPlayList == null)
            {
                return;
            }

            PlayListName = ConnectionModel.PlayList.ConnectionPlayList.Name;
            // A null description is shown as an empty string.
            tvDescription.Value = ConnectionModel.PlayList.ConnectionPlayList.Description ?? String.Empty;
            PlayListWaitTime = ConnectionModel.PlayList.ConnectionPlayList.WaitTime;
        }
    }
}
