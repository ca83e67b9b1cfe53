/*
 * Shows and edits one SSH shell connection's terminal, font, color and file-transfer settings in a
 * GTK form. The constructor fills every control from the connection's Terminal settings and the
 * global options. SaveInConnection later copies the control values back into whichever connection
 * it is given. Combo boxes keep their enum value in column 1 of their model, read through the
 * Current* properties, direct GetValue calls or GetSelectedValue. Two sets of color buttons exist,
 * one showing the global palette and one holding the connection's own, and a stack switches
 * between them by color mode; the event handlers only change visibility, sensitivity or control
 * values, so nothing reaches the connection until SaveInConnection runs.
 */
using Pango;
using System;
using Gdk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Utils;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    /// <summary>
    /// All settings live in the widgets between load and save; the class keeps no other fields of
    /// its own, so what the user sees is exactly what SaveInConnection will write.
    /// </summary>
    public class SshShellConnectionSettingsTerminalView : BaseSshShellConnectionSettingsView
    {
        /// <summary>
        /// Model column read from every combo box in this view to get the row's enum value; the
        /// Current* properties and the direct GetValue calls in SaveInConnection all cast the value
        /// found in this column, so each model must keep its value there.
        /// </summary>
        private const int COMBOBOX_INDEX_VALUE = 1;

        private const int COMBO_FONT_MODE_VALUE_INDEX = 1;

        /// <summary>
        /// Backing models for the combo boxes below; each is read with the active iter of its own
        /// combo box, so a store and its combo must stay paired, such as storeEncoding with
        /// cbEncoding and resetScrollOnDisplayStore with cbResetScrollOnDisplay.
        /// </summary>
        [UI] private readonly ListStore storeEncoding = null;

        [UI] private readonly ListStore storeAutoWrap = null;

        [UI] private readonly ListStore storeLocalEcho = null;

        [UI] private readonly ListStore storeInitialKeypadMode = null;

        [UI] private readonly ListStore storeDisableApplicationKeypadMode = null;

        [UI] private readonly ListStore storeCursorType = null;

        [UI] private readonly ListStore storeCursorBlink = null;

        [UI] private readonly ListStore resetScrollOnDisplayStore = null;

        /// <summary>
        /// Combo boxes whose selected enum value is saved into connection.Terminal; LoadSettings
        /// fills each of them with PopulateLocalized.
        /// </summary>
        [UI] private readonly ComboBox cbEncoding = null;

        [UI] private readonly ComboBox cbAutoWrap = null;

        [UI] private readonly ComboBox cbLocalEcho = null;

        [UI] private readonly ComboBox cbInitialKeypadMode = null;

        [UI] private readonly ComboBox cbDisableApplicationKeypadMode = null;

        [UI] private readonly ComboBox cbCursorType = null;

        [UI] private readonly ComboBox cbCursorBlink = null;

        [UI] private readonly ComboBox cbResetScrollOnDisplay = null;

        [UI] private readonly SpinButton spinMaxScrollbackLines = null;

        [UI] private readonly CheckButton chkForceNonDestructiveBackspace = null;

        [UI] private readonly CheckButton chkImplicitCarriageReturnInLinefeed = null;

        [UI] private readonly CheckButton chkImplicitLinefeedInCarriageReturn = null;

        /// <summary>
        /// When checked, the text in txtOverrideTerminalType is saved as the connection's terminal
        /// name; when unchecked, the connection is marked to use the default name.
        /// </summary>
        [UI] private readonly CheckButton chkOverrideTerminalType = null;

        [UI] private readonly Entry txtPasswordString = null;

        [UI] private readonly Entry txtOverrideTerminalType = null;

        [UI] private readonly Entry txtDoubleClickDelimiters = null;

        /// <summary>
        /// Font picker; its family and style go to Terminal.Font, and its size, converted from
        /// Pango units, goes to Terminal.FontSize.
        /// </summary>
        [UI] private readonly FontButton butFont = null;

        /// <summary>
        /// Holds a "default" page and a "custom" page; OnColorModeChange picks one of them from the
        /// value in cbColors.
        /// </summary>
        [UI] private readonly Stack stkColors = null;

        [UI] private readonly ComboBox cbColors = null;

        [UI] private readonly ComboBox cbFontMode = null;

        [UI] private readonly ListStore colorsStore = null;

        /// <summary>
        /// Container of the font controls, shown only while the font mode is Override.
        /// </summary>
        [UI] private readonly Gtk.ScrolledWindow scrollFont = null;

        [UI] private readonly Entry txtAnswerback = null;

        [UI] private readonly ComboBox cbEnableRemoteMonitoring = null;

        [UI] private readonly ListStore storeEnableRemoteMonitoring = null;

        /// <summary>
        /// Remote monitoring interval; it is disabled and set to 1 whenever remote monitoring is
        /// set to No.
        /// </summary>
        [UI] private readonly SpinButton sbRemoteMonitoringInterval = null;

        [UI] private readonly Entry txtRemoteCommand = null;

        [UI] private readonly ComboBox cbBellBehavior = null;

        [UI] private readonly ListStore storeBellBehavior = null;

        [UI] private readonly ComboBox cbCompression = null;

        [UI] private readonly ListStore storeCompression = null;

        [UI] private readonly CheckButton chkAutomaticallyOpenFileTransferTab = null;

        [UI] private readonly CheckButton chkStartMinimized = null;

        [UI] private readonly CheckButton chkShowFilesInTreeView = null;

        [UI] private readonly CheckButton chkShowHiddenFiles = null;

        /// <summary>
        /// Controls whether txtLogFilePath and butLogFilePath can be used, through
        /// OnLogToFileToggle.
        /// </summary>
        [UI] private readonly CheckButton chkLogToFile = null;

        [UI] private readonly Entry txtLogFilePath = null;

        [UI] private readonly Button butLogFilePath = null;

        [UI] private readonly SpinButton sbVerbose = null;

        [UI] private readonly Entry txtDirectory = null;

        [UI] private readonly Entry txtStartingLocation = null;

        [UI] private readonly Entry txtZmodemDownloadDirectory = null;

        #region Color buttons

        /// <summary>
        /// Buttons without the Custom suffix only display the global palette from OptionManager and
        /// are never read back. The Custom buttons hold the connection's own palette and are the
        /// only color buttons SaveInConnection stores.
        /// </summary>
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

        /// <summary>
        /// Connection palette: LoadSettings fills it from connection.Terminal, OnRestoreDefaults
        /// resets it, and SaveInConnection writes it back.
        /// </summary>
        [UI] private readonly ColorButton butForegroundCustom = null;

        [UI] private readonly ColorButton butBackgroundCustom = null;

        [UI] private readonly ColorButton butCursorCustom = null;

        [UI] private readonly ColorButton butCursorTextCustom = null;

        [UI] private readonly ColorButton butBlackNormalCustom = null;

        [UI] private readonly ColorButton butBlackBrightCustom = null;

        [UI] private readonly ColorButton butRedNormalCustom = null;

        [UI] private readonly ColorButton butRedBrightCustom = null;

        [UI] private readonly ColorButton butGreenNormalCustom = null;

        [UI] private readonly ColorButton butGreenBrightCustom = null;

        [UI] private readonly ColorButton butYellowNormalCustom = null;

        [UI] private readonly ColorButton butYellowBrightCustom = null;

        [UI] private readonly ColorButton butBlueNormalCustom = null;

        [UI] private readonly ColorButton butBlueBrightCustom = null;

        [UI] private readonly ColorButton butMagentaNormalCustom = null;

        [UI] private readonly ColorButton butMagentaBrightCustom = null;

        [UI] private readonly ColorButton butCyanNormalCustom = null;

        [UI] private readonly ColorButton butCyanBrightCustom = null;

        [UI] private readonly ColorButton butWhiteNormalCustom = null;

        [UI] private readonly ColorButton butWhiteBrightCustom = null;
        #endregion

        /// <summary>
        /// Loads the connection into the controls once, with no later reload. LoadSettings
        /// dereferences the widget fields right after the base constructor returns, so they must
        /// already be bound by then.
        /// </summary>
        public SshShellConnectionSettingsTerminalView(Connection connection, ConnectionEngine engine) : base(engine,
            connection)
        {
            LoadSettings(connection);
        }

        /// <summary>
        /// Returns the value in column 1 of the active row, or default(TerminalEncoding) when no
        /// row is active; SaveInConnection stores this result even in that case.
        /// </summary>
        private TerminalEncoding CurrentEncoding
        {
            get
            {
                if (cbEncoding.GetActiveIter(out var iter))
                {
                    return (TerminalEncoding)storeEncoding.GetValue(iter, COMBOBOX_INDEX_VALUE);
                }

                return default;
            }
        }
        
        /// <summary>
        /// Same pattern as CurrentEncoding: the active row's value, or the enum default when
        /// nothing is selected.
        /// </summary>
        private TerminalAutoWrap CurrentAutoWrap
        {
            get
            {
                if (cbAutoWrap.GetActiveIter(out var iter))
                {
                    return (TerminalAutoWrap)storeAutoWrap.GetValue(iter, COMBOBOX_INDEX_VALUE);
                }

                return default;
            }
        }
        
        private TerminalLocalEcho CurrentLocalEcho
        {
            get
            {
                if (cbLocalEcho.GetActiveIter(out var iter))
                {
                    return (TerminalLocalEcho)storeLocalEcho.GetValue(iter, COMBOBOX_INDEX_VALUE);
                }

                return default;
            }
        }
        
        private TerminalKeypadMode CurrentInitialKeypadMode
        {
            get
            {
                if (cbInitialKeypadMode.GetActiveIter(out var iter))
                {
                    return (TerminalKeypadMode)storeInitialKeypadMode.GetValue(iter, COMBOBOX_INDEX_VALUE);
                }

                return default;
            }
        }
        
        /// <summary>
        /// Read from a DefaultBoolean combo the same way as the other Current* properties.
        /// </summary>
        private DefaultBoolean CurrentDisableApplicationKeypadMode
        {
            get
            {
                if (cbDisableApplicationKeypadMode.GetActiveIter(out var iter))
                {
                    return (DefaultBoolean)storeDisableApplicationKeypadMode.GetValue(iter, COMBOBOX_INDEX_VALUE);
                }

                return default;
            }
        }
        
        /// <summary>
        /// Used by OnColorModeChange to pick the stack page. SaveInConnection reads cbColors
        /// itself, so when no row is active it keeps the old ColorMode instead of writing this
        /// default.
        /// </summary>
        private TerminalColorMode CurrentColorMode
        {
            get
            {
                if (cbColors.GetActiveIter(out var iter))
                {
                    return (TerminalColorMode)colorsStore.GetValue(iter, COMBOBOX_INDEX_VALUE);
                }

                return default;
            }
        }
        
        /// <summary>
        /// Reads the value through cbFontMode.Model, so no separate store field is needed; with no
        /// active row it yields default(TerminalFontMode).
        /// </summary>
        private TerminalFontMode CurrentFontMode => cbFontMode.GetActiveIter(out var  iter) ? (TerminalFontMode)cbFontMode.Model.GetValue(iter, COMBOBOX_INDEX_VALUE) : default;

        #region Settings

        /// <summary>
        /// Copies every control into connection.Terminal and returns true in all cases; no value is
        /// checked or rejected here.
        /// </summary>
        public override bool SaveInConnection(Connection connection)
        {
            connection.Terminal.UseDefaultOverrideTerminalName = !chkOverrideTerminalType.Active;
            // The entry text, which may have come from the global option at load time, is saved
            // only while the box is checked. An unchecked box saves no name, so the session uses
            // the default terminal type and the box loads unchecked again.
            connection.Terminal.OverrideTerminalName = chkOverrideTerminalType.Active ? txtOverrideTerminalType.Text : string.Empty;
            // These Current* values fall back to each enum's default when their combo has no
            // active row, and that default overwrites the stored setting.
            connection.Terminal.Encoding = CurrentEncoding;
            connection.Terminal.AutoWrap = CurrentAutoWrap;
            connection.Terminal.LocalEcho = CurrentLocalEcho;
            connection.Terminal.KeypadMode = CurrentInitialKeypadMode;
            connection.Terminal.DisableKeypadMode = CurrentDisableApplicationKeypadMode;
            connection.Terminal.ForceNonDestructiveBackspace = chkForceNonDestructiveBackspace.Active;
            connection.Terminal.ImplicitCRinLF = chkImplicitCarriageReturnInLinefeed.Active;
            connection.Terminal.ImplicitLFinCR = chkImplicitLinefeedInCarriageReturn.Active;

            // Unlike the Current* properties, cursor type, cursor blink, scroll reset and color
            // mode are written only when a row is active; otherwise the connection keeps its
            // previous value.
            if (cbCursorType.GetActiveIter(out var cursorTypeIter))
            {
                connection.Terminal.CursorType = (TerminalCursorType)storeCursorType.GetValue(cursorTypeIter, COMBOBOX_INDEX_VALUE);
            }
            
            if (cbCursorBlink.GetActiveIter(out var cursorBlinkIter))
            {
                connection.Terminal.CursorBlink = (TerminalCursorBlink)storeCursorBlink.GetValue(cursorBlinkIter, COMBOBOX_INDEX_VALUE);
            }
            
            if (cbResetScrollOnDisplay.GetActiveIter(out var resetScrollOnDisplayIter))
            {
                connection.Terminal.ResetScrollOnDisplay =
                    (DefaultBoolean)resetScrollOnDisplayStore.GetValue(resetScrollOnDisplayIter, COMBOBOX_INDEX_VALUE);
            }

            // ValueAsInt rounds the spin button's double value to the nearest int.
            connection.Terminal.MaxScrollbackLines = spinMaxScrollbackLines.ValueAsInt;
            connection.Terminal.DoubleClickDelimiters = txtDoubleClickDelimiters.Text;
            connection.Terminal.ExpectedPasswordPrompt = txtPasswordString.Text;
            connection.Terminal.FontMode = CurrentFontMode;

            var fontDesc = butFont.FontDesc;
            // Trimmed first so a trailing space cannot leave an empty token after the last space.
            var fontName = fontDesc.ToString().Trim();

            // FontDescription.ToString() ends with the size after the last space, so this cuts it
            // off and keeps family and style. For example, "Monospace Bold 12" is saved as
            // "Monospace Bold". When the string has no trailing size, it is saved whole.
            var lastSpace = fontName.LastIndexOf(' ');
            // TrimEnd('p', 'x') lets a size written as "12px" still count as a number. The
            // lastSpace > 0 test keeps a one-word name such as "Monospace" whole.
            connection.Terminal.Font = lastSpace > 0 && double.TryParse(fontName.Substring(lastSpace + 1).TrimEnd('p', 'x'),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _)
                ? fontName.Substring(0, lastSpace)
                : fontName;
            // FontDesc.Size is in Pango units, so dividing by PangoScale (1024) gives points,
            // truncated and capped at 72. For example, 12288 becomes 12, and 10.5 pt (10752)
            // becomes 10.
            connection.Terminal.FontSize =
                Math.Min((int)(fontDesc.Size / Pango.Scale.PangoScale), 72);

            if (cbColors.GetActiveIter(out var terminalColorIter))
            {
                connection.Terminal.ColorMode = (TerminalColorMode)colorsStore.GetValue(terminalColorIter, COMBOBOX_INDEX_VALUE);
            }

            // The custom palette is saved in every color mode, so these colors are still there
            // after switching back to a custom mode later.
            connection.Terminal.ColorDefaultForeground = butForegroundCustom.Rgba.ToHexColor();
            connection.Terminal.ColorDefaultBackground = butBackgroundCustom.Rgba.ToHexColor();

            connection.Terminal.ColorCursorColor = butCursorCustom.Rgba.ToHexColor();
            connection.Terminal.ColorCursorText = butCursorTextCustom.Rgba.ToHexColor();

            connection.Terminal.ColorANSIBlack = butBlackNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIBlackBold = butBlackBrightCustom.Rgba.ToHexColor();

            connection.Terminal.ColorANSIRed = butRedNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIRedBold = butRedBrightCustom.Rgba.ToHexColor();

            connection.Terminal.ColorANSIGreen = butGreenNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIGreenBold = butGreenBrightCustom.Rgba.ToHexColor();

            connection.Terminal.ColorANSIYellow = butYellowNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIYellowBold = butYellowBrightCustom.Rgba.ToHexColor();

            connection.Terminal.ColorANSIBlue = butBlueNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIBlueBold = butBlueBrightCustom.Rgba.ToHexColor();

            connection.Terminal.ColorANSIMagenta = butMagentaNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIMagentaBold = butMagentaBrightCustom.Rgba.ToHexColor();

            connection.Terminal.ColorANSICyan = butCyanNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSICyanBold = butCyanBrightCustom.Rgba.ToHexColor();

            connection.Terminal.ColorANSIWhite = butWhiteNormalCustom.Rgba.ToHexColor();
            connection.Terminal.ColorANSIWhiteBold = butWhiteBrightCustom.Rgba.ToHexColor();

            // The remaining settings are copied without any conditions; empty text fields are
            // stored as empty strings.
            connection.Terminal.Answerback = txtAnswerback.Text;
            // These three combos were filled with the PopulateLocalized overload that takes the
            // current value, and they are read back with GetSelectedValue.
            connection.Terminal.RemoteMonitoring =
                cbEnableRemoteMonitoring.GetSelectedValue<DefaultBoolean>();
            connection.Terminal.RemoteMonitoringInterval = sbRemoteMonitoringInterval.ValueAsInt;
            connection.Terminal.RemoteCommand = txtRemoteCommand.Text;
            connection.Terminal.BellMode = cbBellBehavior.GetSelectedValue<TerminalBellMode>();
            connection.Terminal.Compression = cbCompression.GetSelectedValue<DefaultBoolean>();
            // The checkbox for opening the file transfer tab is stored as UseSftpForFileTransfer.
            connection.Terminal.UseSftpForFileTransfer =
                chkAutomaticallyOpenFileTransferTab.Active;
            connection.Terminal.StartSFTPMinimized = chkStartMinimized.Active;
            connection.Terminal.ShowFilesInTreeView = chkShowFilesInTreeView.Active;
            connection.Terminal.ShowHiddenFiles = chkShowHiddenFiles.Active;
            // The log path is saved even while logging is off, so it reappears when the box is
            // checked again.
            connection.Terminal.LogToFileSFTP = chkLogToFile.Active;
            connection.Terminal.LogPathSFTP = txtLogFilePath.Text;
            connection.Terminal.VerboseSFTP = sbVerbose.ValueAsInt;
            connection.Terminal.SFTPStartingLocation = txtDirectory.Text;
            connection.Terminal.SFTPStartingSearchLocation = txtStartingLocation.Text;
            connection.Terminal.ZmodemDownloadDirectory = txtZmodemDownloadDirectory.Text;

            return true;
        }

        /// <summary>
        /// Builds an RGBA from a color string such as "#FF0000". The success flag returned by Parse
        /// is discarded, so the caller gets whatever the RGBA holds after Parse returns.
        /// </summary>
        private static RGBA GetColorFromString(string colorInformation)
        {
            RGBA rgba = new RGBA();
            rgba.Parse(colorInformation);
            return rgba;
        }

        /// <summary>
        /// Fills every control from the connection, and also from the global options for the
        /// override terminal name and the global palette; it is called only from the constructor.
        /// </summary>
        private void LoadSettings(Connection connection)
        {
            // Each PopulateLocalized call gets a predicate that is true only for the connection's
            // stored value of that setting.
            cbEncoding.PopulateLocalized<TerminalEncoding>(value => value == connection.Terminal.Encoding);
            cbAutoWrap.PopulateLocalized<TerminalAutoWrap>(value => value == connection.Terminal.AutoWrap);
            cbLocalEcho.PopulateLocalized<TerminalLocalEcho>(value => value == connection.Terminal.LocalEcho);
            cbInitialKeypadMode.PopulateLocalized<TerminalKeypadMode>(value => value == connection.Terminal.KeypadMode);
            cbDisableApplicationKeypadMode.PopulateLocalized<DefaultBoolean>(value => value == connection.Terminal.DisableKeypadMode);
            cbCursorType.PopulateLocalized<TerminalCursorType>(value => value == connection.Terminal.CursorType);
            cbCursorBlink.PopulateLocalized<TerminalCursorBlink>(value => value == connection.Terminal.CursorBlink);
            cbResetScrollOnDisplay.PopulateLocalized<DefaultBoolean>(value => value == connection.Terminal.ResetScrollOnDisplay);

            chkForceNonDestructiveBackspace.Active = connection.Terminal.ForceNonDestructiveBackspace;
            chkImplicitCarriageReturnInLinefeed.Active = connection.Terminal.ImplicitCRinLF;
            chkImplicitLinefeedInCarriageReturn.Active = connection.Terminal.ImplicitLFinCR;

            spinMaxScrollbackLines.Value = connection.Terminal.MaxScrollbackLines;
            txtDoubleClickDelimiters.Text = connection.Terminal.DoubleClickDelimiters;
            txtPasswordString.Text = connection.Terminal.ExpectedPasswordPrompt;
            // When the connection has no name of its own, the entry shows the global override name
            // instead. SaveInConnection keeps that text only if the box ends up checked.
            txtOverrideTerminalType.Text = string.IsNullOrEmpty(connection.Terminal.OverrideTerminalName)
                ? OptionManager.Options.Terminal.OverrideTerminalName
                : connection.Terminal.OverrideTerminalName;
            // The box is checked when the connection does not use the default name, or when
            // Connection.Terminal has a non-empty override name.
            chkOverrideTerminalType.Active = !connection.Terminal.UseDefaultOverrideTerminalName || !string.IsNullOrEmpty(Connection.Terminal.OverrideTerminalName);
            cbFontMode.PopulateLocalized<TerminalFontMode>(value => value == connection.Terminal.FontMode);

            // Terminal.Font holds family and style without a size, so the size is applied
            // separately. For example, FontSize 12 becomes 12 × 1024 = 12288 Pango units, and any
            // value above 72 is cut to 72 first.
            var fontDesc = FontDescription.FromString(connection.Terminal.Font);
            fontDesc.Size = (int)(Math.Min(connection.Terminal.FontSize, 72) * Pango.Scale.PangoScale);
            butFont.FontDesc = fontDesc;

            cbColors.PopulateLocalized<TerminalColorMode>(value => value == connection.Terminal.ColorMode);

            // Global palette for the default page, taken from OptionManager; SaveInConnection
            // never writes it back.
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

            // Connection palette for the custom page; these are the values SaveInConnection writes
            // back.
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

            txtAnswerback.Text = connection.Terminal.Answerback;
            // Uses the PopulateLocalized overload that takes the current value; SaveInConnection
            // reads it back with GetSelectedValue.
            cbEnableRemoteMonitoring.PopulateLocalized(connection.Terminal.RemoteMonitoring);
            sbRemoteMonitoringInterval.Value = connection.Terminal.RemoteMonitoringInterval;
            txtRemoteCommand.Text = connection.Terminal.RemoteCommand;
            cbBellBehavior.PopulateLocalized(connection.Terminal.BellMode);
            cbCompression.PopulateLocalized(connection.Terminal.Compression);
            chkAutomaticallyOpenFileTransferTab.Active = connection.Terminal.UseSftpForFileTransfer;
            chkStartMinimized.Active = connection.Terminal.StartSFTPMinimized;
            chkShowFilesInTreeView.Active = connection.Terminal.ShowFilesInTreeView;
            chkShowHiddenFiles.Active = connection.Terminal.ShowHiddenFiles;
            chkLogToFile.Active = connection.Terminal.LogToFileSFTP;
            txtLogFilePath.Text = connection.Terminal.LogPathSFTP;
            sbVerbose.Value = connection.Terminal.VerboseSFTP;
            txtDirectory.Text = connection.Terminal.SFTPStartingLocation;
            txtStartingLocation.Text = connection.Terminal.SFTPStartingSearchLocation;
            txtZmodemDownloadDirectory.Text = connection.Terminal.ZmodemDownloadDirectory;
        }

        #endregion

        #region Event handlers
        /// <summary>
        /// Shows the font controls only when the mode is Override; any other value, including the
        /// default returned with no selection, hides them.
        /// </summary>
        private void OnFontModeChanged(object sender, EventArgs args)
        {
            scrollFont.Visible = CurrentFontMode == TerminalFontMode.Override;
        }
        
        /// <summary>
        /// The Default mode shows the global palette page, and every other mode shows the editable
        /// custom page; the switch has no transition animation.
        /// </summary>
        private void OnColorModeChange(object sender, EventArgs args)
        {
            stkColors.SetVisibleChildFull(CurrentColorMode == TerminalColorMode.Default ? "default" : "custom", StackTransitionType.None);
        }
        
        /// <summary>
        /// Resets only the Custom buttons to a fixed palette. The global-palette buttons are left
        /// as they are, and the connection changes only when SaveInConnection runs later.
        /// </summary>
        private void OnRestoreDefaults(object sender, EventArgs args)
        {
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
        /// The interval stays editable for every value other than No.
        /// </summary>
        private void OnEnableRemoteMonitoringChange(object sender, EventArgs args)
        {
            sbRemoteMonitoringInterval.Sensitive =
                cbEnableRemoteMonitoring.GetSelectedValue<DefaultBoolean>() != DefaultBoolean.No;
            
            // When disabled, the interval is forced to 1. SaveInConnection reads the spin button
            // regardless of this setting, so 1 is the value that gets saved.
            if (!sbRemoteMonitoringInterval.Sensitive)
            {
                sbRemoteMonitoringInterval.Value = 1;
            }
        }
        
        /// <summary>
        /// The path entry and its browse button always follow the checkbox together.
        /// </summary>
        private void OnLogToFileToggle(object sender, EventArgs args)
        {
            txtLogFilePath.Sensitive = butLogFilePath.Sensitive = chkLogToFile.Active;
        }
        
        /// <summary>
        /// Opens a panel filtered by LOG_FILTER and passes in the current path text.
        /// </summary>
        private void OnBrowseLogFilePath(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.LOG_FILTER, false, fileNames =>
            {
                // A null or empty result, or an empty first name, leaves the path unchanged; when
                // several names come back, only the first is used.
                if (fileNames == null || fileNames.Length < 1 || string.IsNullOrEmpty(fileNames[0]))
                {
                    return;
                }
                
                txtLogFilePath.Text = fileNames[0];
            }, txtLogFilePath.Text);
        }
        
        /// <summary>
        /// Opens a folder chooser with the current entry text.
        /// </summary>
        private void OnBrowseZmodemDownloadDirectory(object sender, EventArgs args)
        {
            // The callback replaces the entry text with the string it receives, without checking
            // it first.
            UIManager.ShowSelectFolder(s =>
            {
                txtZmodemDownloadDirectory.Text = s;
            }, txtZmodemDownloadDirectory.Text);
        }
        #endregion
    }
}
