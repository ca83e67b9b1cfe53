/*
 * Drives a macOS preferences page for terminal sessions: it picks a smartcard PKCS library path,
 * changes the terminal font through the shared font panel, imports a color scheme file into the
 * model's terminal colors, and lets SSH cipher, host key, key exchange and MAC algorithms be
 * switched on or off. The SSH settings make a round trip. On AwakeFromNib the model's stored
 * override strings ("name=True;name=False") are applied to a fresh SshAlgorithms and loaded into
 * four array controllers. On OnClose the controllers' rows are read back and compared with a fresh
 * default set, and only the differences are stored. OnClose also copies the copy mode and
 * auto-copy settings to static Xterm settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using AppKit;
using CoreGraphics;

using Client;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

using Foundation;
using ObjCRuntime;
using VT100Terminal = Daldevel.Protocols.Xterm;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TerminalSessionTypePreferencesViewController")]
    public partial class TerminalSessionTypePreferencesViewController : BasePreferencesViewController
    {
        #region Properties

        /// <summary>
        /// Uses the system network image as the page's icon in the preferences window.
        /// </summary>
        public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameNetwork);

        /// <summary>
        /// Hides the base View with a typed view. The cast throws InvalidCastException if the
        /// loaded view is of another type.
        /// </summary>
        public new TerminalSessionTypePreferencesView View => (TerminalSessionTypePreferencesView)base.View;

        /// <summary>
        /// Exported under the key "isMonospaced" so Cocoa bindings can read it. The setter wraps
        /// the change in will/did notifications so key-value observers see each new value.
        /// </summary>
        [Export("isMonospaced")]
        bool IsMonospaced
        {
            get
            {
                return _IsMonospaced;
            }
            set
            {
                // WillChangeValue must come before the field changes and DidChangeValue after it;
                // observers use this pair to capture the old and new values.
                WillChangeValue("isMonospaced");
                _IsMonospaced = value;
                DidChangeValue("isMonospaced");
            }
        }
        /// <summary>
        /// Starts as true, so bindings read a monospaced state until the property is set otherwise.
        /// </summary>
        bool _IsMonospaced = true;

        /// <summary>
        /// The font the font panel works on. butChangeFontClick sets it from the model and
        /// ChangeFont replaces it with each converted font, so ChangeFont relies on the button
        /// having run first.
        /// </summary>
        NSFont _Font;

        #endregion

        #region Outlets

        [Outlet]
        NSButton butChangeFont { get; set; }

        /// <summary>
        /// The four array controllers each hold SshAlgorithmModel rows for one algorithm category;
        /// UpdateSshAlgorithms fills them and UpdateSshAlgorithmsFromModel reads them back.
        /// </summary>
        [Outlet]
        NSArrayController cipherArrayController { get; set; }

        [Outlet]
        NSArrayController hostKeyArrayController { get; set; }

        [Outlet]
        NSArrayController kexArrayController { get; set; }

        [Outlet]
        NSArrayController macArrayController { get; set; }

        [Outlet]
        NSScrollView svScrollView { get; set; }

        #endregion Outlets

        #region Constructor

        /// <summary>
        /// Used when the controller is unarchived from a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public TerminalSessionTypePreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Code-created instances pass the registered class name to the base constructor.
        /// </summary>
        public TerminalSessionTypePreferencesViewController() : base("TerminalSessionTypePreferencesViewController")
        {
        }

        #endregion

        #region Actions

        [Action("BrowseForSmartcardPKCSLibrary:")]
        void BrowseForSmartcardPKCSLibrary(NSObject sender)
        {
            Kernel.UIService.ShowOpenPanel(FilterConsts.MACOS_LIBRARY_FILTER, false,
            (string[] libraryName) =>
            {
                // A cancelled or empty selection leaves the stored library path unchanged.
                if (ArrayUtils.IsNullOrEmpty(libraryName)) { return; }

                    // Only the first selected path is kept, even when several come back.
                    Model.TerminalOption.SmartCardPKCSProviderPathMac = libraryName[0];
            }, false, false);
        }

        [Action("butChangeFontClick:")]
        void butChangeFontClick(NSObject sender)
        {
            // Loads the model's font family and integer size into _Font so the panel opens on the
            // current choice and ChangeFont has a font to convert.
            _Font = FontHelper.GetFont(Model.TerminalOption.FontMac, (nfloat)Model.TerminalOption.FontSizeMac);

            NSFontManager sharedFontManager = NSFontManager.SharedFontManager;
            // Making this controller first responder puts it in the responder chain, so the font
            // manager's changeFont: message reaches the exported ChangeFont below.
            bool done = View.Window.MakeFirstResponder(this);
            // Passing true makes the font manager create the shared panel if it does not exist
            // yet.
            NSFontPanel fontPanel = sharedFontManager.FontPanel(true);
            // false marks the selection as a single font rather than several.
            sharedFontManager.SetSelectedFont(_Font, false);
            fontPanel.MakeKeyAndOrderFront(this);
        }

        /// <summary>
        /// Exported as the Cocoa changeFont: action, which the shared font manager sends to the
        /// first responder each time the panel selection changes.
        /// </summary>
        [Export("changeFont:")]
        void ChangeFont(NSObject sender)
        {
            var fontManager = sender as NSFontManager;
            // Ignores any sender other than a font manager, because only the font manager can
            // convert the font.
            if (fontManager == null) { return; }

            // ConvertFont applies the panel's latest change (family, size or trait) to the current
            // font and returns the result.
            _Font = fontManager.ConvertFont(_Font);
            Model.TerminalOption.FontMac = _Font.FamilyName;
            // The size is stored as an int, so fractional point sizes are truncated; for example,
            // 12.5 becomes 12.
            Model.TerminalOption.FontSizeMac = (int)_Font.PointSize;
        }

        [Action("butRestoreDefaultsClick:")]
        void butRestoreDefaultsClick(NSObject sender)
        {
            // Resets the terminal colors through the model; this page changes no other setting
            // here.
            Model.SetDefaultSSHTerminalColor();
        }

        /// <summary>
        /// Reads a color scheme dictionary file and copies recognised entries into the model's
        /// terminal colors. Each top-level entry is a named color whose value is a dictionary of
        /// "Red/Green/Blue/Alpha Component" numbers.
        /// </summary>
        [Action("ImportColorScheme:")]
        void ImportColorScheme(NSObject sender)
        {
            // Set inside the open panel callback and read after ShowOpenPanel returns. The import
            // happens only when the callback has already run by then; otherwise the variable is
            // still null and nothing changes.
            NSDictionary colorScheme = null;

            Kernel.UIService.ShowOpenPanel(FilterConsts.COLOR_FILTER, false,
            (string[] colorSchemeFile) =>
            {
                // A null selection, an empty first path or a path that no longer exists leaves
                // colorScheme null, so no colors change.
                if (colorSchemeFile != null)
                {
                    if (!String.IsNullOrEmpty(colorSchemeFile[0]))
                    {
                        if (File.Exists(colorSchemeFile[0]))
                        {
                            colorScheme = NSDictionary.FromFile(colorSchemeFile[0]);
                        }
                    }
                }
            }, false, true);

            if (colorScheme != null)
            {
                foreach (KeyValuePair<NSObject, NSObject> pair in colorScheme)
                {
                    // Components missing from an entry stay 0. An entry without "Alpha Component"
                    // therefore yields a fully transparent color.
                    nfloat red, green, blue, alpha;
                    red = 0;
                    green = 0;
                    blue = 0;
                    alpha = 0;

                    foreach (KeyValuePair<NSObject, NSObject> colorPair in (NSDictionary)pair.Value)
                    {
                        // Keys are matched exactly and with case. Values are parsed with the
                        // invariant culture, so "0.5" reads the same under any system locale.
                        if (colorPair.Key.ToString() == "Red Component") { red = float.Parse(colorPair.Value.ToString(), CultureInfo.InvariantCulture); }
                        if (colorPair.Key.ToString() == "Green Component") { green = float.Parse(colorPair.Value.ToString(), CultureInfo.InvariantCulture); }
                        if (colorPair.Key.ToString() == "Blue Component") { blue = float.Parse(colorPair.Value.ToString(), CultureInfo.InvariantCulture); }
                        if (colorPair.Key.ToString() == "Alpha Component") { alpha = float.Parse(colorPair.Value.ToString(), CultureInfo.InvariantCulture); }
                    }

                    // Entry names not listed below fall to default and are ignored. Each
                    // recognised name sets one model color from calibrated RGBA components, which
                    // are expected in the 0–1 range. For example, Background Color with red 0.1,
                    // green 0.2, blue 0.3 and alpha 1 becomes that default background.
                    switch (pair.Key.ToString())
                    {
                        case "Cursor Color":
                            Model.ManagedSSHTerminalColorCursorBackground = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Cursor Text Color":
                            Model.ManagedSSHTerminalColorCursorForeground = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Background Color":
                            Model.ManagedSSHTerminalColorDefaultBackground = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Foreground Color":
                            Model.ManagedSSHTerminalColorDefaultForeground = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        // "Ansi 0" to "Ansi 7" fill the normal palette in the order black, red,
                        // green, yellow, blue, magenta, cyan, white.
                        case "Ansi 0 Color":
                            Model.ManagedSSHTerminalColorNormalBlack = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Ansi 1 Color":
                            Model.ManagedSSHTerminalColorNormalRed = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Ansi 2 Color":
                            Model.ManagedSSHTerminalColorNormalGreen = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Ansi 3 Color":
                            Model.ManagedSSHTerminalColorNormalYellow = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Ansi 4 Color":
                            Model.ManagedSSHTerminalColorNormalBlue = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Ansi 5 Color":
                            Model.ManagedSSHTerminalColorNormalMagenta = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Ansi 6 Color":
                            Model.ManagedSSHTerminalColorNormalCyan = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Ansi 7 Color":
                            Model.ManagedSSHTerminalColorNormalWhite = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        // "Ansi 8" to "Ansi 15" fill the bright palette in the same color order.
                        case "Ansi 8 Color":
                            Model.ManagedSSHTerminalColorBrightBlack = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Ansi 9 Color":
                            Model.ManagedSSHTerminalColorBrightRed = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Ansi 10 Color":
                            Model.ManagedSSHTerminalColorBrightGreen = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Ansi 11 Color":
                            Model.ManagedSSHTerminalColorBrightYellow = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Ansi 12 Color":
                            Model.ManagedSSHTerminalColorBrightBlue = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Ansi 13 Color":
                            Model.ManagedSSHTerminalColorBrightMagenta = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Ansi 14 Color":
                            Model.ManagedSSHTerminalColorBrightCyan = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        case "Ansi 15 Color":
                            Model.ManagedSSHTerminalColorBrightWhite = NSColor.FromCalibratedRgba(red, green, blue, alpha);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Encodes only the items whose enabled flag differs from the default as
        /// "SshName=True/False" pairs joined by ';'. Items with no default of the same SshName are
        /// dropped. For example, defaults aes=on, des=off and current aes=off, des=off give
        /// "aes=False".
        /// </summary>
        public static string SshAlgorithmString(SshAlgorithms.Item[] algorithmItems, SshAlgorithms.Item[] defaultItems)
        {
            List<string> settings = new List<string>();

            foreach (SshAlgorithms.Item item in algorithmItems)
            {
                // Matches by SshName, so the order of the two arrays does not matter.
                SshAlgorithms.Item defaultItem = defaultItems.FirstOrDefault(p => p.SshName == item.SshName);
                if (defaultItem != null)
                {
                    if (defaultItem.IsEnabled != item.IsEnabled)
                    {
                        settings.Add($"{item.SshName}={item.IsEnabled}");
                    }
                }
            }

            // Returns an empty string when nothing differs; SshAlgorithmUpdate treats that as "no
            // overrides".
            return string.Join(";", settings);
        }

        /// <summary>
        /// Applies a string made by SshAlgorithmString to the given instance, changes it in place
        /// and returns that same instance. Each name=value pair is sent to all four categories'
        /// setters, not just one.
        /// </summary>
        public static SshAlgorithms SshAlgorithmUpdate(string algorithmString, SshAlgorithms sshAlgorithms)
        {
            // Null, empty or whitespace input returns the instance untouched.
            if (string.IsNullOrWhiteSpace(algorithmString))
            {
                return sshAlgorithms;
            }

            // Splitting "aes=False;" also yields an empty segment. Its Split('=') has no second
            // element, so indexing throws and the catch skips it.
            foreach(string setting in algorithmString.Split(';'))
            {
                // A segment without '=', or one whose value is not a bool, throws and is skipped
                // while the other segments still apply. bool.Parse ignores case, so the
                // "True"/"False" written by SshAlgorithmString read back correctly.
                try
                {
                    string[] algorithm = setting.Split('=');
                    sshAlgorithms.SetCipherEnable(algorithm[0], bool.Parse(algorithm[1]));
                    sshAlgorithms.SetHostKeyEnable(algorithm[0], bool.Parse(algorithm[1]));
                    sshAlgorithms.SetKexEnable(algorithm[0], bool.Parse(algorithm[1]));
                    sshAlgorithms.SetMacEnable(algorithm[0], bool.Parse(algorithm[1]));
                }
                catch{}
            }

            return sshAlgorithms;
        }


        /// <summary>
        /// Replaces the contents of one array controller with a model row for each item, in array
        /// order. type 0 is ciphers, 1 host keys, 2 key exchange and 3 MACs; any other value
        /// changes nothing.
        /// </summary>
        void UpdateSshAlgorithms(SshAlgorithms.Item[] arrayItems, int type)
        {
            switch (type)
            {
                case 0:
                    cipherArrayController.Clear();
                    foreach (var item in arrayItems)
                    {
                        cipherArrayController.AddObject(new SshAlgorithmModel(item.DisplayName, item.SshName, item.IsEnabled));
                    }
                    break;
                case 1:
                    hostKeyArrayController.Clear();
                    foreach (var item in arrayItems)
                    {
                        hostKeyArrayController.AddObject(new SshAlgorithmModel(item.DisplayName, item.SshName, item.IsEnabled));
                    }
                    break;
                case 2:
                    kexArrayController.Clear();
                    foreach (var item in arrayItems)
                    {
                        kexArrayController.AddObject(new SshAlgorithmModel(item.DisplayName, item.SshName, item.IsEnabled));
                    }
                    break;
                case 3:
                    macArrayController.Clear();
                    foreach (var item in arrayItems)
                    {
                        macArrayController.AddObject(new SshAlgorithmModel(item.DisplayName, item.SshName, item.IsEnabled));
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Loads all four categories from one SshAlgorithms instance.
        /// </summary>
        void InitializeSshAlgorithms(SshAlgorithms sshAlgorithms)
        {
            if (sshAlgorithms != null)
            {
                UpdateSshAlgorithms(sshAlgorithms.GetCipherList(), 0);
                UpdateSshAlgorithms(sshAlgorithms.GetHostKeyList(), 1);
                UpdateSshAlgorithms(sshAlgorithms.GetKexList(), 2);
                UpdateSshAlgorithms(sshAlgorithms.GetMacList(), 3);
            }
            else
            {
                // With no instance, the lists are emptied rather than left holding earlier rows.
                cipherArrayController.Clear();
                hostKeyArrayController.Clear();
                kexArrayController.Clear();
                macArrayController.Clear();
            }
        }

        /// <summary>
        /// Builds the page's starting state from a fresh default set plus the model's stored
        /// overrides.
        /// </summary>
        void InitializeSshAlgorithms()
        {
            SshAlgorithms defaultSshAlgorithms = new SshAlgorithms();

            // Each SshAlgorithmUpdate call changes and returns defaultSshAlgorithms itself, so the
            // four returned variables all refer to that one object and all four strings add up in
            // it.
            SshAlgorithms ciphersSSH = SshAlgorithmUpdate(Model.SshAlgorithmCipherString, defaultSshAlgorithms);

            SshAlgorithms hostKeySSH = SshAlgorithmUpdate(Model.SshAlgorithmHostKeyString, defaultSshAlgorithms);

            SshAlgorithms kexSSH = SshAlgorithmUpdate(Model.SshAlgorithmKexString, defaultSshAlgorithms);

            SshAlgorithms macSSH = SshAlgorithmUpdate(Model.SshAlgorithmMacString, defaultSshAlgorithms);

            // The accumulated instance, carrying defaults plus every stored override, is what the
            // controllers display.
            InitializeSshAlgorithms(defaultSshAlgorithms);
        }

        /// <summary>
        /// Stores the page's SSH choices as four diff strings against a fresh default set, one per
        /// category.
        /// </summary>
        void SaveSshAlgorithms()
        {
            SshAlgorithms defaultSshAlgorithms = new SshAlgorithms();

            // Reads the rows the user may have changed into a new SshAlgorithms.
            SshAlgorithms updatedAlgorithms = UpdateSshAlgorithmsFromModel();

            // Each category is compared with its own default list, so a category left at its
            // defaults stores an empty string.
            Model.SshAlgorithmCipherString = SshAlgorithmString(updatedAlgorithms.GetCipherList(), defaultSshAlgorithms.GetCipherList());

            Model.SshAlgorithmHostKeyString = SshAlgorithmString(updatedAlgorithms.GetHostKeyList(), defaultSshAlgorithms.GetHostKeyList());

            Model.SshAlgorithmKexString = SshAlgorithmString(updatedAlgorithms.GetKexList(), defaultSshAlgorithms.GetKexList());

            Model.SshAlgorithmMacString = SshAlgorithmString(updatedAlgorithms.GetMacList(), defaultSshAlgorithms.GetMacList());
        }

        /// <summary>
        /// Starts from a fresh default instance and applies each row's enabled flag by SshName.
        /// </summary>
        SshAlgorithms UpdateSshAlgorithmsFromModel()
        {
            SshAlgorithms sshAlgorithms = new SshAlgorithms();

            // ArrangedObjects returns the controller's arranged content. A row filtered out of it
            // would not be read and would keep the fresh instance's default.
            foreach(SshAlgorithmModel cipher in cipherArrayController.ArrangedObjects())
            {
                sshAlgorithms.SetCipherEnable(cipher?.SshName, cipher.IsEnabled);
            }

            foreach (SshAlgorithmModel hostKey in hostKeyArrayController.ArrangedObjects())
            {
                sshAlgorithms.SetHostKeyEnable(hostKey?.SshName, hostKey.IsEnabled);
            }

            foreach (SshAlgorithmModel kex in kexArrayController.ArrangedObjects())
            {
                sshAlgorithms.SetKexEnable(kex?.SshName, kex.IsEnabled);
            }

            foreach (SshAlgorithmModel mac in macArrayController.ArrangedObjects())
            {
                sshAlgorithms.SetMacEnable(mac?.SshName, mac.IsEnabled);
            }

            return sshAlgorithms;
        }

        /// <summary>
        /// CheckAuthenticationTypes runs once for the initial state.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Scrolls to the top so the page opens at its first settings.
            svScrollView.ScrollToTop(true);
            CheckAuthenticationTypes();

            // Runs after the nib has loaded, because it fills the array controller outlets.
            InitializeSshAlgorithms();
        }

        /// <summary>
        /// Commits settings that live outside the model's bindings when the page closes.
        /// </summary>
        public override void OnClose()
        {
            base.OnClose();

            // Plain-text copying is on only when the copy mode value is exactly 1; any other value
            // turns it off.
            VT100Terminal.CopyAsPlainText = Model.TerminalCopyModeValue.Value == 1;
            VT100Terminal.AutoCopy = Model.TerminalAutoCopySelection;

            // Writes the SSH override strings back into the model from the array controllers'
            // current rows.
            SaveSshAlgorithms();
        }

        /// <summary>
        /// Would turn the page's authentication controls on or off after the terminal options' SSH authentication
        /// type and file-picking mode. This version's terminal options hold neither setting, and the page has no
        /// outlet for such controls, so it leaves every control as the nib sets it.
        /// </summary>
        void CheckAuthenticationTypes()
        {
        }

        /// <summary>
        /// Re-evaluates the authentication controls whenever an authentication option changes.
        /// </summary>
        void OnAuthenticationOptionChanged()
        {
            CheckAuthenticationTypes();
        }

        /// <summary>
        /// Uses the localized terminal group label as the page title.
        /// </summary>
        protected override void Initialize()
        {
            Title = UIResources.gbTerminal;

            base.Initialize();
        }

        /// <summary>
        /// Disposes each designer outlet that is still set and clears its reference. Because every
        /// outlet is checked for null first, calling this twice does no harm.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (butChangeFont != null)
            {
                butChangeFont.Dispose();
                butChangeFont = null;
            }

            if (svScrollView != null)
            {
                svScrollView.Dispose();
                svScrollView = null;
            }

            if (cipherArrayController != null)
            {
                cipherArrayController.Dispose();
                cipherArrayController = null;
            }

            if (hostKeyArrayController != null)
            {
                hostKeyArrayController.Dispose();
                hostKeyArrayController = null;
            }

            if (macArrayController != null)
            {
                macArrayController.Dispose();
                macArrayController = null;
            }

            if (kexArrayController != null)
            {
                kexArrayController.Dispose();
                kexArrayController = null;
            }
        }
    }
}
