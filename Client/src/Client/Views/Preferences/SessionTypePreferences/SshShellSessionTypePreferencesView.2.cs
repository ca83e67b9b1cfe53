/*
 * Shows and edits the terminal preferences page: font, log path, behaviour combos, the 20-entry
 * colour palette, the smart-card PKCS library and the allowed SSH algorithms. The constructor
 * copies the current values from OptionManager.Options and OptionManager.OptionSensitive into the
 * widgets. Save copies the widget values back into the same properties. The two reset handlers
 * change only the widgets, so their effect reaches the options only when Save runs afterwards.
 * Combo values go through WidgetUtils.PopulateLocalized on load and through GetComboValue on save,
 * and both sides must agree on the model column that holds the value.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using RDUIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using TerminalLogOverwriteMode = Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode;

namespace Client.Views.Preferences.SessionTypePreferences
{
    public class SshShellSessionTypePreferencesView : BasePreferencesView, ISettingPage
    {
        #region Widgets

#pragma warning disable 649
        /// <summary>
        /// The [UI] fields are filled by builder.Autoconnect, which matches them by name against
        /// objects in the builder definition; nothing assigns them in C#, which is why warning 649
        /// is suppressed around this block.
        /// </summary>
        [UI] private readonly Gtk.FontButton butFont;
        [UI] private readonly Gtk.Entry txtLogPath;
        
        [UI] private readonly Gtk.ComboBox cbBackspaceKeyMode;
        [UI] private readonly Gtk.ComboBox cbAntialiasText;
        [UI] private readonly Gtk.ComboBox cbCopyMode;
        [UI] private readonly Gtk.ComboBox cbAutoClipboard;
        /// <summary>
        /// Has no value of its own; it only carries the tooltip that explains the clipboard
        /// behaviour, set in the constructor.
        /// </summary>
        [UI] private readonly Gtk.Image imgClipboardInfo;
        
        [UI] private readonly Gtk.ComboBox cbDisableKeypadMode;
        [UI] private readonly Gtk.ComboBox cbInitialKeypadMode;
        [UI] private readonly Gtk.ComboBox cbInteractiveAuthentication;
        [UI] private readonly Gtk.ComboBox cbLogOverwriteMode;
        [UI] private readonly Gtk.ComboBox cbResetScrollOnDisplay;
        [UI] private readonly Gtk.ComboBox cbForceScrollHistory;

        [UI] private readonly Gtk.ComboBox cbCursorType;
        [UI] private readonly Gtk.ComboBox cbCursorBlink;

        [UI] private readonly Gtk.CheckButton chkWarnOnMultilinePaste;

        [UI] private readonly Gtk.ColorButton butForeground;
        [UI] private readonly Gtk.ColorButton butBackground;
        [UI] private readonly Gtk.ColorButton butCursor;
        [UI] private readonly Gtk.ColorButton butCursorText;
        [UI] private readonly Gtk.ColorButton butBlackNormal;
        [UI] private readonly Gtk.ColorButton butBlackBright;
        [UI] private readonly Gtk.ColorButton butRedNormal;
        [UI] private readonly Gtk.ColorButton butRedBright;
        [UI] private readonly Gtk.ColorButton butGreenNormal;
        [UI] private readonly Gtk.ColorButton butGreenBright;
        [UI] private readonly Gtk.ColorButton butYellowNormal;
        [UI] private readonly Gtk.ColorButton butYellowBright;
        [UI] private readonly Gtk.ColorButton butBlueNormal;
        [UI] private readonly Gtk.ColorButton butBlueBright;
        [UI] private readonly Gtk.ColorButton butMagentaNormal;
        [UI] private readonly Gtk.ColorButton butMagentaBright;
        [UI] private readonly Gtk.ColorButton butCyanNormal;
        [UI] private readonly Gtk.ColorButton butCyanBright;
        [UI] private readonly Gtk.ColorButton butWhiteNormal;
        [UI] private readonly Gtk.ColorButton butWhiteBright;

        [UI] private readonly Gtk.FileChooserButton butPKCSLibPath;

        /// <summary>
        /// An empty container from the builder; the constructor places the algorithm panel inside
        /// it, because that panel is built in code.
        /// </summary>
        [UI] private readonly Gtk.Box boxTerminalAlgorithm;
        
#pragma warning restore 649

        private readonly TerminalAlgorithmSupportView terminalAlgorithmSupportPanel;

        #endregion
        
        /// <summary>
        /// Builds a fresh Gtk.Builder and hands it to the private constructor, which both takes the
        /// root widget from it and autoconnects this instance to it.
        /// </summary>
        public SshShellSessionTypePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The root object named "SshShellSessionTypePreferencesView" becomes the base view's
        /// widget; Autoconnect must run before any field below is used, or every widget reference
        /// is still null.
        /// </summary>
        SshShellSessionTypePreferencesView(Gtk.Builder builder) : base(builder.GetRawOwnedObject("SshShellSessionTypePreferencesView"))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);

            // Name and Title identify this page to the preferences host; Title is a localized
            // resource string.
            Name = "SshShell";
            Title = RDUIResources.lblTerminal;

            terminalAlgorithmSupportPanel = new TerminalAlgorithmSupportView();
            boxTerminalAlgorithm.Add(terminalAlgorithmSupportPanel);

            butFont.Title = RDUIResources.gbTerminalFontSettings;
                        
            imgClipboardInfo.TooltipText = Daldevel.RemoteDesktopManager.Properties.MsgResources.SelectedTextWillBeCopiedToTheClipboardAsWellAsThePrimarySelection;

            txtLogPath.Text = OptionManager.Options.Terminal.LogPath;

            // Each combo is filled with the localized values of its enum, and the lambda picks the
            // row matching the current option. Some calls also pass an array of values, whose
            // handling belongs to WidgetUtils.
            WidgetUtils.PopulateLocalized<DefaultBoolean>(cbResetScrollOnDisplay, value => value == OptionManager.Options.Terminal.ResetScrollOnDisplay);
            WidgetUtils.PopulateLocalized<DefaultBoolean>(cbInteractiveAuthentication, value => value == OptionManager.Options.Terminal.InteractiveAuthOnTerminal);
            WidgetUtils.PopulateLocalized(cbAntialiasText, value => value == OptionManager.Options.Terminal.AntialiasText, new[] { DefaultBoolean.Default });
            WidgetUtils.PopulateLocalized<TerminalCopyMode>(cbCopyMode, value => value == OptionManager.Options.TerminalCopyMode);
            WidgetUtils.PopulateLocalized(cbAutoClipboard, value => value == OptionManager.Options.Terminal.CopyTextToClipboardOnSelection, new[] { DefaultBoolean.Default });
            WidgetUtils.PopulateLocalized(cbLogOverwriteMode, value => value == OptionManager.Options.Terminal.LogOverwriteMode, new[] { TerminalLogOverwriteMode.Overwrite });
            WidgetUtils.PopulateLocalized<DefaultBoolean>(cbDisableKeypadMode, value => value == OptionManager.Options.Terminal.DisableKeypadMode);
            WidgetUtils.PopulateLocalized<TerminalKeypadMode>(cbInitialKeypadMode, value => value == OptionManager.Options.Terminal.KeypadMode);
            WidgetUtils.PopulateLocalized<TerminalBackspaceKeyMode>(cbBackspaceKeyMode, value => value == OptionManager.Options.Terminal.BackspaceKeyMode);
            WidgetUtils.PopulateLocalized(cbCursorType, value => value == OptionManager.Options.Terminal.CursorType, new[] { TerminalCursorType.Block });
            WidgetUtils.PopulateLocalized(cbCursorBlink, value => value == OptionManager.Options.Terminal.CursorBlink, new[] { TerminalCursorBlink.Default });
            WidgetUtils.PopulateLocalized(cbForceScrollHistory, value => value == OptionManager.Options.Terminal.ForceScrollHistory, new[] { DefaultBoolean.Default });

            // The check box is ticked for any stored value except False, so both Default and True
            // show as ticked.
            chkWarnOnMultilinePaste.Active = OptionManager.Options.Terminal.WarnOnMultilinePaste != DefaultBoolean.False;

            // Each colour option is a hex string converted by GetColorFromHex; Save writes it back
            // with ToHexColor, so the two lists of 20 entries must stay paired.
            butForeground.Rgba = OptionManager.Options.SSHTerminalColorDefaultForeground.GetColorFromHex();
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

            // With no stored font name the button keeps whatever font the builder gave it; Save
            // will then write that font and its size.
            if (!string.IsNullOrEmpty(OptionManager.Options.Terminal.Font))
            {
                // The stored height is cut down by digit count: five or more digits keep the first
                // two, exactly four keep the first one, fewer than four are kept whole. For
                // example, 12288 gives "12", 9216 gives "9" and 11 stays "11".
                var fontHeightTemp = OptionManager.Options.Terminal.FontHeight.ToString();
                if (fontHeightTemp.Length >= 5)
                {
                    fontHeightTemp = fontHeightTemp.Substring(0, 2);
                }
                else if (fontHeightTemp.Length == 4)
                {
                    fontHeightTemp = fontHeightTemp.Substring(0, 1);
                }

                var fontTemp = OptionManager.Options.Terminal.Font;
                // The size is appended only when the font string does not already contain that
                // text, so "Monospace 12" with height "12" is left as is, while "Monospace"
                // becomes "Monospace 12".
                if (!fontTemp.Contains(fontHeightTemp))
                {
                    fontTemp += " " + fontHeightTemp;
                }

                butFont.Font = fontTemp;
            }

            // The stored Linux library path preselects the file; a new FileFilter is then built
            // with one "*.ext" pattern per entry in FilterConsts.LINUX_LIBRARY_FILTER.
            butPKCSLibPath.SetFilename(OptionManager.Options.Terminal.SmartCardPKCSProviderLibNameLinux);
            butPKCSLibPath.Filter = new Gtk.FileFilter();
            foreach (var filter in FilterConsts.LINUX_LIBRARY_FILTER)
            {
                butPKCSLibPath.Filter.AddPattern("*."+filter);
            }

            // The four stored algorithm strings (cipher, host key, key exchange, MAC) are turned
            // into one algorithm object by DaldevelTerminalManager and shown in the panel; Save
            // reverses this with SshAlgorithmString.
            var sshAlgorithms = DaldevelTerminalManager.SshAlgorithmList(
                                                    OptionManager.OptionSensitive.SshAlgorithmCipherString,
                                                    OptionManager.OptionSensitive.SshAlgorithmHostKeyString,
                                                    OptionManager.OptionSensitive.SshAlgorithmKexString,
                                                    OptionManager.OptionSensitive.SshAlgorithmMacString
                                                );

            terminalAlgorithmSupportPanel.LoadSshAlgorithms(sshAlgorithms);
        }

        /// <summary>
        /// Writes every widget back into the options, whether or not the user changed it, and
        /// returns true unconditionally. Each combo passes its current option as the fallback, so a
        /// combo with no active row leaves that option unchanged.
        /// </summary>
        public bool Save()
        {
            OptionManager.Options.Terminal.LogPath = txtLogPath.Text;
            OptionManager.Options.Terminal.ResetScrollOnDisplay = GetComboValue(cbResetScrollOnDisplay, 1, OptionManager.Options.Terminal.ResetScrollOnDisplay);
            OptionManager.Options.Terminal.InteractiveAuthOnTerminal = GetComboValue(cbInteractiveAuthentication, 1, OptionManager.Options.Terminal.InteractiveAuthOnTerminal);
            OptionManager.Options.Terminal.AntialiasText = GetComboValue(cbAntialiasText, 1, OptionManager.Options.Terminal.AntialiasText);
            OptionManager.Options.TerminalCopyMode = GetComboValue(cbCopyMode, 1, OptionManager.Options.TerminalCopyMode);
            OptionManager.Options.Terminal.CopyTextToClipboardOnSelection = GetComboValue(cbAutoClipboard, 1, OptionManager.Options.Terminal.CopyTextToClipboardOnSelection);
            OptionManager.Options.Terminal.LogOverwriteMode = GetComboValue(cbLogOverwriteMode, 1, OptionManager.Options.Terminal.LogOverwriteMode);
            OptionManager.Options.Terminal.DisableKeypadMode = GetComboValue(cbDisableKeypadMode, 1, OptionManager.Options.Terminal.DisableKeypadMode);
            OptionManager.Options.Terminal.KeypadMode = GetComboValue(cbInitialKeypadMode, 1, OptionManager.Options.Terminal.KeypadMode);
            OptionManager.Options.Terminal.BackspaceKeyMode = GetComboValue(cbBackspaceKeyMode, 1, OptionManager.Options.Terminal.BackspaceKeyMode);
            OptionManager.Options.Terminal.ForceScrollHistory = GetComboValue(cbForceScrollHistory, 1, OptionManager.Options.Terminal.ForceScrollHistory);
            OptionManager.Options.Terminal.CursorType = GetComboValue(cbCursorType, 1, OptionManager.Options.Terminal.CursorType);
            OptionManager.Options.Terminal.CursorBlink = GetComboValue(cbCursorBlink, 1, OptionManager.Options.Terminal.CursorBlink);

            // Ticked saves Default and unticked saves False, so a stored True is written back as
            // Default after the next save.
            OptionManager.Options.Terminal.WarnOnMultilinePaste = chkWarnOnMultilinePaste.Active ? DefaultBoolean.Default : DefaultBoolean.False;

            OptionManager.Options.SSHTerminalColorDefaultForeground = butForeground.Rgba.ToHexColor();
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

            // The size is taken before the font string; the font string usually includes the size,
            // and the constructor checks for this before appending the height again.
            OptionManager.Options.Terminal.FontHeight = butFont.FontSize;
            OptionManager.Options.Terminal.Font = butFont.Font;
            OptionManager.Options.Terminal.SmartCardPKCSProviderLibNameLinux = butPKCSLibPath.Filename;

            // The selection from the panel is compared with a freshly built SshAlgorithms, the
            // same default that OnResetDefaultAlgorithms loads. Each of the four lists is turned
            // into the string kept in OptionSensitive.
            var sshAlgorithms = terminalAlgorithmSupportPanel.SaveSshAlgorithms();
            var sshAlgorithmDefault = new SshAlgorithms();

            OptionManager.OptionSensitive.SshAlgorithmCipherString = DaldevelTerminalManager.SshAlgorithmString(sshAlgorithms.GetCipherList(), sshAlgorithmDefault.GetCipherList());
            OptionManager.OptionSensitive.SshAlgorithmHostKeyString = DaldevelTerminalManager.SshAlgorithmString(sshAlgorithms.GetHostKeyList(), sshAlgorithmDefault.GetHostKeyList());
            OptionManager.OptionSensitive.SshAlgorithmKexString = DaldevelTerminalManager.SshAlgorithmString(sshAlgorithms.GetKexList(), sshAlgorithmDefault.GetKexList());
            OptionManager.OptionSensitive.SshAlgorithmMacString = DaldevelTerminalManager.SshAlgorithmString(sshAlgorithms.GetMacList(), sshAlgorithmDefault.GetMacList());
            return true;
        }

        /// <summary>
        /// Returns the value in the given column of the active row. With no active row it returns
        /// defaultValue. Every caller in Save passes column 1, so the combos must be filled with
        /// the value in that column.
        /// </summary>
        private T GetComboValue<T>(Gtk.ComboBox cb, int column, T defaultValue)
        {
            if (!cb.GetActiveIter(out var iter))
            {
                return defaultValue;
            }
            
            // A model that is not a Gtk.ListStore gives null here, and a null result also falls
            // back to defaultValue.
            T value = (T)(cb.Model as Gtk.ListStore)?.GetValue(iter, column);
            return value ?? defaultValue;
        }

        /// <summary>
        /// Opens a folder picker starting at the current log path. A null, empty or whitespace
        /// result, such as a cancelled dialog, leaves the text box as it was.
        /// </summary>
        private void OnBrowseLogPath(object sender, EventArgs args)
        {
            UIManager.ShowSelectFolder(delegate (string folder)
            {
                if (!string.IsNullOrWhiteSpace(folder))
                {
                    txtLogPath.Text = folder;
                }
            }, txtLogPath.Text);
        }

        /// <summary>
        /// Sets only the 20 colour buttons to fixed hex values; font, combos and algorithms are
        /// untouched. Nothing reaches OptionManager until Save runs.
        /// </summary>
        void OnRestoreDefaults(object sender, EventArgs args)
        {
            butForeground.Rgba = "#FFFFFF".GetColorFromHex();
            butBackground.Rgba= "#000000".GetColorFromHex();
            butCursor.Rgba = "#FFFFFF".GetColorFromHex();
            butCursorText.Rgba = "#000000".GetColorFromHex();
            butBlackNormal.Rgba = "#000000".GetColorFromHex();
            butBlackBright.Rgba = "#555555".GetColorFromHex();
            butRedNormal.Rgba = "#FF0000".GetColorFromHex();
            butRedBright.Rgba = "#FC3B44".GetColorFromHex();
            butGreenNormal.Rgba= "#00FF00".GetColorFromHex();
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
        /// Shows a default-constructed SshAlgorithms in the panel. Save compares against the same
        /// default, so after a reset each stored string is built from a list equal to its baseline.
        /// </summary>
        private void OnResetDefaultAlgorithms(object sender, EventArgs args)
        {
            terminalAlgorithmSupportPanel.LoadSshAlgorithms(new SshAlgorithms());
        }
    }
}
