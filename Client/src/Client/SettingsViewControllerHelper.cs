/*
 * Builds AppKit settings controls from property metadata and connects them through Cocoa bindings
 * to key paths on a target object. CreateControl picks the control from the enum flag first, then
 * from the TypeCode and the other flags. Each control binds its value to bindingRoot.invariantName
 * and, when one is given, its enabled state to bindingRoot.enabledBinding. Buttons made here send
 * selectors built from the property name to that same target, so the target must implement
 * matching methods. RunOpenPanel and ChooseFont are helpers those handlers can call.
 */
using System;
using CoreGraphics;
using AppKit;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
    internal static class SettingsViewControllerHelper
    {
        /// <summary>
        /// Shows the panel as a sheet on the view's window and passes the chosen URL's file path to
        /// setResult.
        /// </summary>
        internal static void RunOpenPanel(NSView inView, bool directory, bool file, Action<string> setResult)
        {
            var panel = new NSOpenPanel
            {
                CanChooseDirectories = directory,
                CanChooseFiles = file,
                ReleasedWhenClosed = true
            };
            panel.BeginSheet(inView.Window, (x) =>
            {
                // A response of 1 is the OK response. Cancelling never calls setResult, so the
                // current value stays as it is.
                if (x == 1)
                {
                    setResult(panel.Url.Path);
                }
            });
        }

        /// <summary>
        /// Appends a missing colon, so "Host" becomes "Host:" while "Host:" is left alone. With
        /// editing, selection, bezel and background turned off, the field looks like static text.
        /// </summary>
        internal static NSTextField CreateLabel(string displayName)
        {
            var label = new NSTextField();

            if (!displayName.EndsWith(":"))
                displayName = displayName + ":";

            label.StringValue = displayName;
            label.Editable = false;
            label.DrawsBackground = false;
            label.Selectable = false;
            label.Bezeled = false;
            label.SizeToFit();
            return label;
        }

        internal static void ChooseFont(NSObject self, NSFont selectedFont)
        {
            NSFontManager fontManager = NSFontManager.SharedFontManager;
            // The target becomes the shared font manager's delegate before the panel opens, so
            // font changes made in the shared panel reach it.
            fontManager.WeakDelegate = self;

            NSFontPanel fontPanel = NSFontPanel.SharedFontPanel;

            // The false argument marks the selection as a single font rather than a mixed
            // selection.
            fontManager.SetSelectedFont(selectedFont, false);
            fontPanel.MakeKeyAndOrderFront(self);
        }

        internal static NSView CreateAccessoryControl(NSObject self, string bindingRoot, string name, string accessory, string enabledBinding)
        {
            // Lowercases the first letter of accessory to build a selector name. An empty
            // accessory string throws here.
            string functionName = char.ToLowerInvariant(accessory[0]) + accessory.Substring(1);

            var ctrl = new NSButton
            {
                BezelStyle = NSBezelStyle.Rounded,
                Bordered = true,
                Title = UIResources.butBrowseMac
            };
            ctrl.SetButtonType(NSButtonType.MomentaryPushIn);

            ctrl.SizeToFit();
            // With accessory "Browse" and name "Path" the selector is "browseForPath:". The
            // trailing colon means the handler receives the sender.
            ctrl.Action = new Selector(string.Format("{0}For{1}:", functionName, name));
            ctrl.Target = self;

            var enabledBind = string.Format("{0}.{1}", bindingRoot, enabledBinding);

            if (!string.IsNullOrEmpty(enabledBinding))
            {
                // Enabling is bound only when a binding name is given. Otherwise the button stays
                // enabled.
                ctrl.Bind("enabled".ToNSString(), self, enabledBind, ObjectHelper.NSDictionaryEmpty);
            }

            return ctrl;
        }

        internal static NSView CreateControl(
            NSObject self,
            string bindingRoot,
            TypeCode typeCode,
            bool isEnum,
            bool isFont,
            bool isCombo,
            bool isColor,
            bool isPassword,
            string name,
            string invariantName,
            string displayName,
            string enabledBinding,
            int lines,
            nfloat width)
        {
            NSView newView = null;

            var hasEnabledBinding = !string.IsNullOrEmpty(enabledBinding);
            var invariantBind = string.Format("{0}.{1}", bindingRoot, invariantName);
            // Password views bind their security state to the fixed path
            // self.connectionModel.security, whatever bindingRoot is.
            var securityBind = string.Format("{0}.{1}", "self.connectionModel", "security");
            var enabledBind = string.Format("{0}.{1}", bindingRoot, enabledBinding);
            // List items come from an "available" + name property, and each item's text property
            // is shown. With root "self.model" and name "Mode", the paths are
            // self.model.availableMode and self.model.availableMode.text.
            var available = "available" + name;
            var availableBind = string.Format("{0}.{1}", bindingRoot, available);
            var availableKeyBind = string.Format("{0}.{1}.text", bindingRoot, available);
            var hasWidth = width > 0;

            // The enum flag takes precedence over typeCode, so an enum property always gets a
            // popup of 200 points unless a width is given.
            if (isEnum)
            {
                var popupBtn = new NSPopUpButton(new CGRect(0, 0, hasWidth ? width : 200, 22), false);

                popupBtn.Bind("content".ToNSString(), self, availableBind, ObjectHelper.NSDictionaryEmpty);
                popupBtn.Bind("contentValues".ToNSString(), self, availableKeyBind, ObjectHelper.NSDictionaryEmpty);

                // selectedObject binds the chosen item object itself, not its index or title.
                popupBtn.Bind("selectedObject".ToNSString(), self, invariantBind, ObjectHelper.NSDictionaryEmpty);

                if (hasEnabledBinding)
                {
                    popupBtn.Bind("enabled".ToNSString(), self, enabledBind, ObjectHelper.NSDictionaryEmpty);
                }

                newView = popupBtn;
            }
            else
            {
                switch (typeCode)
                {
                    // An Object property with neither isColor nor isFont set creates no view, and
                    // null is returned.
                    case TypeCode.Object:
                        if (isColor)
                        {
                            var colorWell = new NSColorWell(new CGRect(0, 0, 23, 23));
                            colorWell.Bind("value".ToNSString(), self, invariantBind, ObjectHelper.NSDictionaryEmpty);

                            if (hasEnabledBinding)
                            {
                                colorWell.Bind("enabled".ToNSString(), self, enabledBind, ObjectHelper.NSDictionaryEmpty);
                            }

                            newView = colorWell;
                        }

                        // If isColor and isFont are both set, the font view replaces the color
                        // well built above.
                        if (isFont)
                        {
                            newView = new NSView();
                            var label = SettingsViewControllerHelper.CreateLabel(displayName);
                            label.SizeToFit();
                            // Pins the label at 200 points wide and cuts long font descriptions
                            // off with an ellipsis at the end.
                            label.SetFrameSize(new CGSize(200, label.Frame.Size.Height));

                            label.Cell.LineBreakMode = NSLineBreakMode.TruncatingTail;
                            label.Cell.Font = NSFontManager.SharedFontManager.ConvertWeight(true, label.Cell.Font);

                            label.Bind("value".ToNSString(), self, invariantBind, ObjectHelper.NSDictionaryEmpty);
                            // The formatter turns the bound font value into text for display.
                            label.Formatter = new FontFormatter();
                            newView.AddSubview(label);

                            var btn = new NSButton
                            {
                                BezelStyle = NSBezelStyle.Rounded,
                                Bordered = true,
                                Title = "Change..."
                            };
                            btn.SetButtonType(NSButtonType.MomentaryPushIn);

                            btn.SizeToFit();
                            // Unlike the accessory button, this selector has no trailing colon, so
                            // the handler chooseFontFor<name> takes no sender argument.
                            btn.Action = new Selector(string.Format("chooseFontFor{0}", name));
                            btn.Target = self;

                            if (hasEnabledBinding)
                            {
                                btn.Bind("enabled".ToNSString(), self, enabledBind, ObjectHelper.NSDictionaryEmpty);
                            }

                            newView.AddSubview(btn);

                            // The height stacks the label and the button with an 8-point gap. For
                            // example, a 17-point label and a 21-point button give 46.
                            var height = label.Frame.Height + btn.Frame.Height + 8;
                            newView.Frame = new CGRect(0, 0, hasWidth ? width : 200, height);

                            // AppKit places the origin at the bottom left, so this puts the label
                            // at the top and the button at the bottom.
                            label.SetFrameOrigin(new CGPoint(0, newView.Frame.Height - label.Frame.Height));
                            btn.SetFrameOrigin(new CGPoint(0, 0));
                        }

                        break;
                    case TypeCode.String:
                        if (isCombo)
                        {
                            newView = new NSComboBox(new CGRect(0, 0, hasWidth ? width : 200, 26));
                            newView.Bind("value".ToNSString(), self, invariantBind, ObjectHelper.NSDictionaryEmpty);
                            newView.Bind("content".ToNSString(), self, availableBind, ObjectHelper.NSDictionaryEmpty);
                            newView.Bind("contentValues".ToNSString(), self, availableKeyBind, ObjectHelper.NSDictionaryEmpty);
                        }
                        else if (isPassword)
                        {
                            var passwordView = new Controls.RDMPasswordView(new CGRect(0, 0, hasWidth ? width : 200, 22))
                            {
                                ShowOptionButton = true,
                                ShowToggleButton = true
                            };

                            passwordView.Bind("security".ToNSString(), self, securityBind, ObjectHelper.NSDictionaryEmpty);
                            // The continuous-update option pushes each keystroke to the model
                            // instead of waiting until editing ends.
                            passwordView.TextField.Bind("value".ToNSString(), self, invariantBind, NSDictionary.FromObjectAndKey(new NSNumber(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

                            newView = passwordView;
                        }
                        else
                        {
                            // The height is 22 points per line, so three lines give 66.
                            var textField = new NSTextField(new CGRect(0, 0, hasWidth ? width : 200, 22 * lines));

                            if (lines == 1)
                            {
                                textField.Cell.UsesSingleLineMode = true;
                            }
                            else
                            {
                                // Multi-line fields make the target their delegate. Single-line
                                // fields stay in single-line mode instead.
                                textField.WeakDelegate = self;
                            }

                            textField.Bind("value".ToNSString(), self, invariantBind, ObjectHelper.NSDictionaryEmpty);
                            newView = textField;
                        }

                        // The enabled binding applies to all three string variants: combo box,
                        // password view and text field.
                        if (hasEnabledBinding)
                        {
                            newView.Bind("enabled".ToNSString(), self, enabledBind, ObjectHelper.NSDictionaryEmpty);
                        }

                        break;
                    case TypeCode.Boolean:
                        {
                            // This starting frame is only provisional, because SizeToFit resizes
                            // the checkbox to fit its title.
                            var checkBox = new NSButton(new CGRect(0, 0, 22, 18));
                            checkBox.Title = displayName;
                            checkBox.SetButtonType(NSButtonType.Switch);
                            checkBox.Bind("value".ToNSString(), self, invariantBind, ObjectHelper.NSDictionaryEmpty);
                            checkBox.SizeToFit();

                            if (hasEnabledBinding)
                            {
                                checkBox.Bind("enabled".ToNSString(), self, enabledBind, ObjectHelper.NSDictionaryEmpty);
                            }

                            newView = checkBox;
                        }
                        break;
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                        {
                            // Int32 and UInt32 share a narrow 40-point field whose formatter
                            // limits input to digit strings.
                            var textField = new NSTextField(new CGRect(0, 0, hasWidth ? width : 40, 22));
                            textField.Bind("value".ToNSString(), self, invariantBind, ObjectHelper.NSDictionaryEmpty);
                            textField.Formatter = new DigitStringFormatter();

                            if (hasEnabledBinding)
                            {
                                textField.Bind("enabled".ToNSString(), self, enabledBind, ObjectHelper.NSDictionaryEmpty);
                            }

                            newView = textField;
                            break;
                        }

                    default:
                        // Any other TypeCode, such as Double or DateTime, throws instead of
                        // returning a view.
                        throw new Exception("Can't generate a view for this property type");
                }
            }

            return newView;
        }
    }
}
