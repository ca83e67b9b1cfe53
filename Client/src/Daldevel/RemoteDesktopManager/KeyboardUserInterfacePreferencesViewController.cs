/*
 * Builds a keyboard preferences pane whose controls are bound through key-value coding to exported
 * properties of this controller. Both pop-up buttons take their choices from the same
 * DefaultBoolean list and their selection from the same pressAndHoldEnabled property, which reads
 * and writes UserDefaultsManager.ApplePressAndHoldEnabled. LoadView records the setting's starting
 * value and builds a hidden notice row. After that, the setter compares each new value with the
 * starting one to show or hide the notice. The setter can only toggle the notice once LoadView has
 * created the row.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Shared;
using Daldevel.RemoteDesktopManager.UI.Modal;
using Daldevel.UIGrid;
using Daldevel.Utils.CommonModel;
using AppKit;
using Foundation;
using System;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Client;
using Daldevel.RemoteDesktopManager.Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	public class KeyboardUserInterfacePreferencesViewController : BasePreferencesViewController
    {
        #region Fields

        /// <summary>
        /// Filled on first access and reused, so the getter and both pop-ups read one array of
        /// EnumValueModel entries.
        /// </summary>
        private NSArray _availableDefaultBooleans;
        /// <summary>
        /// Value of the setting when LoadView ran, used as the baseline for deciding whether the
        /// restart notice is shown.
        /// </summary>
        private bool? _isEnabledSuggestionOnKeyPressAndHoldOriginalValue;
        /// <summary>
        /// Null until LoadView creates it, and the setter skips the visibility update while it is
        /// null.
        /// </summary>
        private UIRow _enabledSuggestionOnKeyPressAndHoldResetRow;

        #endregion

        #region Constructors

        public KeyboardUserInterfacePreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        public KeyboardUserInterfacePreferencesViewController() : base()
        {
        }

        #endregion

        #region Override Properties

        public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);

        #endregion

        #region Bindings Properties

        [Export("availableDefaultBooleans")]
        NSArray AvailableDefaultBooleans => _availableDefaultBooleans ?? (_availableDefaultBooleans = UIHelper.GetEnumValues<DefaultBoolean>(new[] { DefaultBoolean.Default }, null));

        [Export("pressAndHoldEnabled")]
        EnumValueModel PressAndHoldEnabled
        {
            get
            {
                // Maps the stored bool onto a DefaultBoolean integer, then returns the list entry
                // with that value. For example, true gives (int)DefaultBoolean.True, and the
                // result is null if no entry matches.
                var target = UserDefaultsManager.ApplePressAndHoldEnabled ? (int)DefaultBoolean.True : (int)DefaultBoolean.False;
                for (nuint i = 0; i < AvailableDefaultBooleans.Count; i++)
                {
                    var item = AvailableDefaultBooleans.GetItem<EnumValueModel>(i);
                    if (item != null && item.Value == target)
                    {
                        return item;
                    }
                }
                return null;
            }
            set
            {
                // Bracketing the write with will/did change notifications makes every control
                // bound to this key refresh, so both pop-ups show the new choice.
                WillChangeValue("pressAndHoldEnabled");
                // A null selection, or an integer that is not a defined DefaultBoolean, falls back
                // to enabling press-and-hold.
                if (value == null || !Enum.IsDefined(typeof(DefaultBoolean), value.Value))
                {
                    UserDefaultsManager.ApplePressAndHoldEnabled = true;
                }
                else
                {
                    UserDefaultsManager.ApplePressAndHoldEnabled = value.Value == (int)DefaultBoolean.True;
                }
                DidChangeValue("pressAndHoldEnabled");

                if (_enabledSuggestionOnKeyPressAndHoldResetRow != null)
                {
                    // Shows the notice whenever the current value differs from the baseline. For
                    // example, a baseline of true and a choice of False shows it, and choosing
                    // True again hides it.
                    _enabledSuggestionOnKeyPressAndHoldResetRow.Visible = !(_isEnabledSuggestionOnKeyPressAndHoldOriginalValue == UserDefaultsManager.ApplePressAndHoldEnabled);
                }
            }
        }

        #endregion

        #region Overrides

        public override void LoadView()
        {
            var grid = new UIGrid(355);

            // Captured before any rows are built, so the setter always has a baseline once the
            // notice row exists.
            _isEnabledSuggestionOnKeyPressAndHoldOriginalValue = UserDefaultsManager.ApplePressAndHoldEnabled;

            var keyboardBox = grid.CreateBox(UIResources.gbKeyboard);

            var keyboardTypeRow = keyboardBox.CreateRow(32);

            var keyboardTypeLabel = new UILabelCell(UIResources.lblKeyboardType, 240, true);
            var keyboardTypeButton = new UIPopUpButtonCell(300);
            keyboardTypeButton.NativeButton.Bind(new NSString("contentValues"), this, "availableDefaultBooleans", null);
            keyboardTypeButton.NativeButton.Bind(new NSString("selectedValue"), this, "pressAndHoldEnabled", null);
            keyboardTypeButton.NativeButton.Bind(new NSString("enabled"), this, "CanEdit", null);

            keyboardTypeRow.AddCells(keyboardTypeLabel, keyboardTypeButton);

            var pressAndHoldRow = keyboardBox.CreateRow(32);

            var pressAndHoldLabel = new UILabelCell(UIResources.lblEnabledSuggestionOnKeyPressAndHold, 240, true);
            var pressAndHoldButton = new UIPopUpButtonCell(300);
            pressAndHoldButton.NativeButton.Bind(new NSString("contentValues"), this, "availableDefaultBooleans", null);
            pressAndHoldButton.NativeButton.Bind(new NSString("selectedValue"), this, "pressAndHoldEnabled", null);
            pressAndHoldButton.NativeButton.Bind(new NSString("enabled"), this, "CanEdit", null);

            pressAndHoldRow.AddCells(pressAndHoldLabel, pressAndHoldButton);

            // Kept in a field so the pressAndHoldEnabled setter can change its visibility later.
            _enabledSuggestionOnKeyPressAndHoldResetRow = keyboardBox.CreateRow(32);

            var pressAndHoldResetSpaceCell = new UISpaceCell(240);
            var pressAndHoldResetLabel = new UILabelCell(MsgResources.ChangesWillOnlyBeAppliedAfterRestart, false) { NativeLabel = { Alignment = NSTextAlignment.Left, TextColor = NSColor.LinkColor } };

            _enabledSuggestionOnKeyPressAndHoldResetRow.AddCells(pressAndHoldResetSpaceCell, pressAndHoldResetLabel);
            // Starts hidden because the setting still equals the baseline captured above.
            _enabledSuggestionOnKeyPressAndHoldResetRow.Visible = false;

            View = new BaseView(new CGRect(0, 0, 600, 200));
            // The grid's rows are laid out inside the fixed-size root view created just before.
            grid.EmbedUnder(View);
        }

        protected override void Initialize()
        {
            Title = UIResources.gbKeyboard;

            base.Initialize();
        }

        #endregion
    }
}
