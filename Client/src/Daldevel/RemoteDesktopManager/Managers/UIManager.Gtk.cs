using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK windows' side of the core UIManager: the stack of modal windows that parents new
    /// dialogs, and the theme the views draw with. The core cannot name GTK's types, so these are
    /// static extension members.
    /// </summary>
    internal static class UIManagerGtk
    {
        private static readonly Stack<Window> parents = new Stack<Window>();

        private static readonly object readyLock = new object();

        private static bool ready;

        private static bool isPromptingForCertificateAction;

        private static bool willPromptForCertificate;

        /// <summary>
        /// Opens the chooser in startingFolder ("~" is the home folder, a file stands for its
        /// folder); a folder that doesn't exist leaves GTK's default.
        /// </summary>
        private static void SetStartingFolder(FileChooserDialog dialog, string startingFolder)
        {
            if (string.IsNullOrEmpty(startingFolder))
            {
                return;
            }

            if (startingFolder == "~")
            {
                startingFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            }
            else if (System.IO.File.Exists(startingFolder))
            {
                startingFolder = System.IO.Path.GetDirectoryName(startingFolder);
            }

            if (System.IO.Directory.Exists(startingFolder))
            {
                dialog.SetCurrentFolder(startingFolder);
            }
        }

        private static void AddFilters(FileChooserDialog dialog, string[] filters)
        {
            foreach (var entry in filters ?? Array.Empty<string>())
            {
                var parts = entry.Split('|');
                var patterns = parts.Length > 1 ? parts[1].Split(';') : new[] { "*." + entry.TrimStart('*', '.') };
                var filter = new FileFilter { Name = parts[0] };

                foreach (var pattern in patterns)
                {
                    filter.AddPattern(pattern.Trim());
                }

                dialog.AddFilter(filter);
            }
        }

        extension(UIManager)
        {
            /// <summary>
            /// True while the certificate prompt for one certificate is open.
            /// </summary>
            public static bool IsPromptingForCertificateAction
            {
                get => isPromptingForCertificateAction;
                set => isPromptingForCertificateAction = value;
            }

            public static bool WillPromptForCertificate
            {
                get => willPromptForCertificate;
                set => willPromptForCertificate = value;
            }

            /// <summary>
            /// Set once the main window has loaded; the splash screen waits for it.
            /// </summary>
            public static bool Ready
            {
                get
                {
                    lock (readyLock)
                    {
                        return ready;
                    }
                }
                set
                {
                    lock (readyLock)
                    {
                        ready = value;
                    }
                }
            }

            /// <summary>Stops the main window's control-state updates (the UI service ignores it before start-up ends).</summary>
            public static void DisableSetControlStates() => Kernel.UIService.DisableSetControlStates();

            /// <summary>Resumes them; false resumes without updating the states at once.</summary>
            public static void EnableSetControlStates(bool shouldSetControlStates = true) => Kernel.UIService.EnableSetControlStates(shouldSetControlStates);

            /// <summary>
            /// Each RegisterModalWindow needs one matching UnregisterModalWindow.
            /// </summary>
            public static void RegisterModalWindow(Window window)
            {
                parents.Push(window);
            }

            /// <summary>
            /// Returns null when no modal window is registered, which gives dialogs no parent.
            /// </summary>
            public static Window GetCurrentModalWindow()
            {
                return parents.Count > 0 ? parents.Peek() : null;
            }

            /// <summary>
            /// Shows the error, then puts the focus on the control to correct (after the dialog closes).
            /// </summary>
            public static void ShowValidationErrorMessage(string message, Widget control)
            {
                UIManager.ShowErrorMessage(message);
                if (control != null)
                {
                    control.IsFocus = true;
                }
            }

            /// <summary>
            /// Asks for files to open; action gets their local paths, and is not called when the
            /// user cancels. filters are "Name|*.a;*.b" entries or bare extensions.
            /// </summary>
            public static void ShowOpenPanel(string[] filters, bool multipleSelection, Action<string[]> action, string startingFolder = null)
            {
                using var dialog = new FileChooserDialog(UIResources.lblOpen, UIManager.GetCurrentModalWindow(), FileChooserAction.Open,
                    UIResources.lblCancel, ResponseType.Cancel, UIResources.lblOpen, ResponseType.Accept) { SelectMultiple = multipleSelection };
                AddFilters(dialog, filters);
                SetStartingFolder(dialog, startingFolder);

                if (dialog.Run() == (int)ResponseType.Accept)
                {
                    action?.Invoke(dialog.Files.Select(f => f.Uri.LocalPath).ToArray());
                }

                dialog.Hide();
            }

            /// <summary>
            /// Asks where to save; action gets the chosen local path, and is not called when the
            /// user cancels.
            /// </summary>
            public static void ShowSavePanel(string[] filters, string defaultFileName, Action<string> action, string startingFolder = null)
            {
                using var dialog = new FileChooserDialog(UIResources.lblSave, UIManager.GetCurrentModalWindow(), FileChooserAction.Save,
                    UIResources.lblCancel, ResponseType.Cancel, UIResources.lblSave, ResponseType.Accept) { DoOverwriteConfirmation = true };
                AddFilters(dialog, filters);
                SetStartingFolder(dialog, startingFolder);

                if (!string.IsNullOrEmpty(defaultFileName))
                {
                    dialog.CurrentName = defaultFileName;
                }

                if (dialog.Run() == (int)ResponseType.Accept)
                {
                    action?.Invoke(dialog.Filename);
                }

                dialog.Hide();
            }

            /// <summary>
            /// The chosen folder, or an empty string when the user cancels.
            /// </summary>
            public static string ShowSelectFolder(string startingFolder = null)
            {
                var selectedFolder = string.Empty;
                UIManager.ShowSelectFolder(folder => selectedFolder = folder, startingFolder);
                return selectedFolder;
            }

            /// <summary>
            /// Starts in startingFolder (a file's own folder for a file), else in the user's home.
            /// </summary>
            public static void ShowSelectFolder(Action<string> action, string startingFolder = null)
            {
                using var dialog = new FileChooserDialog(UIResources.lblSelectFolder, UIManager.GetCurrentModalWindow(), FileChooserAction.SelectFolder,
                    UIResources.lblCancel, ResponseType.Cancel, UIResources.lblSelect, ResponseType.Accept) { SelectMultiple = false };

                if (string.IsNullOrEmpty(startingFolder))
                {
                    startingFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                }

                if (System.IO.File.Exists(startingFolder))
                {
                    startingFolder = VariableManager.ExpandEnvironmentVariables(System.IO.Path.GetDirectoryName(startingFolder));
                }

                if (System.IO.Directory.Exists(startingFolder))
                {
                    dialog.SetCurrentFolder(startingFolder);
                }

                if (dialog.Run() == (int)ResponseType.Accept)
                {
                    action?.Invoke(dialog.File?.Uri.LocalPath);
                }

                dialog.Hide();
            }

            public static void UnregisterModalWindow()
            {
                // Unregistering with an empty stack is ignored rather than throwing.
                if (parents.Count > 0)
                {
                    parents.Pop();
                }
            }

            /// <summary>
            /// An explicit Light or Dark option wins; otherwise the desktop's theme decides.
            /// </summary>
            public static Theme Theme => OptionManager.Options.CommonUITheme switch
            {
                CommonUITheme.Light => Theme.Light,
                CommonUITheme.Dark => Theme.Dark,
                _ => UIManager.DetectsDarkTheme ? Theme.Dark : Theme.Light,
            };

            /// <summary>
            /// A GTK prefer-dark setting wins; otherwise a theme name containing "dark" or "black"
            /// in any case, such as "Adwaita-Dark", counts as dark.
            /// </summary>
            public static bool DetectsDarkTheme => Gtk.Settings.Default.ApplicationPreferDarkTheme
                || new[] { "dark", "black" }.Any(w => Gtk.Settings.Default.ThemeName?.Contains(w, StringComparison.CurrentCultureIgnoreCase) == true);
        }
    }
}
