/*
 * Builds the editing dialog for one Active Directory attribute. LoadView picks one editor from
 * singleValue, systemOnly and propertyType: a read-only text field, an integer field with a
 * stepper, a boolean pop-up, a free text field, or a sorted multi-value list with add and remove
 * buttons. The integer and boolean editors use key-value bindings to the exported numFieldValue,
 * boolPicked and availableBoolValues keys, so code that changes those values raises
 * WillChangeValue and DidChangeValue. GetNewValues reads the result back from whichever editor was
 * built. Call it only after LoadView: before that, values is null, so any non-boolean type throws
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Edits the value of the attribute named at construction, whose current value is passed in as
    /// displayValue.
    /// </summary>
    public class ActiveDirectoryPropertyEditorViewController : BaseViewController
    {
        private readonly string propertyType;
        private UIButtonCell addBtn;
        /// <summary>
        /// Cached pop-up contents, filled on the first read of AvailableBoolValues.
        /// </summary>
        private NSArray availableBoolValues;
        private ActiveDirectoryBooleanValue boolPicked;
        private readonly string displayValue;
        private readonly string name;
        private UINumFieldCell numField;
        private int numFieldValue;
        private readonly bool singleValue;
        private readonly bool systemOnly;
        /// <summary>
        /// Set only for the read-only single value and the plain text editor. GetNewValues uses its
        /// being non-null to decide that the text field holds the answer.
        /// </summary>
        private UITextFieldCell valueField;
        /// <summary>
        /// Backing list for the multi-value editor. Every change rebuilds it in Name order and
        /// pushes it again with SetContent, so row indexes in the table match indexes here.
        /// </summary>
        private List<UIListCell.ListObject> values;
        private UIListCell valuesList;
        private UITextFieldCell valueToAdd;

        public ActiveDirectoryPropertyEditorViewController(string attributeName, string displayValue, string propertyType,
            bool systemOnly, bool singleValue)
        {
            name = attributeName;
            this.displayValue = displayValue;
            this.systemOnly = systemOnly;
            this.singleValue = singleValue;
            this.propertyType = propertyType;
        }

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            // Each read creates a new button and registers Clear on it. Multi-value mode
            // contributes no extra controls.
            get
            {
                if (singleValue)
                {
                    NSButton clearBtn = new NSButton { Title = UIResources.lblClear };
                    EventSubscriptionHandler.RegisterEventHandler(
                        Clear,
                        handler => clearBtn.Activated += handler,
                        handler => clearBtn.Activated -= handler);
                    return new[] { clearBtn };
                }

                return Enumerable.Empty<NSControl>();
            }
        }
        
        [Export("availableBoolValues")]
        private NSArray AvailableBoolValues
        {
            // The pop-up binds its content to this key and its titles to the text key path of each
            // element. The enum values are fetched once and reused afterwards.
            get
            {
                if (availableBoolValues == null)
                {
                    availableBoolValues = UIHelper.GetEnumValues<ActiveDirectoryBooleanValue>();
                }

                return availableBoolValues;
            }
        }

        private ActiveDirectoryBooleanValue BoolPicked
        {
            get => boolPicked;
            // The change notifications for "boolPicked" keep the pop-up's selectedObject binding
            // in step when code sets the value.
            set
            {
                WillChangeValue("boolPicked");
                boolPicked = value;
                DidChangeValue("boolPicked");
            }
        }
        
        [Export("boolPicked")]
        private EnumValueModel BoolPickedValue
        {
            // Receives the object the pop-up selected. A null object, or a number that is not
            // defined in ActiveDirectoryBooleanValue, falls back to None.
            set
            {
                if (value == null || !Enum.IsDefined(typeof(ActiveDirectoryBooleanValue), value.Value))
                {
                    BoolPicked = ActiveDirectoryBooleanValue.None;
                }
                else
                {
                    BoolPicked = (ActiveDirectoryBooleanValue)value.Value;
                }
            }
        }

        [Export("numFieldValue")]
        private int NumFieldValue
        {
            get => numFieldValue;
            // The number field and the stepper both bind to this key, so a change made through
            // either control reaches the other.
            set
            {
                WillChangeValue("numFieldValue");
                numFieldValue = value;
                DidChangeValue("numFieldValue");
            }
        }

        /// <summary>
        /// Checks are ordered: text field, then number field (returning its text, not
        /// NumFieldValue), then boolean syntax, then the list. A boolean left at None, or an empty
        /// list, yields a single empty string. For example, the list entries "b" and "a" give ["a",
        /// "b"].
        /// </summary>
        public string[] GetNewValues()
        {
            if (valueField != null)
            {
                return new[] { valueField.NativeTextField.StringValue };
            }

            if (numField != null)
            {
                return new[] { numField.NativeTextField.StringValue };
            }

            if (propertyType == LDAPSyntax.BOOLEAN)
            {
                if (BoolPicked == ActiveDirectoryBooleanValue.True)
                {
                    return new[] {"TRUE"};
                }

                if (BoolPicked == ActiveDirectoryBooleanValue.False)
                {
                    return new[] {"FALSE"};
                }
                
                return new[] {string.Empty};
            }
            
            if (values.Count > 0)
            {
                List<string> newValues = new List<string>();

                foreach (UIListCell.ListObject value in values)
                {
                    newValues.Add(value.Name);
                }
                
                return newValues.ToArray();
            }
            
            return new[] {string.Empty};
        }

        public override void LoadView()
        {
            View = new BaseView();

            HeaderView header = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = UIResources.gbActiveDirectoryPropertyValueEditor,
                Image = ImageResources.ContactCustomerLarge
            };

            header.EmbedUnder(View);

            UIGrid.UIGrid grid = new UIGrid.UIGrid(Class.Name);
            UIBox box = grid.CreateBox();

            UITextFieldCell attributeCell = new UITextFieldCell { Enabled = false };
            // The attribute name is always shown, disabled, whatever editor follows.
            attributeCell.NativeTextField.StringValue = name;

            box.CreateStandardRow(new UICell[]
            {
                new UILabelCell(UIResources.lblName, hidden: true),
                attributeCell
            });

            if (singleValue)
            {
                if (systemOnly)
                {
                    valueField = new UITextFieldCell();
                    valueField.NativeTextField.StringValue = displayValue;
                    valueField.Enabled = false;

                    box.CreateStandardRow(new UICell[]
                    {
                        new UILabelCell(UIResources.lblValue, hidden: true),
                        valueField
                    });
                }
                else
                {
                    if (propertyType == LDAPSyntax.INTEGER)
                    {
                        numField = new UINumFieldCell(300, int.MinValue, int.MaxValue);

                        // int.Parse throws if a non-empty displayValue is not a whole number in
                        // int range.
                        if (!String.IsNullOrEmpty(displayValue))
                        {
                            NumFieldValue = int.Parse(displayValue);
                        }

                        // ContinuouslyUpdatesValue writes NumFieldValue on each keystroke rather
                        // than only when editing ends.
                        numField.NativeTextField.Bind("value", this, "numFieldValue", new BindingOptions
                        {
                            ContinuouslyUpdatesValue = true,
                            ValueTransformer = new NullToZeroTransformer()
                        });

                        UIStepperCell stepper = new UIStepperCell(int.MinValue, int.MaxValue);
                        stepper.NativeStepper.Bind("value", this, "numFieldValue", null);

                        box.CreateStandardRow(new UICell[]
                        {
                            new UILabelCell(UIResources.lblValue, hidden: true), numField, stepper
                        });
                    }
                    else if (propertyType == LDAPSyntax.BOOLEAN)
                    {
                        UIPopUpButtonCell comboCell = new UIPopUpButtonCell();
                        comboCell.NativeButton.Bind("content", this, "self.availableBoolValues", null);
                        comboCell.NativeButton.Bind("contentValues", this, "self.availableBoolValues.text", null);
                        comboCell.NativeButton.Bind("selectedObject", this, "self.boolPicked", null);

                        // Matching is case-insensitive and by substring, and "true" is tested
                        // first. So "TRUE" gives True, and any text containing neither word gives
                        // None.
                        if (displayValue.ToLower().Contains("true"))
                        {
                            BoolPicked = ActiveDirectoryBooleanValue.True;
                        }
                        else if (displayValue.ToLower().Contains("false"))
                        {
                            BoolPicked = ActiveDirectoryBooleanValue.False;
                        }
                        else
                        {
                            BoolPicked = ActiveDirectoryBooleanValue.None;
                        }
                        
                        box.CreateStandardRow(new UICell[]
                        {
                            new UILabelCell(UIResources.lblValue, hidden: true), comboCell
                        });
                    }
                    else
                    {
                        valueField = new UITextFieldCell();
                        valueField.NativeTextField.StringValue = displayValue;
                        
                        box.CreateStandardRow(new UICell[]
                        {
                            new UILabelCell(UIResources.lblValue, hidden: true), valueField
                        });
                    }
                }
            }
            else
            {
                valueToAdd = new UITextFieldCell {RightPadding = 1f};
                addBtn = new UIButtonCell(NSImage.ImageNamed("NSAddTemplate"), true) { Enabled = false };
                
                box.CreateStandardRow(new UICell[]
                {
                    new UILabelCell(UIResources.lblValueToAdd),
                    valueToAdd,
                    addBtn
                });

                valuesList = new UIListCell(580f, 300f);
                
                // REV: Initial values need to be set before controls are bound
                values = new List<UIListCell.ListObject>();
                
                // Values are joined by "; ". For example, "b; a; ; c" splits into "b", "a", "",
                // "c". The empty piece is skipped, and sorting gives a, b, c.
                string[] separateValues = displayValue.Split("; ");

                foreach (string singleValue in separateValues)
                {
                    if (!String.IsNullOrEmpty(singleValue))
                    {
                        values.Add(new UIListCell.ListObject(singleValue));
                    }
                }

                // REV: This is a little odd, but we have to add the items from scratch in order to use
                // the ArrayController bindings with NSTableView
                values = values.OrderBy(obj => obj.Name).ToList();
                // The list content must be in place before the remove button is bound to the array
                // controller's selection below.
                valuesList.SetContent(values.ToArray());

                box.CreateRow(valuesList.GetMinimumRowHeight(), new UICell[]
                {
                    valuesList
                });

                UIButtonCell removeBtn = new UIButtonCell(NSImage.ImageNamed("NSRemoveTemplate"), true);

                box.CreateStandardRow(new UICell[]
                {
                    removeBtn
                });

                EventSubscriptionHandler.RegisterEventHandler(
                    ClickAddValue,
                    handler => addBtn.Activated += handler,
                    handler => addBtn.Activated -= handler);

                EventSubscriptionHandler.RegisterEventHandler(
                    ClickRemoveValue,
                    handler => removeBtn.Activated += handler,
                    handler => removeBtn.Activated -= handler);

                // The system-only branch never attaches the selection binding or the text-change
                // handler, so all three controls stay disabled.
                if (systemOnly)
                {
                    valueToAdd.Enabled = false;
                    addBtn.Enabled = false;
                    removeBtn.Enabled = false;
                }
                else
                {
                    // The remove button is enabled only while the table has a selection.
                    // HasSelectionTransformer turns the selection indexes into the enabled flag.
                    removeBtn.NativeButton.Bind("enabled", valuesList.NativeArrayController, "selectionIndexes", 
                        new BindingOptions { ValueTransformer = new HasSelectionTransformer() });

                    EventSubscriptionHandler.RegisterEventHandler(
                        UpdateAddButton,
                        handler => valueToAdd.NativeTextField.Changed += handler,
                        handler => valueToAdd.NativeTextField.Changed -= handler);
                }
            }
            
            // The extra 75 points of height are added on top of the grid's own height, and the
            // width is held at 600 or more. For example, a grid of 480 by 200 becomes a view of
            // 600 by 275.
            CGSize minimumSize = grid.GetMinimumSize();
            minimumSize.Height += 75;

            if (minimumSize.Width < 600)
            {
                minimumSize.Width = 600;
            }

            View.PreferredSize = minimumSize;
            grid.EmbedUnder(View, header);
        }

        private void Clear(object sender, EventArgs args)
        {
            // A system-only editor cannot be cleared.
            if (systemOnly) return;

            // In single-value mode, the only editor left when neither field exists is the boolean
            // pop-up. Clearing it sets False, not None, so GetNewValues then returns "FALSE"
            // rather than an empty string.
            if (valueField != null)
            {
                valueField.NativeTextField.StringValue = string.Empty;
            }
            else if (numField != null)
            {
                NumFieldValue = 0;
            }
            else
            {
                BoolPicked = ActiveDirectoryBooleanValue.False;
            }
        }

        private void ClickAddValue(object sender, EventArgs args)
        {
            // No duplicate check: adding an existing value adds a second entry.
            values.Add(new UIListCell.ListObject(valueToAdd.NativeTextField.StringValue));
            valueToAdd.NativeTextField.StringValue = string.Empty;
            // The field is now empty, so the add button is disabled to match until the user types
            // again.
            addBtn.Enabled = false;

            // REV: This is a little odd, but we have to add the items from scratch in order to use
            // the ArrayController bindings with NSTableView
            values = values.OrderBy(obj => obj.Name).ToList();
            valuesList.SetContent(values.ToArray());
        }

        private void ClickRemoveValue(object sender, EventArgs args)
        {
            // SelectedRow is -1 when nothing is selected. The bounds check also guards against a
            // row the list no longer holds.
            long selectedRow = valuesList.NativeTable.SelectedRow;

            if (selectedRow == -1 || selectedRow >= values.Count)
            {
                return;
            }

            // Removing an item keeps the remaining order sorted, so the list is pushed again
            // without re-sorting.
            values.RemoveAt((int)selectedRow);

            // REV: This is a little odd, but we have to add the items from scratch in order to use
            // the ArrayController bindings with NSTableView
            valuesList.SetContent(values.ToArray());
        }

        private void UpdateAddButton(object sender, EventArgs args)
        {
            if (systemOnly) return;

            // The add button is enabled whenever the field holds any text, including whitespace.
            addBtn.Enabled = !String.IsNullOrEmpty(valueToAdd.NativeTextField.StringValue);
        }
    }
}
