/*
 * Builds the terminal preferences page for SSH shell sessions and writes its edits back into the
 * global options. The constructor loads a GTK layout, binds its widgets, and fills each one from
 * OptionManager.Options: the log path, the combo settings, the colors and the font. It also loads
 * the four SSH algorithm strings from OptionManager.OptionSensitive into a nested algorithm panel.
 * Save reverses each of those mappings and returns true. The button handlers change only widgets,
 * so their effects reach the options only when Save runs afterwards.
 */
namespace Client.Views.Preferences.SessionTypePreferences
{
    using Client.Helpers;
    using Client.Interfaces;
    using Client.Utils;
    using Client.Views.Controls;
    using Daldevel;
    using Daldevel.Protocols;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Gdk;
    using Gtk;
    using Pango;
    using System;
    using System.Linq;

    /// <summary>
    /// A settings page for terminal sessions. The constructor reads from the shared option objects,
    /// and Save is the only member shown that writes to them.
    /// </summary>
    public class SshShellSessionTypePreferencesView: BasePreferencesView, ISettingPage, IEngine
    {
        /// <summary>
        /// Every [UI] field starts as null. builder.Autoconnect in the constructor fills it by
        /// matching its name to an object in the layout, so any use of these fields before that
        /// call would find null.
        /// </summary>
        [UI] private readonly FontButton butFont = null;
        [UI] private readonly Entry txtLogPath = null;
        [UI] private readonly ComboBox cbBackspaceKeyMode = null;
        [UI] private readonly ComboBox cbAntialiasText = null;
        [UI] private readonly ComboBox cbCopyMode = null;
        [UI] private readonly ComboBox cbAutoClipboard = null;
        [UI] private readonly Image imgClipboardInfo = null;
        [UI] private readonly ComboBox cbDisableKeypadMode = null;
        [UI] private readonly ComboBox cbInitialKeypadMode = null;
        [UI] private readonly ComboBox cbInteractiveAuthentication = null;
        [UI] private readonly ComboBox cbLogOverwriteMode = null;
        [UI] private readonly ComboBox cbResetScrollOnDisplay = null;
        [UI] private readonly ComboBox cbForceScrollHistory = null;
        [UI] private readonly ComboBox cbCursorType = null;
        [UI] private readonly ComboBox cbCursorBlink = null;
        [UI] private readonly ComboBox cbDisconnectAction = null;
        [UI] private readonly CheckButton chkWarnOnMultilinePaste = null;
        [UI] private readonly ColorButton butForeground = null;
        [UI] private readonly ColorButton butBackground = null;
        [UI] private readonly ColorButton butCursor = null;
        [UI] private readonly ColorButton butCursorText = null;
        [UI] private readonly ColorButton butBlackNormal = null;
        [UI] private readonly ColorButton butBlackBright = null;
        [UI] private readonly ColorButton butRedNormal = null;
        [UI] private readonly ColorButton butRedBright = null;
        [UI] private readonly ColorButton butGreenNormal = null;
        [UI] private readonly ColorButton butGreenBright = null;
        [UI] private readonly ColorButton butYellowNormal = null;
        [UI] private readonly ColorButton butYellowBright = null;
        [UI] private readonly ColorButton butBlueNormal = null;
        [UI] private readonly ColorButton butBlueBright = null;
        [UI] private readonly ColorButton butMagentaNormal = null;
        [UI] private readonly ColorButton butMagentaBright = null;
        [UI] private readonly ColorButton butCyanNormal = null;
        [UI] private readonly ColorButton butCyanBright = null;
        [UI] private readonly ColorButton butWhiteNormal = null;
        [UI] private readonly ColorButton butWhiteBright = null;
        [UI] private readonly Box boxTerminalAlgorithm = null;

        /// <summary>
        /// This panel is created in code rather than taken from the layout, so it is not marked
        /// [UI]. It holds the SSH algorithm selection: the constructor and OnResetDefaultAlgorithms
        /// load it, and Save reads it back.
        /// </summary>
        private readonly TerminalAlgorithmSupportView terminalAlgorithmSupportPanel;

        /// <summary>
        /// Calls BuilderHelper.CreateBuilder on every construction and hands the result to the
        /// private constructor, which needs the builder both for the base object and for
        /// Autoconnect.
        /// </summary>
        public SshShellSessionTypePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The base class receives the layout object whose name equals this class name, so the ID
        /// in the layout must match the class name exactly.
        /// </summary>
        private SshShellSessionTypePreferencesView(Builder builder) : base(builder.GetRawOwnedObject(nameof(SshShellSessionTypePreferencesView)))
        {
            // This must run first, because every later step reads or writes [UI] fields that are
            // still null until it binds them.
            builder.Autoconnect(this);

            // Translation runs before Title, the font dialog title and the clipboard tooltip are
            // set, so those resource strings are assigned after it and are not touched by it.
            BuilderHelper.Translate(this);

            Name = "SshShell";
            Title = UIResources.lblTerminal;

            terminalAlgorithmSupportPanel = new TerminalAlgorithmSupportView();
            boxTerminalAlgorithm.Add(terminalAlgorithmSupportPanel);


            butFont.Title = UIResources.gbTerminalFontSettings;
            imgClipboardInfo.TooltipText = MsgResources.SelectedTextWillBeCopiedToTheClipboardAsWellAsThePrimarySelection;
            txtLogPath.Text = OptionManager.Options.Terminal.LogPath;

            // The disconnect action uses EnumComboBox rather than PopulateLocalized, and passes
            // Default in a separate array. Save reads it back through GetSelectedValue instead of
            // GetComboValue.
            EnumComboBox.Init<TerminalDisconnectAction>(cbDisconnectAction, OptionManager.Options.Terminal.DisconnectAction, new[] { TerminalDisconnectAction.Default });

            // Each predicate compares a candidate value with the stored option, so the value equal
            // to the current setting is the one that matches. Some calls also pass a Default
            // member in ignoreValues and others do not. Save reads all of these combos back from
            // column 1 through GetComboValue.
            cbResetScrollOnDisplay.PopulateLocalized(value => value == OptionManager.Options.Terminal.ResetScrollOnDisplay);
            cbInteractiveAuthentication.PopulateLocalized(value => value == OptionManager.Options.Terminal.InteractiveAuthOnTerminal);
            cbAntialiasText.PopulateLocalized(value => value == OptionManager.Options.Terminal.AntialiasText, ignoreValues: new[] { DefaultBoolean.Default });
            cbCopyMode.PopulateLocalized(value => value == OptionManager.Options.TerminalCopyMode);
            cbAutoClipboard.PopulateLocalized(value => value == OptionManager.Options.Terminal.CopyTextToClipboardOnSelection, ignoreValues: new[] { DefaultBoolean.Default });
            cbLogOverwriteMode.PopulateLocalized(value => value == OptionManager.Options.Terminal.LogOverwriteMode, ignoreValues: new[] { TerminalLogOverwriteMode.Default });
            cbDisableKeypadMode.PopulateLocalized(value => value == OptionManager.Options.Terminal.DisableKeypadMode);
            cbInitialKeypadMode.PopulateLocalized(value => value == OptionManager.Options.Terminal.KeypadMode);
            cbBackspaceKeyMode.PopulateLocalized(value => value == OptionManager.Options.Terminal.BackspaceKeyMode);
            cbCursorType.PopulateLocalized(value => value == OptionManager.Options.Terminal.CursorType, ignoreValues: new[] { TerminalCursorType.Default });
            cbCursorBlink.PopulateLocalized(value => value == OptionManager.Options.Terminal.CursorBlink, ignoreValues: new[] { TerminalCursorBlink.Default });
            cbForceScrollHistory.PopulateLocalized(value => value == OptionManager.Options.Terminal.ForceScrollHistory, ignoreValues: new[] { DefaultBoolean.Default });

            // The checkbox folds a three-state setting into two. Only False leaves it unchecked,
            // while True and Default both check it.
            chkWarnOnMultilinePaste.Active = OptionManager.Options.Terminal.WarnOnMultilinePaste != DefaultBoolean.False;

            // colors tab
            butForeground.Rgba = OptionManager.Options.SSHTerminalColorDefaultForeground.GetColorFromHex();
            // Each color option is a hex string parsed into the button's Rgba. Save converts each
            // button back with ToHexColor into the same option it came from.
            butBackground.Rgba = OptionManager.Options.SSHTerminalColorDefaultBackground.GetColorFromHex();
            butCursor.Rgba = OptionManager.Options.SSHTerminalColorCursorBackground.GetColorFromHex();
            butCursorText.Rgba = OptionManager.Options.SSHTerminalColorCursorForeground.GetColorFromHex();
            butBlackNormal.Rgba = OptionManager.Options.SSHTerminalColorNormalBlack.GetColorFromHex();
            butBlackBright.Rgba = OptionManager.Options.SSHTerminalColorBrightBlack.GetColorFromHex();
            butRedNormal.Rgba = OptionManager.Options.SSHTerminalColorNormalRed.GetColorFromHex();
            butRedBright.Rgba = OptionManager.Options.SSHTerminalColorBrightRed.GetColorFromHex();
            butGreenNormal.Rgba = OptionManager.Options.SSHTerminalColorNormalGreen.GetColorFromHex();
            butGreenBright.Rgba = OptionManager.Options.SSHTerminalColorBrightGreen.GetColorFromHex();
            butYellowNormal.Rgba = OptionManager.Options.SSHTerminalColorNormalYellow.GetColorFromHex();
            butYellowBright.Rgba = OptionManager.Options.SSHTerminalColorBrightYellow.GetColorFromHex();
            butBlueNormal.Rgba = OptionManager.Options.SSHTerminalColorNormalBlue.GetColorFromHex();
            butBlueBright.Rgba = OptionManager.Options.SSHTerminalColorBrightBlue.GetColorFromHex();
            butMagentaNormal.Rgba = OptionManager.Options.SSHTerminalColorNormalMagenta.GetColorFromHex();
            butMagentaBright.Rgba = OptionManager.Options.SSHTerminalColorBrightMagenta.GetColorFromHex();
            butCyanNormal.Rgba = OptionManager.Options.SSHTerminalColorNormalCyan.GetColorFromHex();
            butCyanBright.Rgba = OptionManager.Options.SSHTerminalColorBrightCyan.GetColorFromHex();
            butWhiteNormal.Rgba = OptionManager.Options.SSHTerminalColorNormalWhite.GetColorFromHex();
            butWhiteBright.Rgba = OptionManager.Options.SSHTerminalColorBrightWhite.GetColorFromHex();

            // font
            var fontDesc = FontDescription.FromString(OptionManager.Options.Terminal.Font);
            // Pango stores sizes in units of 1/1024 point. The stored height is capped at 72
            // before scaling: a height of 12 gives 12 × 1024 = 12288, and a height of 96 is cut to
            // 72, giving 73728.
            fontDesc.Size = (int)(Math.Min(OptionManager.Options.Terminal.FontHeight, 72) * Pango.Scale.PangoScale);
            butFont.FontDesc = fontDesc;

            // The four option strings are combined into one SshAlgorithms object for the panel.
            // Save splits the panel's selection back into the same four strings.
            SshAlgorithms sshAlgorithms = DaldevelTerminalManager.SshAlgorithmList(OptionManager.OptionSensitive.SshAlgorithmCipherString, OptionManager.OptionSensitive.SshAlgorithmHostKeyString, OptionManager.OptionSensitive.SshAlgorithmKexString, OptionManager.OptionSensitive.SshAlgorithmMacString);
            terminalAlgorithmSupportPanel.LoadSshAlgorithms(sshAlgorithms);
        }

        /// <summary>
        /// Copies every widget back into the options and always returns true. Combos with no active
        /// row keep their current option value, because that value is passed to GetComboValue as
        /// the fallback.
        /// </summary>
        public bool Save()
        {
            OptionManager.Options.Terminal.LogPath = txtLogPath.Text;
            // The ListStore column index is 1 for every combo here. Passing the current option as
            // the default means a combo with no selection leaves the setting unchanged.
            OptionManager.Options.Terminal.ResetScrollOnDisplay = this.GetComboValue(cbResetScrollOnDisplay, 1, OptionManager.Options.Terminal.ResetScrollOnDisplay);
            OptionManager.Options.Terminal.InteractiveAuthOnTerminal = this.GetComboValue(cbInteractiveAuthentication, 1, OptionManager.Options.Terminal.InteractiveAuthOnTerminal);
            OptionManager.Options.Terminal.AntialiasText = this.GetComboValue(cbAntialiasText, 1, OptionManager.Options.Terminal.AntialiasText);
            OptionManager.Options.TerminalCopyMode = this.GetComboValue(cbCopyMode, 1, OptionManager.Options.TerminalCopyMode);
            OptionManager.Options.Terminal.CopyTextToClipboardOnSelection = this.GetComboValue(cbAutoClipboard, 1, OptionManager.Options.Terminal.CopyTextToClipboardOnSelection);
            OptionManager.Options.Terminal.LogOverwriteMode = this.GetComboValue(cbLogOverwriteMode, 1, OptionManager.Options.Terminal.LogOverwriteMode);
            OptionManager.Options.Terminal.DisableKeypadMode = this.GetComboValue(cbDisableKeypadMode, 1, OptionManager.Options.Terminal.DisableKeypadMode);
            OptionManager.Options.Terminal.KeypadMode = this.GetComboValue(cbInitialKeypadMode, 1, OptionManager.Options.Terminal.KeypadMode);
            OptionManager.Options.Terminal.BackspaceKeyMode = this.GetComboValue(cbBackspaceKeyMode, 1, OptionManager.Options.Terminal.BackspaceKeyMode);
            OptionManager.Options.Terminal.ForceScrollHistory = this.GetComboValue(cbForceScrollHistory, 1, OptionManager.Options.Terminal.ForceScrollHistory);
            OptionManager.Options.Terminal.CursorType = this.GetComboValue(cbCursorType, 1, OptionManager.Options.Terminal.CursorType);
            OptionManager.Options.Terminal.CursorBlink = this.GetComboValue(cbCursorBlink, 1, OptionManager.Options.Terminal.CursorBlink);

            // Unlike the combos above, this one does not fall back to the stored value through
            // GetComboValue. It takes its result from GetSelectedValue with -1 as the argument.
            OptionManager.Options.Terminal.DisconnectAction = cbDisconnectAction.GetSelectedValue<TerminalDisconnectAction>(-1);

            // Checked saves Default rather than True, pairing with the load rule in the
            // constructor. For example, a stored True loads as checked and is then saved as
            // Default.
            OptionManager.Options.Terminal.WarnOnMultilinePaste = chkWarnOnMultilinePaste.Active ? DefaultBoolean.Default : DefaultBoolean.False;

            // colors tab
            OptionManager.Options.SSHTerminalColorDefaultForeground = butForeground.Rgba.ToHexColor();
            // The colors are written back in the same order and to the same options they were
            // loaded from, each as a hex string from ToHexColor.
            OptionManager.Options.SSHTerminalColorDefaultBackground = butBackground.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorCursorBackground = butCursor.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorCursorForeground = butCursorText.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorNormalBlack = butBlackNormal.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorBrightBlack = butBlackBright.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorNormalRed = butRedNormal.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorBrightRed = butRedBright.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorNormalGreen = butGreenNormal.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorBrightGreen = butGreenBright.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorNormalYellow = butYellowNormal.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorBrightYellow = butYellowBright.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorNormalBlue = butBlueNormal.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorBrightBlue = butBlueBright.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorNormalMagenta = butMagentaNormal.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorBrightMagenta = butMagentaBright.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorNormalCyan = butCyanNormal.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorBrightCyan = butCyanBright.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorNormalWhite = butWhiteNormal.Rgba.ToHexColor();
            OptionManager.Options.SSHTerminalColorBrightWhite = butWhiteBright.Rgba.ToHexColor();

            // font
            FontDescription fontDesc = butFont.FontDesc;
            // The font description's text is the family followed by the size, for example
            // "Monospace 11". After Trim, cutting at the last space keeps the whole family even
            // when it contains spaces: "DejaVu Sans Mono 11" becomes "DejaVu Sans Mono".
            string font = fontDesc.ToString().Trim();
            OptionManager.Options.Terminal.Font = font.Substring(0, font.LastIndexOf(' '));
            // This converts Pango units back to whole points, with the cast truncating before the
            // cap of 72. For example, 11264 / 1024 gives 11, and 10.5 points (10752) becomes 10.
            OptionManager.Options.Terminal.FontHeight = Math.Min((int)(fontDesc.Size / Pango.Scale.PangoScale), 72);

            SshAlgorithms algorithmList = terminalAlgorithmSupportPanel.SaveSshAlgorithms();
            // A freshly constructed SshAlgorithms serves as the reference list. Each
            // SshAlgorithmString call receives the user's list and the default list of the same
            // category: cipher, host key, kex or MAC.
            SshAlgorithms defaultList = new SshAlgorithms();
            OptionManager.OptionSensitive.SshAlgorithmCipherString = DaldevelTerminalManager.SshAlgorithmString(algorithmList.GetCipherList(), defaultList.GetCipherList());
            OptionManager.OptionSensitive.SshAlgorithmHostKeyString = DaldevelTerminalManager.SshAlgorithmString(algorithmList.GetHostKeyList(), defaultList.GetHostKeyList());
            OptionManager.OptionSensitive.SshAlgorithmKexString = DaldevelTerminalManager.SshAlgorithmString(algorithmList.GetKexList(), defaultList.GetKexList());
            OptionManager.OptionSensitive.SshAlgorithmMacString = DaldevelTerminalManager.SshAlgorithmString(algorithmList.GetMacList(), defaultList.GetMacList());
            return true;
        }

        /// <summary>
        /// Reads the value in the given column of the combo's active row. It returns defaultValue
        /// when no row is active or when the stored value is null.
        /// </summary>
        private T GetComboValue<T>(ComboBox cb, int column, T defaultValue)
        {
            var comboBox = cb.Model as ListStore;
            // No active row, for example a combo where nothing was ever selected, returns the
            // caller's fallback.
            if (!cb.GetActiveIter(out TreeIter term))
            {
                return defaultValue;
            }

            // The model is read as a ListStore, so the value comes from the row that term points
            // at. A null value also falls back to defaultValue.
            T result = (T)comboBox?.GetValue(term, column);
            return result == null ? defaultValue : result;
        }

        /// <summary>
        /// Opens a folder picker, passing the current log path text as the second argument, and
        /// writes the chosen folder into the text box.
        /// </summary>
        private void OnBrowseLogPath(object sender, EventArgs args)
        {
            UIManager.ShowSelectFolder(folder =>
            {
                // An empty or whitespace-only result leaves the existing path text as it was.
                if (!string.IsNullOrWhiteSpace(folder))
                {
                    this.txtLogPath.Text = folder;
                }
            }, this.txtLogPath.Text);
        }

        /// <summary>
        /// Resets only the twenty color buttons to fixed hex values and leaves the font, combos,
        /// log path and algorithms untouched. The options keep their old colors until Save runs.
        /// </summary>
        private void OnRestoreDefaults(object sender, EventArgs args)
        {
            butForeground.Rgba = "#FFFFFF".GetColorFromHex();
            butBackground.Rgba = "#000000".GetColorFromHex();
            butCursor.Rgba = "#FFFFFF".GetColorFromHex();
            butCursorText.Rgba = "#000000".GetColorFromHex();
            butBlackNormal.Rgba = "#000000".GetColorFromHex();
            butBlackBright.Rgba = "#555555".GetColorFromHex();
            butRedNormal.Rgba = "#FF0000".GetColorFromHex();
            butRedBright.Rgba = "#FC3B44".GetColorFromHex();
            butGreenNormal.Rgba = "#00FF00".GetColorFromHex();
            butGreenBright.Rgba = "#4DFF44".GetColorFromHex();
            butYellowNormal.Rgba = "#ADB006".GetColorFromHex();
            butYellowBright.Rgba = "#FFFFAD".GetColorFromHex();
            butBlueNormal.Rgba = "#2828FF".GetColorFromHex();
            butBlueBright.Rgba = "#ADAAFF".GetColorFromHex();
            butMagentaNormal.Rgba = "#AA00AD".GetColorFromHex();
            butMagentaBright.Rgba = "#FC2BFF".GetColorFromHex();
            butCyanNormal.Rgba = "#16AFAD".GetColorFromHex();
            butCyanBright.Rgba = "#AFFFFF".GetColorFromHex();
            butWhiteNormal.Rgba = "#ADADAD".GetColorFromHex();
            butWhiteBright.Rgba = "#FFFFFF".GetColorFromHex();
        }

        /// <summary>
        /// Loads a fresh SshAlgorithms into the panel, which is the same kind of object Save
        /// compares against as the default list. The stored algorithm strings change only when Save
        /// runs.
        /// </summary>
        private void OnResetDefaultAlgorithms(object sender, EventArgs args)
        {
            terminalAlgorithmSupportPanel.LoadSshAlgorithms(new SshAlgorithms());
        }
    }
}
