/*
 * Shows recovery codes in an array controller and lets the user add, edit, delete, copy and
 * disable them. Incoming items are cloned at construction. AwakeFromNib wraps each clone in a
 * RecoveryCodeItemModel and loads them as the controller's content, so every toolbar action works
 * on those models. Add and edit run EditRecoveryCodeViewController as a sheet and take its model
 * only on OK. RecoveryCodes reads the arranged models back into items, so callers get the edited
 * list.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client
{
	[Register ("RecoveryCodesViewController")]
	public partial class RecoveryCodesViewController : BaseViewController
    {
        private readonly RecoveryCodeItem[] _recoveryCodes;

		public RecoveryCodesViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RecoveryCodesViewController (NSCoder coder) : base (coder)
		{
		}

        public RecoveryCodesViewController(RecoveryCodeItem[] recoveryCodes) : base("RecoveryCodesView", NSBundle.MainBundle)
        {
            // Each item is replaced by its Clone(); a null array stays null and later gives an
            // empty list.
            _recoveryCodes = recoveryCodes?.Select(c => c.Clone()).ToArray();
        }

        public RecoveryCodeItem[] RecoveryCodes
        {
            get
            {
                // Reads ArrangedObjects, so the result follows the controller's current
                // arrangement; a null result falls back to an empty array.
                var modelArray = acRecoveryCodes.ArrangedObjects()?.Cast<RecoveryCodeItemModel>()?.Select(m => m.RecoveryCodeItem)?.ToArray();
                return modelArray ?? new RecoveryCodeItem[0];
            }
        }

		new public RecoveryCodesView View {
			get { return (RecoveryCodesView)base.View; }
		}

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Both transformers drive the buttons' enabled binding from SelectionCount: the
            // single-selection one gates edit and copy, the other gates delete and disable.
            var singleSelectionTrasnformer = new NSObjectExtensions.BindingOptions
            {
                ValueTransformer = new HasSingleSelectionTransformer()
            };
            var multipleSelectionTransformer = new NSObjectExtensions.BindingOptions
            {
                ValueTransformer = new HasSelectionTransformer()
            };

            // Add opens an editor on a new item; anything but OK leaves the list unchanged.
            actionBar.AddActionButton((sender, e) =>
            {
                var controller = new EditRecoveryCodeViewController();
                if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
                {
                    return;
                }
                acRecoveryCodes.AddObject(controller.RecoveryItemModel);
            }, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblAdd);

            actionBar.AddActionButton(EditSelectedRecoveryCode, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblEdit).Bind(new NSString("enabled"), acRecoveryCodes, "SelectionCount", singleSelectionTrasnformer);

            actionBar.AddActionButton((sender, e) =>
            {
                // Deletion asks for confirmation, then removes every selected row at once.
                if (acRecoveryCodes.SelectionIndexes.Count > 0)
                {
                    if (UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedRecoveryCodes) == DialogResult.Yes)
                    {
                        acRecoveryCodes.Remove(acRecoveryCodes.SelectionIndexes);
                    }
                }
            }, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.lblDeleteAttachment).Bind(new NSString("enabled"), acRecoveryCodes, "SelectionCount", multipleSelectionTransformer);

            actionBar.AddActionButton((sender, e) =>
            {
                if (acRecoveryCodes.SelectedObjects == null || acRecoveryCodes.SelectedObjects.Length == 0)
                {
                    return;
                }
                // Copies only the first selected model's code, matching the single-selection
                // binding on this button.
                Clipboard.SetText(((RecoveryCodeItemModel)acRecoveryCodes.SelectedObjects[0]).Code);
            }, Resources.CopyTemplate, UIResources.lblClipboard).Bind(new NSString("enabled"), acRecoveryCodes, "SelectionCount", singleSelectionTrasnformer);

            actionBar.AddActionButton((sender, e) =>
            {
                if (acRecoveryCodes.SelectedObjects == null || acRecoveryCodes.SelectedObjects.Length == 0)
                {
                    return;
                }
                // Disabling marks each selected model invalid in place; no row is removed.
                foreach (RecoveryCodeItemModel model in acRecoveryCodes.SelectedObjects)
                {
                    model.IsValid = false;
                }
            }, Resources.CancelTemplate, UIResources.lblDisable).Bind(new NSString("enabled"), acRecoveryCodes, "SelectionCount", multipleSelectionTransformer);
            // Content is a mutable copy so AddObject, Remove and Insert can change it; a null
            // source gives an empty mutable list.
            acRecoveryCodes.Content = _recoveryCodes == null ? new NSMutableArray() : NSArray.FromNSObjects(_recoveryCodes.Select(c => new RecoveryCodeItemModel(c)).ToArray()).MutableCopy();
        }

        private void EditSelectedRecoveryCode(object sender, EventArgs e)
        {
            // The index is read before the sheet runs so the edited model can go back at the same
            // position; with zero or several rows selected the method returns.
            var index = (nint)acRecoveryCodes.SelectionIndex;
            if (acRecoveryCodes.SelectedObjects == null || acRecoveryCodes.SelectedObjects.Length != 1)
            {
                return;
            }
            var controller = new EditRecoveryCodeViewController(((RecoveryCodeItemModel)acRecoveryCodes.SelectedObjects[0]).RecoveryCodeItem);
            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return;
            }
            // Remove then insert at the same index swaps in the edited model, e.g. editing row 2
            // replaces the model at 2; on cancel the old model stays.
            acRecoveryCodes.RemoveAt(index);
            acRecoveryCodes.Insert(controller.RecoveryItemModel, index);
        }

        /// <summary>
        /// Double-clicking a row edits it through the same path as the Edit button.
        /// </summary>
        partial void tvRecoveryCodesDoubleClick(NSObject sender)
        {
            EditSelectedRecoveryCode(sender, EventArgs.Empty);
        }
    }
}
