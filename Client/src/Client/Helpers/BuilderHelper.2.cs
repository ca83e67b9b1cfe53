/*
 * Loads Glade UI definitions named after the calling source file, then localizes the widget tree
 * after loading. CreateBuilder and GetRootWidget use the caller's file path, so a view file Foo.cs
 * maps to resource Foo.glade and root object ID Foo. Translate walks a widget tree depth first and
 * hands each widget to TranslateWidget. TranslateWidget uses tooltip text, widget names and tree
 * column titles as LocalizationManager keys, and writes each translation to the property that
 * suits the widget type. Image widgets and entry icons are resolved from their names, which
 * combine an image name, a size word and a palette name, through ExtractWord and GetSvg.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Client.Utils;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using MenuButton = Gtk.MenuButton;
using Notebook = Gtk.Notebook;
using Pixbuf = Gdk.Pixbuf;
using String = System.String;
using TreeView = Gtk.TreeView;
using Window = Gtk.Window;

namespace Client.Helpers
{
    public static class BuilderHelper
    {
        /// <summary>
        /// The caller's path is cut down to its file name, with .cs replaced by .glade, so a call
        /// from src/Views/Foo.cs asks the Builder for Foo.glade.
        /// </summary>
        public static Builder CreateBuilder([CallerFilePath] string path = "")
        {
            return new Builder(ResourceHelper.GetFullResourceNameFromPath(path), "rdm");
        }

        /// <summary>
        /// Because this is an extension method it can be called on a null builder, so null is
        /// rejected explicitly. The first lookup uses the caller's file name without extension,
        /// e.g. Foo for Views/Foo.cs. When no object has that ID, the ID from
        /// WidgetUtils.GetTopLevelWidgetID for the full path is tried, and its result is returned
        /// without a further check.
        /// </summary>
        public static IntPtr GetRootWidget(this Builder builder, [CallerFilePath] string filePath = "")
        {
            if (builder == null)
            {
                throw new ArgumentNullException();
            }

            var fileName = Path.GetFileNameWithoutExtension(filePath);

            var widget = builder.GetRawOwnedObject(fileName);

            if (widget == IntPtr.Zero) //Create silent error since most object were compiled into class name
            {
                LogManager.LogSilentError("Could not find the top-level widget ID for " + fileName + ".");
                widget = builder.GetRawOwnedObject(WidgetUtils.GetTopLevelWidgetID(filePath));
            }

            return widget;
        }

        /// <summary>
        /// The widget itself is translated first, then a MenuButton's popup menu and popover, then
        /// every child. Child containers recurse through Translate. TreeViews are containers too,
        /// but they go to TranslateWidget as leaves, so their column titles are translated instead
        /// of their internal children. A menu item's submenu is translated as well as the item; a
        /// submenu that is not a Container is passed down as null and ends that call at once.
        /// </summary>
        public static void Translate(this Widget widget)
        {
            TranslateWidget(widget);

            if (widget is MenuButton menuButton)
            {
                if (menuButton.Popup != null)
                    menuButton.Popup.Translate();
                if (menuButton.Popover != null)
                    menuButton.Popover.Translate();
            }

            if (widget is not Container container)
                return;

            foreach (var control in container.AllChildren)
            {
                if (control is MenuItem { Submenu: not null } menuItem)
                {
                    Translate(menuItem.Submenu as Container);
                }

                if (control is Container innerContainer && control is not TreeView)
                {
                    Translate(innerContainer);
                }
                else
                {
                    TranslateWidget(control);
                }
            }
        }

        /// <summary>
        /// Disables every descendant of root, recursing into each container before disabling it;
        /// root itself is left unchanged and null entries are skipped. Notebooks stay sensitive, so
        /// their tabs can still be switched while the widgets on each page are disabled.
        /// </summary>
        public static void SetReadOnly(Container root)
        {
            foreach (var widget in root.AllChildren)
            {
                if (widget != null)
                {
                    if (widget is Container container)
                        SetReadOnly(container);

                    if (widget is not Notebook)
                        widget.Sensitive = false;
                }
            }
        }

        /// <summary>
        /// The image's widget name holds its image key, so unnamed images and those still carrying
        /// the type's default name GtkImage are left as they are. Any failure while resolving or
        /// converting the image is only logged, so the rest of the tree is still translated.
        /// </summary>
        private static void TranslateImage(Gtk.Image image)
        {
            var name = image.Name;
            if (String.IsNullOrEmpty(name) || name == "GtkImage")
                return;
            try
            {
                image.Pixbuf = (Pixbuf)GetImage(image.Name);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Removes a size word and then a palette name from the name, and what remains is the image
        /// name. For example, Connect followed by Small and a palette member name gives image
        /// Connect, size Small and that palette. If either part is missing, ExtractWord gives null
        /// for it and GetSvg returns null.
        /// </summary>
        private static Daldevel.Drawing.Image? GetImage(string name)
        {
            var words = new string[] { "XLarge", "Large", "Medium", "Small" };
            var colors = Enum.GetNames(typeof(ImagePaletteType));
            var s = ExtractWord(words, ref name);
            var c = ExtractWord(colors, ref name);
            var image = GetSvg(name, s, c);
            return image;
        }

        private static Daldevel.Drawing.Image? GetImage(string name, string size)
        {
            return size switch
            {
                "Small" => ImageResources.GetSmallImage(name),
                "Medium" => ImageResources.GetMediumImage(name),
                "Large" => ImageResources.GetLargeImage(name),
                _ => null,
            };
        }

        /// <summary>
        /// Palette names match case-insensitively, but size words must match exactly; an unknown or
        /// null size gives null.
        /// </summary>
        private static Daldevel.Drawing.Image? GetSvg(string name, string size, string color)
        {
            if (Enum.TryParse(color, true, out ImagePaletteType paletteType))
            {
                return size switch
                {
                    "Large" => ImageResources.GetSvgLargeImage(name, paletteType),
                    "Medium" => ImageResources.GetSvgMediumImage(name, paletteType),
                    "Small" => ImageResources.GetSvgSmallImage(name, paletteType),
                    "XLarge" => ImageResources.GetSvgXLargeImage(name, paletteType),
                    _ => null
                };
            }

            return null;
        }

        /// <summary>
        /// Titles wrapped in brackets, such as [Name], are left alone. Every other title is its own
        /// translation key, and the title is kept when no translation is found.
        /// </summary>
        private static void TranslateTreeView(TreeView treeView)
        {
            foreach (var column in treeView.Columns)
            {
                if (!column.Title.StartsWith('[') || !column.Title.EndsWith(']'))
                {
                    var newTitle = LocalizationManager.Source.GetTranslationWithNull(column.Title, LocalizationManager.UICulture);
                    if (!String.IsNullOrEmpty(newTitle))
                    {
                        column.Title = newTitle;
                    }
                }
            }
        }

        public static void TranslateWidget(Widget? widget)
        {
            if (widget == null)
                return;

            // The current tooltip text is its own lookup key; an empty or missing translation
            // leaves the tooltip unchanged.
            if (!String.IsNullOrEmpty(widget.TooltipText))
            {
                var translatedTooltip = LocalizationManager.Source.GetTranslationWithNull(widget.TooltipText, LocalizationManager.UICulture);
                if (!String.IsNullOrEmpty(translatedTooltip))
                {
                    widget.TooltipText = translatedTooltip;
                }
            }

            // On development machines, a button whose first child is a custom-named image and that
            // has no tooltip gets the pinkBackground style class, which marks icon buttons still
            // lacking a tooltip.
            if (Daldevel.RemoteDesktopManager.Kernel.SystemService.IsDevelopmentComputer)
            {
                if (widget is Button button && button.Children.Any())
                {
                    if (button.Children[0] is Gtk.Image image
                        && string.IsNullOrEmpty(button.TooltipText)
                        && image.Name != "GtkImage")
                    {
                        button.StyleContext.AddClass("pinkBackground");
                    }
                }
            }

            // Images and tree views return here, so their names are never used as text keys.
            // Entries continue past this point so that their placeholder text is also translated.
            if (widget is Gtk.Image img)
            {
                TranslateImage(img);
                return;
            }
            if (widget is Gtk.TreeView treeView)
            {
                TranslateTreeView(treeView);
                return;
            }
            if (widget is Entry entry)
            {
                if (!String.IsNullOrEmpty(entry.PrimaryIconName))
                {
                    // Entry icon names go through the same size and palette parsing as image
                    // widget names.
                    entry.PrimaryIconPixbuf = (Pixbuf)GetImage(entry.PrimaryIconName);
                }

                if (!String.IsNullOrEmpty(entry.SecondaryIconName))
                {
                    entry.SecondaryIconPixbuf = (Pixbuf)GetImage(entry.SecondaryIconName);
                }
            }

            // A name ending in _Ellipsis is looked up without that marker and gets three dots
            // appended. For example, Open_Ellipsis uses key Open, and a translation Open file
            // becomes Open file... Replace removes every occurrence of the marker, not only the
            // one at the end.
            var name = widget.Name ?? string.Empty;
            var hasEllipsis = name.EndsWith("_Ellipsis");
            if (hasEllipsis)
                name = name.Replace("_Ellipsis", string.Empty, System.StringComparison.Ordinal);

            var translation = LocalizationManager.Source.GetTranslationWithNull(name, LocalizationManager.UICulture);
            if (String.IsNullOrEmpty(translation))
                return;

            if (hasEllipsis)
                translation += "...";

            // The first matching case wins, so order matters. A Button is a container, so a button
            // placed directly in a Stack gets the stack page title instead of a label. ModelButton
            // derives from Button and must come before it to have its Text set.
            switch (widget)
            {
                case Window window:
                    window.Title = translation;
                    break;
                case Container container when container.Parent is Stack:
                    ((Stack)container.Parent).ChildSetProperty(container, "title", new GLib.Value(translation));
                    break;
                case Client.Views.Controls.ColorLabel colorLabel:
                    colorLabel.Text = translation;
                    break;
                case Label label:
                    label.Text = translation;
                    break;
                case ModelButton modelButton:
                    modelButton.Text = translation;
                    break;
                case Button button:
                    button.Label = translation;
                    break;
                case MenuItem menuItem:
                    menuItem.Label = translation;
                    break;
                case Entry txt:
                    txt.PlaceholderText = translation;
                    break;
            }
        }

        /// <summary>
        /// Scans text positions from left to right and tests the words in array order at each
        /// position, so the leftmost match wins and a tie at one position goes to the earlier word.
        /// Every ordinal occurrence of the match is removed from text through the ref parameter;
        /// e.g. words {Large, Small} with text IconSmall return Small and leave Icon. When nothing
        /// matches, including for empty text, it returns null and leaves text unchanged.
        /// </summary>
        internal static String ExtractWord(string[] words, ref String text)
        {
            // A lambda cannot capture a ref parameter, so the query works on this local copy.
            var textCopy = text;
            var match = Enumerable.Range(0, text.Length)
                .SelectMany(i => words
                    .Where(w => textCopy[i..].StartsWith(w)))
                .FirstOrDefault();

            if (string.IsNullOrEmpty(match))
                return null;

            text = textCopy.Replace(match, string.Empty, System.StringComparison.Ordinal);
            return match;
        }
    }
}
