/*
 * Connects Glade-built GTK views to the app. It loads a Builder whose resource name comes from the
 * calling source file, finds the root widget named after that file, and walks the widget tree to
 * swap names, tooltips, column titles and image names for localized text and palette images.
 * Translate recurses through containers, menus and popovers and hands each leaf to
 * TranslateWidget. TranslateWidget strips name suffixes into two static flags, looks up the
 * translation, then picks the property to set by widget type. SetReadOnly walks the same tree to
 * disable input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.Drawing;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;
using Action = System.Action;
using Image = Gtk.Image;

namespace Client.Helpers;

public static class BuilderHelper
{
    /// <summary>
    /// Stripped widget names whose buttons become the window's default button and also fire on
    /// Ctrl+Return.
    /// </summary>
    private static readonly string[] DefaultReceivers = ["butOk", "lblYes", "lblSave", "lblCreate", "lblSend", "lblSelect"];

    /// <summary>
    /// Name suffixes that change how a translation is shown; each action only sets one of the
    /// static flags below, and TranslateWidget strips the suffix and reads the flag.
    /// </summary>
    private static readonly Dictionary<string, Action> SuffixActions = new()
    {
        { "_Ellipsis", () => addEllipsis = true },
        { "_Lowercase", () => convertToLowerCase = true }
    };

    /// <summary>
    /// Shared between SuffixActions and TranslateWidget, so TranslateWidget clears both before each
    /// widget, or a flag set for an untranslated widget would carry over to the next one.
    /// </summary>
    private static bool addEllipsis;
    private static bool convertToLowerCase;

    /// <summary>
    /// Runs these widget types' static constructors up front, so whatever they set up is done
    /// before any Builder made through this class parses a glade file that may name them.
    /// </summary>
    static BuilderHelper()
    {
        RuntimeHelpers.RunClassConstructor(typeof(PasswordStrength).TypeHandle);
        RuntimeHelpers.RunClassConstructor(typeof(PasswordEntry).TypeHandle);
        RuntimeHelpers.RunClassConstructor(typeof(VaultSelectorButton).TypeHandle);
        RuntimeHelpers.RunClassConstructor(typeof(CredentialSettingsView).TypeHandle);
        RuntimeHelpers.RunClassConstructor(typeof(ProgressTracker).TypeHandle);
    }

    /// <summary>
    /// The caller's source path picks the resource, so ".../LoginView.cs" loads "LoginView.glade"
    /// with the "rdm" translation domain.
    /// </summary>
    /// <summary>
    /// The source path of the calling file, for CreateBuilder when a constructor chains to another.
    /// </summary>
    public static string GetCallingFile([CallerFilePath] string path = "")
    {
        return path;
    }

    public static Builder CreateBuilder([CallerFilePath] string path = "")
    {
        return new Builder(ResourceHelper.GetFullResourceNameFromPath(path), "rdm");
    }

    /// <summary>
    /// Looks up the object whose ID equals the caller's file name without extension, e.g.
    /// ".../LoginView.cs" gives "LoginView"; if that is missing, it logs and retries with
    /// WidgetUtils' ID for the same path, and returns IntPtr.Zero if both fail.
    /// </summary>
    public static IntPtr GetRootWidget(this Builder builder, [CallerFilePath] string filePath = "")
    {
        if (builder == null)
        {
            throw new ArgumentNullException();
        }

        var name = Path.GetFileNameWithoutExtension(filePath);

        var root = builder.GetRawOwnedObject(name);

        if (root == IntPtr.Zero)
        {
            LogManager.LogSilentError($"Could not find the top-level widget ID for {name}.");

            root = builder.GetRawOwnedObject(WidgetUtils.GetTopLevelWidgetID(filePath));
        }

        return root;
    }

    /// <summary>
    /// Translates the widget itself first, then the popup menu and popover of a MenuButton, which
    /// are not among its children, then every child. A menu item's submenu is translated
    /// separately, because it is not among the item's children either.
    /// </summary>
    public static void Translate(this Widget widget)
    {
        TranslateWidget(widget);

        if (widget is MenuButton menuButton)
        {
            if (menuButton.Popup is { } menu)
            {
                Translate(menu);
            }

            if (menuButton.Popover is { } popover)
            {
                Translate(popover);
            }
        }

        if (widget is not Container container) return;

        foreach (Widget child in container.AllChildren)
        {
            if (child is MenuItem { Submenu: not null } menuItem)
            {
                Translate(menuItem.Submenu as Container);
            }

            // A TreeView is a Container but is not recursed into; TranslateWidget handles its
            // column titles instead.
            if (child is Container childContainer and not TreeView)
            {
                Translate(childContainer);
            }
            else
            {
                TranslateWidget(child);
            }
        }
    }

    /// <summary>
    /// Recursively makes every descendant insensitive except Notebooks, so tabs can still be
    /// switched while their contents stay disabled; the root's own sensitivity is left unchanged.
    /// </summary>
    public static void SetReadOnly(Container root)
    {
        foreach (Widget child in root.AllChildren)
        {
            if (child is null)
            {
                continue;
            }

            if (child is Container childContainer)
            {
                SetReadOnly(childContainer);
            }

            if (child is not Notebook)
            {
                child.Sensitive = false;
            }
        }
    }

    /// <summary>
    /// The widget name is read as an image spec; unnamed images and the GTK default name "GtkImage"
    /// are skipped, and any exception while loading is logged and swallowed so one bad image does
    /// not stop the walk.
    /// </summary>
    private static void TranslateImage(Image image)
    {
        var name = image.Name;

        if (string.IsNullOrEmpty(name) || name == "GtkImage")
        {
            return;
        }

        try
        {
            image.Pixbuf = GetImage(name);
        }
        catch (Exception ex)
        {
            LogManager.LogSilentError(ex);
        }
    }

    /// <summary>
    /// Splits an image spec into size, palette color and base name, e.g. "IconXLarge" yields size
    /// "XLarge" and name "Icon"; a missing size or an unknown color makes GetSvg return null.
    /// </summary>
    private static Daldevel.Drawing.Image GetImage(string name)
    {
        string[] sizes = ["XLarge", "Large", "Medium", "Small"];
        string[] colors = Enum.GetNames(typeof(ImagePaletteType));

        var size = ExtractWord(sizes, ref name);
        var color = ExtractWord(colors, ref name);

        return GetSvg(name, size, color);
    }

    private static Daldevel.Drawing.Image GetImage(string name, string size)
    {
        return size switch
        {
            "Small" => ImageResources.GetSmallImage(name),
            "Medium" => ImageResources.GetMediumImage(name),
            "Large" => ImageResources.GetLargeImage(name),
            _ => null,
        };
    }

    private static Daldevel.Drawing.Image GetSvg(string name, string size, string color)
    {
        // The color match ignores case; a null or unknown color returns null rather than falling
        // back to a default palette.
        if (Enum.TryParse<ImagePaletteType>(color, true, out var paletteType))
        {
            return size switch
            {
                "Large" => ImageResources.GetSvgLargeImage(name, paletteType),
                "Medium" => ImageResources.GetSvgMediumImage(name, paletteType),
                "Small" => ImageResources.GetSvgSmallImage(name, paletteType),
                "XLarge" => ImageResources.GetSvgXLargeImage(name, paletteType),
                _ => null,
            };
        }

        return null;
    }

    /// <summary>
    /// Columns with an empty translation keep their original title.
    /// </summary>
    private static void TranslateTreeView(TreeView treeView)
    {
        foreach (var c in treeView.Columns)
        {
            if (c.Title.StartsWith('[') && c.Title.EndsWith(']'))
            {
                // Continue, we don't want to translate title like [Objects]
                continue;
            }

            var translation = LocalizationManager.Source.GetTranslationWithNull(c.Title, LocalizationManager.UICulture);

            if (string.IsNullOrEmpty(translation))
            {
                continue;
            }

            c.Title = translation;
        }
    }

    public static void TranslateWidget(Widget widget)
    {
        // Translate tooltips
        if (widget is null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(widget.TooltipText))
        {
            var translatedTooltip = LocalizationManager.Source.GetTranslationWithNull(widget.TooltipText, LocalizationManager.UICulture);

            if (!string.IsNullOrEmpty(translatedTooltip))
            {
                widget.TooltipText = translatedTooltip;
            }
        }

        // Add a background on buttons without a tooltip to help devs find the missing translation
        if (SystemService.IsDevelopmentComputer)
        {
            // Only buttons whose first child is a named image are marked, i.e. icon buttons that
            // lack a tooltip.
            if (widget is Button { Children.Length: > 0 } button && button.Children[0] is Image image)
            {
                if (string.IsNullOrEmpty(button.TooltipText) && image.Name != "GtkImage")
                {
                    button.StyleContext.AddClass("pinkBackground");
                }
            }
        }

        // Images and tree views are done here and never take the name-based text translation
        // below.
        if (widget is Image image1)
        {
            TranslateImage(image1);
            return;
        }

        if (widget is TreeView treeView)
        {
            TranslateTreeView(treeView);
            return;
        }

        if (widget is Entry entry)
        {
            // Pressing Enter in a plain entry activates the window's default button; search
            // entries keep Enter for themselves.
            if (entry is not SearchEntry)
            {
                entry.ActivatesDefault = true;
            }

            // Icon names use the same size and color spec as images; if no SVG matches, the
            // original named icon stays.
            if (!string.IsNullOrEmpty(entry.PrimaryIconName))
            {
                var image = GetImage(entry.PrimaryIconName);

                if (image != null)
                {
                    entry.PrimaryIconPixbuf = image;
                }
            }

            if (!string.IsNullOrEmpty(entry.SecondaryIconName))
            {
                var image = GetImage(entry.SecondaryIconName);

                if (image != null)
                {
                    entry.SecondaryIconPixbuf = image;
                }
            }
        }

        // Extract suffix from widget name to remap to something else
        var widgetName = widget.Name ?? string.Empty;

        bool continueExtracting;
        addEllipsis = false;
        convertToLowerCase = false;

        // Strips suffixes repeatedly until none is left, so they can be stacked in any order, e.g.
        // "lblSave_Ellipsis_Lowercase" sets both flags and leaves "lblSave" as the lookup key.
        do
        {
            continueExtracting = SuffixActions.Keys.Any(s =>
            {
                if (!widgetName.EndsWith(s, StringComparison.Ordinal))
                {
                    return false;
                }

                // Invoke the associated action for this suffix
                SuffixActions[s].Invoke();
                widgetName = widgetName[..^s.Length]; // Remove this suffix

                return true;
            });
        } while (continueExtracting);

        var translation = LocalizationManager.Source.GetTranslationWithNull(widgetName, LocalizationManager.UICulture);

        if (string.IsNullOrEmpty(translation)) // Untranslated void
        {
            return;
        }

        // Ellipsis is added before lowercasing, so a translation "Save" becomes "save...".
        if (addEllipsis)
        {
            translation = $"{translation}...";
            addEllipsis = false;
        }

        if (convertToLowerCase)
        {
            translation = translation.ToLower(LocalizationManager.UICulture);
            convertToLowerCase = false;
        }

        // The first matching case wins, so a Window takes its title before the Container case, and
        // any container (buttons included) that sits directly in a Stack gets its Stack page title
        // set rather than its own label.
        switch (widget)
        {
            case Window window:
                window.Title = translation;
                break;

            case Container { Parent: Stack parentFrame } container:
                parentFrame.ChildSetProperty(container, "title", new GLib.Value(translation));
                break;

            case ModelButton modelButton:
                modelButton.Text = translation;
                break;

            case Button button:
                {
                    button.Label = translation;

                    // Matched on the stripped name, so "butOk_Ellipsis" still qualifies. Each call
                    // adds a new AccelGroup to the top-level window that binds Ctrl+Return to the
                    // button's activate signal.
                    if (DefaultReceivers.Contains(widgetName) && button.Toplevel is Window buttonParent)
                    {
                        // Global shortcut handling
                        button.CanDefault = true;
                        button.HasDefault = true;
                        button.ReceivesDefault = true;

                        var accelGroup = new AccelGroup();

                        buttonParent.AddAccelGroup(accelGroup);

                        button.AddAccelerator("activate", accelGroup, Gdk.Constants.KEY_Return, Gdk.ModifierType.ControlMask, AccelFlags.Visible);
                    }

                    break;
                }

            case MenuItem menuItem:
                {
                    menuItem.Label = translation;
                    break;
                }

            case ColorLabel colorLabel:
                {
                    colorLabel.Text = translation;
                    break;
                }

            case Label label:
                {
                    label.Text = translation;
                    break;
                }

            case Entry translatedEntry:
                {
                    translatedEntry.PlaceholderText = translation;
                    break;
                }
        }
    }

    /// <summary>
    /// Scans text positions from left to right and, at each position, tries the words in array
    /// order, returning the first match. For "IconXLarge" with sizes, position 4 matches "XLarge"
    /// before "Large" at 5 is reached. Every ordinal occurrence of the match is then removed from
    /// text. It returns null and leaves text unchanged when nothing matches.
    /// </summary>
    internal static string ExtractWord(string[] words, ref string text)
    {
        var textCopy = text;

        var result = Enumerable.Range(0, text.Length)
            .SelectMany(i => words.Where(w => textCopy[i..].StartsWith(w)))
            .FirstOrDefault();

        if (string.IsNullOrEmpty(result))
        {
            return null;
        }

        text = textCopy.Replace(result, string.Empty, StringComparison.Ordinal);

        return result;
    }
}
