/*
 * Builds the keyboard preferences page: a grid box with a keyboard-type pop-up and a
 * press-and-hold pop-up, each filled through Cocoa bindings to keys this controller exports. The
 * press-and-hold pop-up reads and writes UserDefaultsManager.ApplePressAndHoldEnabled through the
 * pressAndHoldEnabled key. Its getter remembers the value first seen in _pressAndHoldEnabled, and
 * its setter compares each new setting with that value to show or hide a restart notice row.
 * LoadView creates that row, so the notice can only toggle after the view has loaded.
 */
using AppKit;
using System;
using System.Linq;

using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class KeyboardUserInterfacePreferencesViewController : BasePreferencesViewController
    {
        #region Constructors

        public KeyboardUserInterfacePreferencesViewController (NSCoder coder) : base (coder)
        {
        }
        public KeyboardUserInterfacePreferencesViewController() : base()
        {
        }

        #endregion

        public override NSImage Icon
        {
            get { return NSImage.ImageNamed(AppkitConstants.NSImageNameComputer); }
        }

        /// <summary>
        /// The keyboard-type pop-up lists exactly what the Model holds; the controller adds no
        /// entries of its own.
        /// </summary>
        [Export("availableKeyboardTypes")]
        NSArray AvailableKeyboardTypes => Model.AvailableKeyboardTypes;

        /// <summary>
        /// Built on first read and then kept, so every later read returns the same NSArray.
        /// </summary>
        NSArray _availableDefaultBooleans;

        [Export("availableDefaultBooleans")]
        NSArray AvailableDefaultBooleans
        {
            get
            {
                if (_availableDefaultBooleans == null)
                {
                    _availableDefaultBooleans = UIHelper.GetEnumValues<DefaultBoolean>(new[] { default(DefaultBoolean) }, null);
                }
                return _availableDefaultBooleans;
            }

        }

        /// <summary>
        /// The press-and-hold setting as first read by this page, null until the getter first runs;
        /// the setter compares against it to decide whether a restart is pending.
        /// </summary>
        bool? _pressAndHoldEnabled;

        [Export("pressAndHoldEnabled")]
        Client.Scaffolds.EnumValueModel _pressAndHoldEnabledObject
        {
            get
            {
                if (!_pressAndHoldEnabled.HasValue)
                {
                    _pressAndHoldEnabled = UserDefaultsManager.ApplePressAndHoldEnabled;
                }

                // Reads the setting afresh rather than from the cache and maps it onto an entry of
                // the list: true matches the DefaultBoolean.True entry and false the
                // DefaultBoolean.False entry. If the list holds no match, null is returned and the
                // pop-up shows no selection.
                var selectionObjectTest = AvailableDefaultBooleans.ToManagedArray<Client.Scaffolds.EnumValueModel>().FirstOrDefault(x => x.Value == (UserDefaultsManager.ApplePressAndHoldEnabled ? (int)DefaultBoolean.True : (int)DefaultBoolean.False));

                return selectionObjectTest;
            }
            set
            {
                // The WillChange/DidChange pair around the write tells key-value observers,
                // including the selectedObject binding, to read the getter again.
                WillChangeValue("pressAndHoldEnabled");
                // A null or undefined value resets the setting to true; otherwise only
                // DefaultBoolean.True stores true, and any other defined value stores false.
                if (value == null || !Enum.IsDefined(typeof(DefaultBoolean), value.Value))
                    UserDefaultsManager.ApplePressAndHoldEnabled = true;
                else
                    UserDefaultsManager.ApplePressAndHoldEnabled = value.Value == (int)DefaultBoolean.True;
                DidChangeValue("pressAndHoldEnabled");

                // Example: the page opened with true cached and the user picks False, so false is
                // stored, differs from true, and the notice shows; picking True again hides it.
                // The null check covers a set before LoadView.
                if (_restartNotificationRow != null)
                {
                    _restartNotificationRow.Visible = _pressAndHoldEnabled != UserDefaultsManager.ApplePressAndHoldEnabled;
                }
            }
        }

        #region NSViewController

        public override void LoadView()
        {
            var grid = new Daldevel.UIGrid.UIGrid("keyboardSettingGrid");

            var boxKeyboard = grid.CreateBox(UIResources.gbKeyboard);
            var rowKeyboardType = boxKeyboard.CreateRow(32, null);

            var lblKeyboardType = new UILabelCell(UIResources.lblKeyboardType, 240, true);
            var comboKeybordType = new UIPopUpButtonCell(300);

            comboKeybordType.NativeButton.Bind("contentValues", this, "availableKeyboardTypes", null);
            comboKeybordType.NativeButton.Bind("contentValues", this, "availableKeyboardTypes", null);
            comboKeybordType.NativeButton.Bind("contentValues", this, "availableKeyboardTypes", null);

            rowKeyboardType.AddCells(lblKeyboardType, comboKeybordType);

            var rowPressAndHold = boxKeyboard.CreateRow(32, null);

            var lablEnablePressHold = new UILabelCell(UIResources.lblEnabledSuggestionOnKeyPressAndHold, 240, true);
            var comboEnablePressAndHold = new UIPopUpButtonCell(300);

            // content supplies the objects that the selectedObject binding chooses among, and
            // contentValues supplies the titles shown for them.
            comboEnablePressAndHold.NativeButton.Bind("content", this, "availableDefaultBooleans", null);
            comboEnablePressAndHold.NativeButton.Bind("contentValues", this, "availableDefaultBooleans", null);
            // This binds the selection to the pressAndHoldEnabled key.
            comboEnablePressAndHold.NativeButton.Bind("selectedObject", this, "pressAndHoldEnabled", null);

            rowPressAndHold.AddCells(lablEnablePressHold, comboEnablePressAndHold);

            // Created hidden; only the pressAndHoldEnabled setter makes it visible.
            _restartNotificationRow = boxKeyboard.CreateRow(32, null);
            var spaceCell = new UISpaceCell(240);

            var lablRestartKReminder = new UILabelCell(MsgResources.ChangesWillOnlyBeAppliedAfterRestart, false);
            lablRestartKReminder.NativeLabel.Alignment = NSTextAlignment.Left;
            lablRestartKReminder.NativeLabel.TextColor = NSColor.LinkColor;

            _restartNotificationRow.AddCells(spaceCell, lablRestartKReminder);
            _restartNotificationRow.Visible = false;

            // The grid is embedded under a 600 by 200 base view.
            View = new BaseView(new CGRect(0, 0, 600, 200));
            var scrollview = grid.EmbedUnder(View);
        }

        #endregion

        protected override void Initialize()
        {
            // The title is set before base initialization runs.
            Title = UIResources.gbKeyboard;

            base.Initialize();
        }

        /// <summary>
        /// Null until LoadView runs, which is why the setter checks it.
        /// </summary>
        private UIRow _restartNotificationRow;
    }
}
