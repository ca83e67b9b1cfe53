/*
 * Edits a playlist connection entry. It shows the name, description and wait time of the entry's
 * connection playlist, and lets the user pick an existing playlist, edit it, or export a copy.
 * PlayListName, PlayListWaitTime and ValidConnectionPlayList raise key-value notifications, so
 * bound controls can observe them. Every action that can replace the playlist recomputes
 * ValidConnectionPlayList afterwards, and OK is refused while the playlist or its name is missing.
 * PlayListConnectionSettingsView is the registered view class behind the nib.
 */
#region

using AppKit;

using Client;
using Client.Controls;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Foundation;

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registration gives the Objective-C runtime and the nib loader this class name.
    /// </summary>
    [Register("PlayListConnectionSettingsView")]
    public class PlayListConnectionSettingsView : BaseView
    {
        /// <summary>
        /// Used when the runtime wraps an existing native instance.
        /// </summary>
        public PlayListConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }


        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public PlayListConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// No outlets are declared on this view, so there is nothing to release.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
        }
    }

    [EditorForTypeDescriptor(typeof(PlayListConnectionTypeDescriptor))]
    [Register("PlayListConnectionSettingsViewController")]
    public class PlayListConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// These are backing fields for the key-value observable properties below; set them through
        /// the properties so that notifications fire.
        /// </summary>
        private string _playListName;
        private int _playListWaitTime;
        private bool _validConnectionPlayList;
        private RDMTextView _tvDescription;

        [Outlet]
        private RDMTextView tvDescription
        {
            get { return _tvDescription; }

            set { _tvDescription = value; }
        }

        [ExportAttribute(@"playListName")]
        public string PlayListName
        {
            get { return _playListName; }
            set
            {
                // The key passed here must equal the exported name, or observers of playListName
                // never see the change.
                WillChangeValue(@"playListName");
                _playListName = value;
                DidChangeValue(@"playListName");
            }
        }

        [ExportAttribute(@"playListWaitTime")]
        public int PlayListWaitTime
        {
            get { return _playListWaitTime; }
            set
            {
                WillChangeValue(@"playListWaitTime");
                _playListWaitTime = value;
                DidChangeValue(@"playListWaitTime");
            }
        }

        [ExportAttribute(@"validConnectionPlayList")]
        public bool ValidConnectionPlayList
        {
            get { return _validConnectionPlayList; }
            set
            {
                // This flag is recomputed after load, import and edit.
                WillChangeValue("validConnectionPlayList");
                _validConnectionPlayList = value;
                DidChangeValue("validConnectionPlayList");
            }
        }

        /// <summary>
        /// The cast throws if the loaded view is not a PlayListConnectionSettingsView.
        /// </summary>
        public new PlayListConnectionSettingsView View
        {
            get { return (PlayListConnectionSettingsView) base.View; }
        }



        // Called when created from unmanaged code
        public PlayListConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public PlayListConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// This loads the nib named PlayListConnectionSettingsViewController from the main bundle.
        /// </summary>
        public PlayListConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "PlayListConnectionSettingsViewController", NSBundle.MainBundle) { }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            ((NSTextView)tvDescription).Editable = false;
            SetPlayListInfo();

            // A playlist with an empty name counts as invalid, the same rule OnBeforeOKClick
            // enforces.
            ValidConnectionPlayList = ConnectionModel.PlayList.ConnectionPlayList != null &&
                                      !string.IsNullOrEmpty(ConnectionModel.PlayList.ConnectionPlayList.Name);
        }

        [Action("butExportClick:")]
        private void ButExportClick(NSObject sender)
        {

            // SavePlayList receives the result of ClonePlayList, not the entry's instance, and the
            // message appears only when it returns true.
            if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouWantToExportThisPlaylListLocally) ==
                DialogResult.Yes)
            {
                if (PlayListManager.SavePlayList(PlayListManager.ClonePlayList(ConnectionModel.PlayList.ConnectionPlayList), false))
                {
                    Kernel.UIService.ShowMessage(MsgResources.ThePlayListHasBeenImportedSuccessfully);
                }
            }

        }

        [Action(@"butImportClick:")]
        private void ButImportClick(NSObject sender)
        {
            // Any selection is written to the model before the flag is recomputed.
            SelectPlayList();

            ValidConnectionPlayList = ConnectionModel.PlayList.ConnectionPlayList != null &&
                                      !string.IsNullOrEmpty(ConnectionModel.PlayList.ConnectionPlayList.Name);
        }

        [Action(@"butPlayListClick:")]
        private void ButPlayListClick(NSObject sender)
        {
            EditPlayList();

            ValidConnectionPlayList = ConnectionModel.PlayList.ConnectionPlayList != null &&
                                      !string.IsNullOrEmpty(ConnectionModel.PlayList.ConnectionPlayList.Name);
        }

        private void SelectPlayList()
        {
            var playListSelectorViewController = new PlayListSelectorViewController();
            // Cancelling the sheet leaves the entry's playlist and the displayed fields unchanged.
            if (DialogHelper.RunSheetForController(playListSelectorViewController) == DialogResult.OK)
            {
                ConnectionModel.PlayList.ConnectionPlayList = playListSelectorViewController.SelectedPlayList.ConnectionPlayList;
                SetPlayListInfo();
            }
        }

        private void EditPlayList()
        {

            // With no playlist, the editor starts from a new ConnectionPlayList; a null result
            // leaves the entry untouched.
            var newPlayList = Kernel.UIService.ShowEditPlayList(ConnectionModel.PlayList.ConnectionPlayList ?? new ConnectionPlayList());
            if (newPlayList == null)
            {
                return;
            }

            ConnectionModel.PlayList.ConnectionPlayList = newPlayList;
            SetPlayListInfo();
        }

        public override bool OnBeforeOKClick()
        {
            // The playlist check comes before the base validation, so a missing name stops OK
            // without running the base check.
            if (ConnectionModel.PlayList.ConnectionPlayList == null || string.IsNullOrEmpty(ConnectionModel.PlayList.ConnectionPlayList.Name))
            {
                DialogHelper.Alert(MsgResources.APlaylistNameIsRequired);
                return false;
            }

            return base.OnBeforeOKClick();
        }

        private void SetPlayListInfo()
        {
            // With no playlist, the fields keep whatever they showed before.
            if (ConnectionModel.PlayList.ConnectionPlayList == null)
            {
                return;
            }

            PlayListName = ConnectionModel.PlayList.ConnectionPlayList.Name;
            // A null description is shown as empty text.
            tvDescription.Value = ConnectionModel.PlayList.ConnectionPlayList.Description ?? string.Empty;
            PlayListWaitTime = ConnectionModel.PlayList.ConnectionPlayList.WaitTime;
        }

        void ReleaseDesignerOutlets()
        {
            // The outlet is disposed and cleared, so a second call does nothing.
            if (tvDescription != null)
            {
                tvDescription.Dispose();
                tvDescription = null;
            }
        }
    }
}
