/*
 * Builds the terminal tab of an SSH shell connection's settings, copying a connection's Terminal
 * values into GTK widgets and writing the edited widget values back. The constructor calls
 * LoadSettings once, which fills each combo box, check box, spin button, entry and color button
 * from connection.Terminal and from the global OptionManager options. SaveInConnection later reads
 * the same widgets back into a Connection, using the Current* properties for most combos and
 * direct active-row lookups for the rest. The remaining handlers only toggle visibility or
 * sensitivity, reset the custom palette, or open file and folder pickers, and none of them writes
 * to the connection.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;
using System.Web;
using Cairo;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    /// <summary>
    /// Holds two parallel sets of color buttons: one set shows the global default palette and the
    /// other ("Custom") holds this connection's own palette, which is the only set saved.
    /// </summary>
    public class SshShellConnectionSettingsTerminalView : BaseSshShellConnectionSettingsView
    {
        #region Constants
        /// <summary>
        /// Column of each ListStore row that holds the enum value; the getters and SaveInConnection
        /// cast the object read from this column straight to the matching enum type.
        /// </summary>
        private const int COMBOBOX_INDEX_VALUE = 1;
        /// <summary>
        /// Column of the font mode combo's model that holds the TerminalFontMode value read by
        /// CurrentFontMode.
        /// </summary>
        private const int COMBO_FONT_MODE_VALUE_INDEX = 1;
        #endregion

        #region Gtk Widgets
        /// <summary>
        /// Backing models for the enum combo boxes below; a row's value sits in column
        /// COMBOBOX_INDEX_VALUE.
        /// </summary>
        [UI] readonly ListStore storeEncoding;
        [UI] readonly ListStore storeAutoWrap;
        [UI] readonly ListStore storeLocalEcho;
        [UI] readonly ListStore storeInitialKeypadMode;
        [UI] readonly ListStore storeDisableApplicationKeypadMode;
        [UI] readonly ListStore storeCursorType;
        [UI] readonly ListStore storeCursorBlink;
        [UI] readonly ListStore resetScrollOnDisplayStore;

        /// <summary>
        /// Each of these combos is paired with the store of the same topic; a getter or
        /// SaveInConnection reads the active row from the paired store, not from the combo's Model.
        /// </summary>
        [UI] readonly ComboBox cbEncoding;
        [UI] readonly ComboBox cbAutoWrap;
        [UI] readonly ComboBox cbLocalEcho;
        [UI] readonly ComboBox cbInitialKeypadMode;
        [UI] readonly ComboBox cbDisableApplicationKeypadMode;
        [UI] readonly ComboBox cbCursorType;
        [UI] readonly ComboBox cbCursorBlink;
        [UI] readonly ComboBox cbResetScrollOnDisplay;

        [UI] readonly SpinButton spinMaxScrollbackLines;
        [UI] readonly CheckButton chkForceNonDestructiveBackspace;
        [UI] readonly CheckButton chkImplicitCarriageReturnInLinefeed;
        [UI] readonly CheckButton chkImplicitLinefeedInCarriageReturn;
        [UI] readonly CheckButton chkOverrideTerminalType;
        [UI] readonly Entry txtPasswordString;
        [UI] readonly Entry txtOverrideTerminalType;
        [UI] readonly Entry txtDoubleClickDelimiters;
        [UI] readonly FontButton butFont;
        [UI] readonly Stack stkColors;
        [UI] readonly ComboBox cbColors;
        [UI] readonly ComboBox cbFontMode;
        [UI] readonly ListStore colorsStore;
        [UI] readonly ScrolledWindow scrollFont;

        [UI] readonly Entry txtAnswerback;
        [UI] readonly ComboBox cbEnableRemoteMonitoring;
        [UI] readonly ListStore storeEnableRemoteMonitoring;
        [UI] readonly SpinButton sbRemoteMonitoringInterval;
        [UI] readonly Entry txtRemoteCommand;
        [UI] readonly ComboBox cbBellBehavior;
        [UI] readonly ListStore storeBellBehavior;
        [UI] readonly ComboBox cbCompression;
        [UI] readonly ListStore storeCompression;
        [UI] readonly CheckButton chkAutomaticallyOpenFileTransferTab;
        [UI] readonly CheckButton chkStartMinimized;
        [UI] readonly CheckButton chkShowFilesInTreeView;
        [UI] readonly CheckButton chkShowHiddenFiles;
        [UI] readonly CheckButton chkLogToFile;
        [UI] readonly Entry txtLogFilePath;
        [UI] readonly Button butLogFilePath;
        [UI] readonly SpinButton sbVerbose;
        [UI] readonly Entry txtDirectory;
        [UI] readonly Entry txtStartingLocation;
        [UI] readonly Entry txtZmodemDownloadDirectory;

        /// <summary>
        /// Filled from the global OptionManager SSH terminal colors in LoadSettings and never read
        /// in SaveInConnection, so edits to these buttons are not stored in the connection.
        /// </summary>
        [UI] readonly ColorButton butForeground;
        [UI] readonly ColorButton butBackground;
        [UI] readonly ColorButton butCursor;
        [UI] readonly ColorButton butCursorText;

        [UI] readonly ColorButton butBlackNormal;
        [UI] readonly ColorButton butBlackBright;
        [UI] readonly ColorButton butRedNormal;
        [UI] readonly ColorButton butRedBright;
        [UI] readonly ColorButton butGreenNormal;
        [UI] readonly ColorButton butGreenBright;
        [UI] readonly ColorButton butYellowNormal;
        [UI] readonly ColorButton butYellowBright;
        [UI] readonly ColorButton butBlueNormal;
        [UI] readonly ColorButton butBlueBright;
        [UI] readonly ColorButton butMagentaNormal;
        [UI] readonly ColorButton butMagentaBright;
        [UI] readonly ColorButton butCyanNormal;
        [UI] readonly ColorButton butCyanBright;
        [UI] readonly ColorButton butWhiteNormal;
        [UI] readonly ColorButton butWhiteBright;

        /// <summary>
        /// The connection's own palette: loaded from connection.Terminal, reset by
        /// OnRestoreDefaults, and always written back on save whatever the color mode is.
        /// </summary>
        [UI] readonly ColorButton butForegroundCustom;
        [UI] readonly ColorButton butBackgroundCustom;
        [UI] readonly ColorButton butCursorCustom;
        [UI] readonly ColorButton butCursorTextCustom;

        [UI] readonly ColorButton butBlackNormalCustom;
        [UI] readonly ColorButton butBlackBrightCustom;
        [UI] readonly ColorButton butRedNormalCustom;
        [UI] readonly ColorButton butRedBrightCustom;
        [UI] readonly ColorButton butGreenNormalCustom;
        [UI] readonly ColorButton butGreenBrightCustom;
        [UI] readonly ColorButton butYellowNormalCustom;
        [UI] readonly ColorButton butYellowBrightCustom;
        [UI] readonly ColorButton butBlueNormalCustom;
        [UI] readonly ColorButton butBlueBrightCustom;
        [UI] readonly ColorButton butMagentaNormalCustom;
        [UI] readonly ColorButton butMagentaBrightCustom;
        [UI] readonly ColorButton butCyanNormalCustom;
        [UI] readonly ColorButton butCyanBrightCustom;
        [UI] readonly ColorButton butWhiteNormalCustom;
        [UI] readonly ColorButton butWhiteBrightCustom;
        #endregion

        /// <summary>
        /// LoadSettings runs after the base constructor, so every widget field it touches must
        /// already be set by then or the first assignment throws.
        /// </summary>
        public SshShellConnectionSettingsTerminalView(Connection connection, ConnectionEngine engine) : base(connection, engine)
        {
            this.LoadSettings(connection);
        }

        /// <summary>
        /// When no row is active, GetActiveIter returns false and the getter falls back to utf_8_wt
        /// instead of throwing; the getters below follow the same pattern, each with its own
        /// fallback.
        /// </summary>
        private TerminalEncoding CurrentEncoding
        {
            get
            {
                TreeIter iter;
                if (this.cbEncoding.GetActiveIter(out iter))
                {
                    return (TerminalEncoding)this.storeEncoding.GetValue(iter, COMBOBOX_INDEX_VALUE);
                }
                return TerminalEncoding.utf_8_wt;
            }
        }

        /// <summary>
        /// Falls back to WrapDoubleWidth when no row is selected.
        /// </summary>
        private TerminalAutoWrap CurrentAutoWrap
        {
            get
            {
                TreeIter iter;
                if (this.cbAutoWrap.GetActiveIter(out iter))
                {
                    return (TerminalAutoWrap)this.storeAutoWrap.GetValue(iter, COMBOBOX_INDEX_VALUE);
                }
                return TerminalAutoWrap.WrapDoubleWidth;
            }
        }

        /// <summary>
        /// Falls back to Never when no row is selected.
        /// </summary>
        private TerminalLocalEcho CurrentLocalEcho
        {
            get
            {
                TreeIter iter;
                if (this.cbLocalEcho.GetActiveIter(out iter))
                {
                    return (TerminalLocalEcho)this.storeLocalEcho.GetValue(iter, COMBOBOX_INDEX_VALUE);
                }
                return TerminalLocalEcho.Never;
            }
        }

        /// <summary>
        /// Falls back to Normal when no row is selected.
        /// </summary>
        private TerminalKeypadMode CurrentInitialKeypadMode
        {
            get
            {
                TreeIter iter;
                if (this.cbInitialKeypadMode.GetActiveIter(out iter))
                {
                    return (TerminalKeypadMode)this.storeInitialKeypadMode.GetValue(iter, COMBOBOX_INDEX_VALUE);
                }
                return TerminalKeypadMode.Normal;
            }
        }

        /// <summary>
        /// Falls back to Inherit, the DefaultBoolean value that defers to a wider setting, when no
        /// row is selected.
        /// </summary>
        private DefaultBoolean CurrentDisableApplicationKeypadMode
        {
            get
            {
                TreeIter iter;
                if (this.cbDisableApplicationKeypadMode.GetActiveIter(out iter))
                {
                    return (DefaultBoolean)this.storeDisableApplicationKeypadMode.GetValue(iter, COMBOBOX_INDEX_VALUE);
                }
                return DefaultBoolean.Inherit;
            }
        }

        /// <summary>
        /// Drives both OnColorModeChange and the Default-versus-custom stack page; falls back to
        /// Default when no row is selected.
        /// </summary>
        private TerminalColorMode CurrentColorMode
        {
            get
            {
                TreeIter iter;
                if (this.cbColors.GetActiveIter(out iter))
                {
                    return (TerminalColorMode)this.colorsStore.GetValue(iter, COMBOBOX_INDEX_VALUE);
                }
                return TerminalColorMode.Default;
            }
        }

        /// <summary>
        /// Reads through cbFontMode.Model rather than a named store field, using
        /// COMBO_FONT_MODE_VALUE_INDEX; falls back to Default when no row is active.
        /// </summary>
        private TerminalFontMode CurrentFontMode
        {
            get
            {
                TreeIter iter;
                if (this.cbFontMode.GetActiveIter(out iter))
                {
                    return (TerminalFontMode)this.cbFontMode.Model.GetValue(iter, COMBO_FONT_MODE_VALUE_INDEX);
                }
                return TerminalFontMode.Default;
            }
        }

        
        /// <summary>
        /// Copies every widget value into connection.Terminal and always returns true. Most fields
        /// are overwritten unconditionally, but CursorType, CursorBlink, ResetScrollOnDisplay and
        /// ColorMode are assigned only when their combo has an active row, so with no selection the
        /// connection keeps its earlier value rather than taking a getter fallback.
        /// </summary>
        public override bool SaveInConnection(Connection connection)
        {
            // The override flag and the name move together: when the box is unchecked the name is
            // cleared to empty, so a saved connection with UseDefaultOverrideTerminalName true
            // never carries a leftover name.
            connection.Terminal.UseDefaultOverrideTerminalName = !chkOverrideTerminalType.Active;
            connection.Terminal.OverrideTerminalName = chkOverrideTerminalType.Active ? txtOverrideTerminalType.Text : string.Empty;
            connection.Terminal.Encoding = this.CurrentEncoding;
            connection.Terminal.AutoWrap = this.CurrentAutoWrap;
            connection.Terminal.LocalEcho = this.CurrentLocalEcho;
            connection.Terminal.KeypadMode = this.CurrentInitialKeypadMode;
            connection.Terminal.DisableKeypadMode = this.CurrentDisableApplicationKeypadMode;
            connection.Terminal.ForceNonDestructiveBackspace = chkForceNonDestructiveBackspace.Active;
            connection.Terminal.ImplicitCRinLF = chkImplicitCarriageReturnInLinefeed.Active;
            connection.Terminal.ImplicitLFinCR = chkImplicitLinefeedInCarriageReturn.Active;
            // No fallback here: if cbCursorType has no active row, connection.Terminal.CursorType
            // is left untouched.
            TreeIter iter;
            if (this.cbCursorType.GetActiveIter(out iter))
            {
                connection.Terminal.CursorType = (TerminalCursorType)this.storeCursorType.GetValue(iter, COMBOBOX_INDEX_VALUE);
            }
            TreeIter cursorBlinkIter;
            if (this.cbCursorBlink.GetActiveIter(out cursorBlinkIter))
            {
                connection.Terminal.CursorBlink = (TerminalCursorBlink)this.storeCursorBlink.GetValue(cursorBlinkIter, COMBOBOX_INDEX_VALUE);
            }
            TreeIter resetScrollOnDisplayIter;
            if (this.cbResetScrollOnDisplay.GetActiveIter(out resetScrollOnDisplayIter))
            {
                connection.Terminal.ResetScrollOnDisplay = (DefaultBoolean)this.resetScrollOnDisplayStore.GetValue(resetScrollOnDisplayIter, COMBOBOX_INDEX_VALUE);
            }
            // ValueAsInt turns the spin button's double value into the int stored on the
            // connection.
            connection.Terminal.MaxScrollbackLines = this.spinMaxScrollbackLines.ValueAsInt;
            connection.Terminal.DoubleClickDelimiters = txtDoubleClickDelimiters.Text;
            connection.Terminal.ExpectedPasswordPrompt = txtPasswordString.Text;
            // Font, size and mode are saved even when the mode is not Custom, so switching back to
            // Custom later brings back the last chosen font.
            connection.Terminal.FontMode = this.CurrentFontMode;
            connection.Terminal.FontSize = this.butFont.FontSize;
            connection.Terminal.Font = this.butFont.Font;

            // Same lookup as CurrentColorMode, but with no fallback: an empty selection leaves
            // ColorMode as it was.
            TreeIter colorTreeIter;
            if (this.cbColors.GetActiveIter(out colorTreeIter))
            {
                connection.Terminal.ColorMode = (TerminalColorMode)this.colorsStore.GetValue(colorTreeIter, COMBOBOX_INDEX_VALUE);
            }

            // Custom colors are stored as hex strings through ToHexColor; LoadSettings turns them
            // back into RGBA with GetColorFromString, so the two must use formats the other
            // accepts.
            connection.Terminal.ColorDefaultForeground = this.butForegroundCustom.Rgba.ToHexColor();
            connection.Terminal.ColorDefaultBackground = this.butBackgroundCustom.Rgba.ToHexColor();
            connection.Terminal.ColorCursorColor = this.butCursorCustom.Rgba.ToHexColor();
            connection.Terminal.ColorCursorText = this.butCursorTextCustom.Rgba.ToHexColor();

            connection.Terminal.ColorANSIBlack = this.butBlackNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIBlackBold = this.butBlackBrightCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIRed = this.butRedNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIRedBold = this.butRedBrightCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIGreen = this.butGreenNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIGreenBold = this.butGreenBrightCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIYellow = this.butYellowNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIYellowBold = this.butYellowBrightCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIBlue = this.butBlueNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIBlueBold = this.butBlueBrightCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIMagenta = this.butMagentaNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIMagentaBold = this.butMagentaBrightCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSICyan = this.butCyanNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSICyanBold = this.butCyanBrightCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIWhite = this.butWhiteNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIWhiteBold = this.butWhiteBrightCustom.Rgba.ToHexColor();

            connection.Terminal.Answerback = txtAnswerback.Text;
            // These four combos use the GetSelectedValue helper instead of a store field and
            // COMBOBOX_INDEX_VALUE, and are filled in LoadSettings by the PopulateLocalized
            // overload that takes the current value.
            connection.Terminal.RemoteMonitoring = this.cbEnableRemoteMonitoring.GetSelectedValue<DefaultBoolean>();
            connection.Terminal.RemoteMonitoringInterval = sbRemoteMonitoringInterval.ValueAsInt;
            connection.Terminal.RemoteCommand = txtRemoteCommand.Text;
            connection.Terminal.BellMode = this.cbBellBehavior.GetSelectedValue<TerminalBellMode>();
            connection.Terminal.Compression = this.cbCompression.GetSelectedValue<DefaultBoolean>();
            // The "automatically open file transfer tab" box maps to UseSftpForFileTransfer, and
            // LoadSettings reads that same property back into it, so the pair round-trips.
            connection.Terminal.UseSftpForFileTransfer = chkAutomaticallyOpenFileTransferTab.Active;
            connection.Terminal.StartSFTPMinimized = chkStartMinimized.Active;
            connection.Terminal.ShowFilesInTreeView = chkShowFilesInTreeView.Active;
            connection.Terminal.ShowHiddenFiles = chkShowHiddenFiles.Active;
            connection.Terminal.LogToFileSFTP = chkLogToFile.Active;
            connection.Terminal.LogPathSFTP = txtLogFilePath.Text;
            connection.Terminal.VerboseSFTP = sbVerbose.ValueAsInt;
            connection.Terminal.SFTPStartingLocation = txtDirectory.Text;
            connection.Terminal.SFTPStartingSearchLocation = txtStartingLocation.Text;
            connection.Terminal.ZmodemDownloadDirectory = txtZmodemDownloadDirectory.Text;
            // No field is validated here, so the method reports success in every case.
            return true;
        }

        /// <summary>
        /// Parses a color string such as "#FFFFFF" into a Gdk RGBA for a ColorButton; the return
        /// value of Parse is not checked, and the RGBA it fills is returned either way.
        /// </summary>
        private static Gdk.RGBA GetColorFromString(string colorInformation)
        {
            RGBA rgba = new RGBA();
            rgba.Parse(colorInformation);
            return rgba;
        }

        /// <summary>
        /// Fills every widget from the connection; enum combos get their rows from
        /// PopulateLocalized, and the lambda compares each value with the stored one to choose the
        /// initial row.
        /// </summary>
        private void LoadSettings(Connection connection)
        {
            cbEncoding.PopulateLocalized<TerminalEncoding>(value => value == connection.Terminal.Encoding);
            cbAutoWrap.PopulateLocalized<TerminalAutoWrap>(value => value == connection.Terminal.AutoWrap);
            cbLocalEcho.PopulateLocalized<TerminalLocalEcho>(value => value == connection.Terminal.LocalEcho);
            cbInitialKeypadMode.PopulateLocalized<TerminalKeypadMode>(value => value == connection.Terminal.KeypadMode);
            cbDisableApplicationKeypadMode.PopulateLocalized<DefaultBoolean>(value => value == connection.Terminal.DisableKeypadMode);
            cbCursorType.PopulateLocalized<TerminalCursorType>(value => value == connection.Terminal.CursorType);
            cbCursorBlink.PopulateLocalized<TerminalCursorBlink>(value => value == connection.Terminal.CursorBlink);
            cbResetScrollOnDisplay.PopulateLocalized<DefaultBoolean>(value => value == connection.Terminal.ResetScrollOnDisplay);
            // Check boxes and spin buttons are set directly, with no combo lookup.
            chkForceNonDestructiveBackspace.Active = connection.Terminal.ForceNonDestructiveBackspace;
            chkImplicitCarriageReturnInLinefeed.Active = connection.Terminal.ImplicitCRinLF;
            chkImplicitLinefeedInCarriageReturn.Active = connection.Terminal.ImplicitLFinCR;
            this.spinMaxScrollbackLines.Value = connection.Terminal.MaxScrollbackLines;
            this.txtDoubleClickDelimiters.Text = connection.Terminal.DoubleClickDelimiters;
            this.txtPasswordString.Text = connection.Terminal.ExpectedPasswordPrompt;
            // An empty per-connection name falls back to the global option, so the entry never
            // starts blank while a global name exists. Saving writes the entry text back while the
            // box is checked, so that fallback name becomes the connection's own value.
            txtOverrideTerminalType.Text = string.IsNullOrEmpty(connection.Terminal.OverrideTerminalName)
                ? OptionManager.Options.Terminal.OverrideTerminalName
                : connection.Terminal.OverrideTerminalName;
            // The override box starts checked when the connection is not using the default name,
            // or when a per-connection name is present.
            chkOverrideTerminalType.Active = !connection.Terminal.UseDefaultOverrideTerminalName ||
                                              !string.IsNullOrEmpty(Connection.Terminal.OverrideTerminalName);
            cbFontMode.PopulateLocalized<TerminalFontMode>(value => value == connection.Terminal.FontMode);

            // The size is turned into text once; that text is both trimmed below and searched for
            // in the font string.
            string fontSize = connection.Terminal.FontSize.ToString();
            // Five or more characters keeps the first two, so "10.25" becomes "10" and "12.5" with
            // trailing digits becomes "12". Four characters keeps the whole-number part, so "9.75"
            // becomes "9" and "10.5" becomes "10".
            if (fontSize.Length >= 5)
            {
                fontSize = fontSize.Substring(0, 2);
            }
            else if (fontSize.Length == 4)
            {
                fontSize = ((int)connection.Terminal.FontSize).ToString();
            }

            // Example: font "Monospace" with size 12 (text "12") becomes "Monospace 12"; a saved
            // "Monospace 12" already contains "12" and is left as is. An empty font leaves butFont
            // with whatever font it already had.
            string font = connection.Terminal.Font;
            if (!string.IsNullOrEmpty(font))
            {
                if(!font.Contains(fontSize))
                    font += $" {fontSize}";
                this.butFont.Font = font;
            }

            // Colors
            this.cbColors.PopulateLocalized<TerminalColorMode>(value => value == connection.Terminal.ColorMode);
            // The reference palette comes from global options, not from the connection, so every
            // connection shows the same default colors.
            butForeground.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorDefaultForeground);
            butBackground.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorDefaultBackground);
            butCursor.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorCursorBackground);
            butCursorText.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorCursorForeground);
            butBlackNormal.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorNormalBlack);
            butBlackBright.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorBrightBlack);
            butRedNormal.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorNormalRed);
            butRedBright.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorBrightRed);
            butGreenNormal.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorNormalGreen);
            butGreenBright.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorBrightGreen);
            butYellowNormal.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorNormalYellow);
            butYellowBright.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorBrightYellow);
            butBlueNormal.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorNormalBlue);
            butBlueBright.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorBrightBlue);
            butMagentaNormal.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorNormalMagenta);
            butMagentaBright.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorBrightMagenta);
            butCyanNormal.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorNormalCyan);
            butCyanBright.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorBrightCyan);
            butWhiteNormal.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorNormalWhite);
            butWhiteBright.Rgba = GetColorFromString(OptionManager.Options.SSHTerminalColorBrightWhite);

            // The per-connection palette; each string is parsed by GetColorFromString.
            butForegroundCustom.Rgba = GetColorFromString(connection.Terminal.ColorDefaultForeground);
            butBackgroundCustom.Rgba = GetColorFromString(connection.Terminal.ColorDefaultBackground);
            butCursorCustom.Rgba = GetColorFromString(connection.Terminal.ColorCursorColor);
            butCursorTextCustom.Rgba = GetColorFromString(connection.Terminal.ColorCursorText);
            butBlackNormalCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSIBlack);
            butBlackBrightCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSIBlackBold);
            butRedNormalCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSIRed);
            butRedBrightCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSIRedBold);
            butGreenNormalCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSIGreen);
            butGreenBrightCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSIGreenBold);
            butYellowNormalCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSIYellow);
            butYellowBrightCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSIYellowBold);
            butBlueNormalCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSIBlue);
            butBlueBrightCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSIBlueBold);
            butMagentaNormalCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSIMagenta);
            butMagentaBrightCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSIMagentaBold);
            butCyanNormalCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSICyan);
            butCyanBrightCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSICyanBold);
            butWhiteNormalCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSIWhite);
            butWhiteBrightCustom.Rgba = GetColorFromString(connection.Terminal.ColorANSIWhiteBold);

            // SSH Options
            this.txtAnswerback.Text = connection.Terminal.Answerback;

            // Unlike the enum combos above, this overload takes the stored value itself rather
            // than a predicate.
            this.cbEnableRemoteMonitoring.PopulateLocalized<DefaultBoolean>(connection.Terminal.RemoteMonitoring);
            this.sbRemoteMonitoringInterval.Value = connection.Terminal.RemoteMonitoringInterval;

            this.txtRemoteCommand.Text = connection.Terminal.RemoteCommand;

            this.cbBellBehavior.PopulateLocalized<TerminalBellMode>(connection.Terminal.BellMode);

            this.cbCompression.PopulateLocalized<DefaultBoolean>(connection.Terminal.Compression);

            // The SFTP and file transfer widgets map one to one onto the properties
            // SaveInConnection writes back.
            this.chkAutomaticallyOpenFileTransferTab.Active = connection.Terminal.UseSftpForFileTransfer;
            this.chkStartMinimized.Active = connection.Terminal.StartSFTPMinimized;
            this.chkShowFilesInTreeView.Active = connection.Terminal.ShowFilesInTreeView;
            this.chkShowHiddenFiles.Active = connection.Terminal.ShowHiddenFiles;
            this.chkLogToFile.Active = connection.Terminal.LogToFileSFTP;
            this.txtLogFilePath.Text = connection.Terminal.LogPathSFTP;
            this.sbVerbose.Value = connection.Terminal.VerboseSFTP;
            this.txtDirectory.Text = connection.Terminal.SFTPStartingLocation;
            this.txtStartingLocation.Text = connection.Terminal.SFTPStartingSearchLocation;
            this.txtZmodemDownloadDirectory.Text = connection.Terminal.ZmodemDownloadDirectory;
        }

        /// <summary>
        /// The custom font area in scrollFont is visible only while the font mode is Custom, for
        /// example hidden again when Default is picked.
        /// </summary>
        private void OnFontModeChanged(object sender, EventArgs args)
        {
            scrollFont.Visible = this.CurrentFontMode == TerminalFontMode.Custom;
        }

        /// <summary>
        /// Switches the stack page by name: Default shows the "default" child with the global
        /// palette, and any other mode shows "custom". StackTransitionType.None makes the switch
        /// instant.
        /// </summary>
        private void OnColorModeChange(object sender, EventArgs args)
        {
            this.stkColors.SetVisibleChildFull(this.CurrentColorMode == TerminalColorMode.Default ? "default" : "custom",
                StackTransitionType.None);
        }

        /// <summary>
        /// Resets only the custom color buttons to fixed hex values; the connection itself does not
        /// change until SaveInConnection runs.
        /// </summary>
        private void OnRestoreDefaults(object sender, EventArgs args)
        {
            // The four cursor and text colors come first, followed by the sixteen normal and
            // bright ANSI colors in the same order that SaveInConnection writes them.
            butForegroundCustom.Rgba = GetColorFromString("#FFFFFF");
            butBackgroundCustom.Rgba = GetColorFromString("#000000");
            butCursorCustom.Rgba = GetColorFromString("#FFFFFF");
            butCursorTextCustom.Rgba = GetColorFromString("#000000");

            butBlackNormalCustom.Rgba = GetColorFromString("#000000");
            butBlackBrightCustom.Rgba = GetColorFromString("#555555");
            butRedNormalCustom.Rgba = GetColorFromString("#FF0000");
            butRedBrightCustom.Rgba = GetColorFromString("#FC3B44");
            butGreenNormalCustom.Rgba = GetColorFromString("#00FF00");
            butGreenBrightCustom.Rgba = GetColorFromString("#4DFF44");
            butYellowNormalCustom.Rgba = GetColorFromString("#ADB006");
            butYellowBrightCustom.Rgba = GetColorFromString("#FFFFAD");
            butBlueNormalCustom.Rgba = GetColorFromString("#2828FF");
            butBlueBrightCustom.Rgba = GetColorFromString("#ADAAFF");
            butMagentaNormalCustom.Rgba = GetColorFromString("#AA00AD");
            butMagentaBrightCustom.Rgba = GetColorFromString("#FC2BFF");
            butCyanNormalCustom.Rgba = GetColorFromString("#16AFAD");
            butCyanBrightCustom.Rgba = GetColorFromString("#AFFFFF");
            butWhiteNormalCustom.Rgba = GetColorFromString("#ADADAD");
            butWhiteBrightCustom.Rgba = GetColorFromString("#FFFFFF");
        }

        /// <summary>
        /// The interval spinner stays enabled for any value other than No, so both Yes and Inherit
        /// keep it editable.
        /// </summary>
        private void OnEnableRemoteMonitoringChange(object sender, EventArgs args)
        {
            this.sbRemoteMonitoringInterval.Sensitive = this.cbEnableRemoteMonitoring.GetSelectedValue<DefaultBoolean>() != DefaultBoolean.No;
            // When monitoring is set to No, the interval is reset to 1, so a later save stores 1
            // instead of the last typed value.
            if (!sbRemoteMonitoringInterval.Sensitive)
                sbRemoteMonitoringInterval.Value = 1;
        }

        /// <summary>
        /// The log path entry and its browse button share one sensitivity, taken from the
        /// log-to-file check box.
        /// </summary>
        private void OnLogToFileToggle(object sender, EventArgs args)
        {
            txtLogFilePath.Sensitive = butLogFilePath.Sensitive = chkLogToFile.Active;
        }

        /// <summary>
        /// Opens a file picker that uses the log filter and starts from the current path text.
        /// </summary>
        private void OnBrowseLogFilePath(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(
                FilterConsts.LOG_FILTER,
                false,
                (fileNames) =>
                {
                    // A cancelled or empty result leaves the entry unchanged; otherwise only the
                    // first returned name is used.
                    if (fileNames == null || fileNames.Length < 1 || string.IsNullOrEmpty(fileNames[0]))
                        return;
                    this.txtLogFilePath.Text = fileNames[0];
                },
                txtLogFilePath.Text);
        }

        /// <summary>
        /// Whatever folder value the callback receives replaces the download directory text; the
        /// current text is passed in as the starting folder.
        /// </summary>
        private void OnBrowseZmodemDownloadDirectory(object sender, EventArgs args)
        {
            UIManager.ShowSelectFolder(
                (folder) => { txtZmodemDownloadDirectory.Text = folder; },
                txtZmodemDownloadDirectory.Text);
        }
    }
}
