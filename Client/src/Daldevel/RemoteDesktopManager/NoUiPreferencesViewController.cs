/*
 * Builds a preferences page that lists every Option property marked with NoUIOptionAttribute,
 * sorted by name, with one editing row per property. Booleans become checkboxes and other non-enum
 * types become text fields. Both are bound through key-value coding to self.model plus the
 * property name with a lower-cased first letter. Enums become free-text fields that parse the
 * typed name and write the option directly. A failure while wiring up a control disables that
 * control but does not stop the page from being built.
 */
using System;
using System.Linq;
using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    public class NoUiPreferencesViewController : BasePreferencesViewController
    {
        private sealed class NoUiProperty
        {
            public NoUiProperty(string name, object value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; }
            public object Value { get; }

            /// <summary>
            /// Lower-cases only the first character to form the key path segment, so "AutoSave"
            /// becomes "autoSave"; a null or empty name is returned unchanged.
            /// </summary>
            public string Binding => Name?.Length > 0 ? char.ToLowerInvariant(Name[0]) + Name.Substring(1) : Name;
        }

        public NoUiPreferencesViewController(ConnectionEngine engine)
            : base(engine)
        {
        }

        public override NSImage Icon => NSImage.ImageNamed(Client.AppkitConstants.NSImageNameListViewTemplate);

        public override void LoadView()
        {
            base.LoadView();

            var container = new UIGrid.UIGrid(Class.Name);
            var box = container.CreateBox(UIResources.lblHiddenSettings);

            try
            {
                PropertyInfo[] settings = typeof(Option).GetProperties()
                    .Where(p => Attribute.IsDefined(p, typeof(NoUIOptionAttribute)))
                    .OrderBy(p => p.Name)
                    .ToArray()!;

                foreach (PropertyInfo setting in settings)
                {
                    var prop = new NoUiProperty(setting.Name, setting.GetValue(OptionManager.Options));

                    if (setting.PropertyType == typeof(bool))
                    {
                        var checkbox = new UICheckBoxCell(prop.Name);
                        try
                        {
                            // If Bind throws, the error is logged and the checkbox is still shown
                            // but disabled.
                            checkbox.NativeButton.Bind("value", this, $"self.model.{prop.Binding}");
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogDebug(ex);
                            checkbox.Enabled = false;
                        }

                        box.CreateCheckboxRow(checkbox);
                    }
                    else if (setting.PropertyType.IsEnum)
                    {
                        // Enums are edited as text, and the placeholder lists the allowed names;
                        // an enum with members None, Low and High shows "(None, Low, High)".
                        var popup = new UITextFieldCell { NativeTextField = { PlaceholderString = $"({string.Join(", ", Enum.GetNames(setting.PropertyType))})" } };

                        try
                        {
                            object value = setting.GetValue(OptionManager.Options);
                            popup.NativeTextField.StringValue = value?.ToString() ?? string.Empty;
                            popup.NativeTextField.Changed += (sender, _) =>
                            {
                                // The handler reads the text from the notification's object, not
                                // from the captured cell.
                                if (sender is not Foundation.NSNotification f ||
                                   f.Object is not NSTextField textField)
                                    return;

                                // Parsing ignores case, so "high" is accepted for a member named
                                // High. A successful parse writes straight into
                                // OptionManager.Options and restores the normal text colour. Any
                                // other text turns red and leaves the option unchanged.
                                if (Enum.TryParse(setting.PropertyType, textField.StringValue, true, out object result))
                                {
                                    setting.SetValue(OptionManager.Options, result);
                                    textField.TextColor = NSColor.Text;
                                }
                                else
                                {
                                    textField.TextColor = NSColor.SystemRed;
                                }
                            };
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogDebug(ex);
                            popup.Enabled = false;
                        }

                        box.CreateStandardRow(new UILabelCell(prop.Name, 200, true), popup);
                    }
                    else
                    {
                        var textField = new UITextFieldCell();
                        try
                        {
                            textField.NativeTextField.Bind("value", this, $"self.model.{prop.Binding}");
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogDebug(ex);
                            textField.Enabled = false;
                        }

                        box.CreateStandardRow(new UILabelCell(prop.Name, 200, true), textField);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception outside the per-row handlers stops adding rows and is only logged;
                // the rows created so far are still embedded below.
                LogManager.LogDebug(ex);
            }

            container.EmbedUnder(View);
        }

        protected override void Initialize()
        {
            Title = UIResources.lblHidden;
            base.Initialize();
        }
    }
}
