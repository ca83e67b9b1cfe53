/*
 * Edits one terminal custom key mapping in a grid of a key pop-up, a modifier pop-up and a
 * sequence text field, each bound through key-value coding to an exported property. The pop-up
 * lists are built lazily from the key and modifier enums, and the exported properties translate
 * between a selected list entry and the enum value held in a field, falling back to None or
 * Default for null or undefined selections. When a model is supplied, LoadView copies its values
 * in after the bindings exist so the controls show them.
 */
namespace Client
{
    using System;
    using AppKit;
    using CoreGraphics;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.UIGrid;
    using Foundation;
    using ObjCRuntime;
    using Client.Scaffolds;

    public class TerminalKeyMapEditViewController : BaseViewController
    {
        private NSArray availableCustomKeyMaps;
        private NSArray availableCustomKeyModifiers;
        /// <summary>
        /// Key and modifier are stored as enum values; CustomKeyMap and CustomKeyModifier convert
        /// them to and from list entries.
        /// </summary>
        private TerminalCustomKeyMapKey mapKey;
        private TerminalCustomKeyMapModifier mapModifier;
        private string sequence;
        /// <summary>
        /// Set only by the two-argument constructor; with any other constructor it stays null and
        /// LoadView keeps the defaults.
        /// </summary>
        private readonly TerminalCustomKeyMapModel terminalCustomKeyMapModel;

        [Export("availableCustomKeyMaps")]
        public NSArray AvailableCustomKeyMaps
        {
            get
            {
                // Built once and cached, so the pop-up binding reads the same array instance each
                // time.
                if (this.availableCustomKeyMaps == null)
                {
                    this.availableCustomKeyMaps = UIHelper.GetEnumValues<TerminalCustomKeyMapKey>(null);
                }

                return this.availableCustomKeyMaps;
            }
        }

        public TerminalKeyMapEditViewController(ConnectionEngine engine) : base(engine)
        {
            // Do nothing.
        }
        
        /// <summary>
        /// Chains to the engine constructor before keeping the model to edit.
        /// </summary>
        public TerminalKeyMapEditViewController(ConnectionEngine engine, TerminalCustomKeyMapModel terminalCustomKeyMapModel) : this(engine)
        {
            this.terminalCustomKeyMapModel = terminalCustomKeyMapModel;
        }

        public TerminalKeyMapEditViewController(NSCoder coder) : base(coder)
        {
            // Do nothing.
        }

        protected internal TerminalKeyMapEditViewController(NativeHandle handle) : base(handle)
        {
            // Do nothing.
        }

        [Export("availableCustomKeyModifiers")]
        public NSArray AvailableCustomKeyModifiers
        {
            get
            {
                if (this.availableCustomKeyModifiers == null)
                {
                    this.availableCustomKeyModifiers = UIHelper.GetEnumValues<TerminalCustomKeyMapModifier>(null);
                }

                return this.availableCustomKeyModifiers;
            }
        }

        [Export("customKeyMap")]
        public EnumValueModel CustomKeyMap
        {
            // The pop-up pushes its selection here and reads back the matching entry of
            // availableCustomKeyMaps for the value held in the mapKey field.
            get
            {
                // Linear scan by index, casting each entry's value to the key enum and comparing
                // it with mapKey; returns null when no entry matches.
                for (nuint i = 0; i < this.AvailableCustomKeyMaps.Count; i++)
                {
                    var item = this.AvailableCustomKeyMaps.GetItem<EnumValueModel>(i);
                    if (item != null && (TerminalCustomKeyMapKey)item.Value == this.mapKey)
                    {
                        return item;
                    }
                }

                return null;
            }

            set
            {
                this.WillChangeValue("customKeyMap");

                // A null or undefined value resets to None, so mapKey always holds a defined
                // member.
                if (value == null || !Enum.IsDefined(typeof(TerminalCustomKeyMapKey), value.Value))
                {
                    this.mapKey = TerminalCustomKeyMapKey.None;
                }
                else
                {
                    this.mapKey = (TerminalCustomKeyMapKey)value.Value;
                }
                
                this.DidChangeValue("customKeyMap");
            }
        }

        [Export("customKeyModifier")]
        public EnumValueModel CustomKeyModifier
        {
            get
            {
                // Same scan as CustomKeyMap, comparing against mapModifier.
                for (nuint i = 0; i < this.AvailableCustomKeyModifiers.Count; i++)
                {
                    var item = this.AvailableCustomKeyModifiers.GetItem<EnumValueModel>(i);
                    if (item != null && (TerminalCustomKeyMapModifier)item.Value == this.mapModifier)
                    {
                        return item;
                    }
                }

                return null;
            }

            set
            {
                this.WillChangeValue("customKeyModifier");

                // A null or undefined value resets to Default.
                if (value == null || !Enum.IsDefined(typeof(TerminalCustomKeyMapModifier), value.Value))
                {
                    this.mapModifier = TerminalCustomKeyMapModifier.Default;
                }
                else
                {
                    this.mapModifier = (TerminalCustomKeyMapModifier)value.Value;
                }
                
                this.DidChangeValue("customKeyModifier");
            }
        }

        [Export("sequence")]
        public string Sequence
        {
            get
            {
                return this.sequence;
            }

            // Unlike the enum setters, stores the value unchecked, including null or empty text.
            set
            {
                this.WillChangeValue("sequence");
                this.sequence = value;
                this.DidChangeValue("sequence");
            }
        }

        public override void LoadView()
        {
            // The base builds the view; its preferred size is then set to 500x200.
            base.LoadView();
            
            this.View.PreferredSize = new CGSize(500, 200);
            
            var grid = new UIGrid(this.Class.Name);
            var mainBox = grid.CreateBox(false);
            var keyCell = new UIPopUpButtonCell(200);
            // The self. prefix resolves to this controller, so these key paths name the same
            // properties as plain keys.
            keyCell.NativeButton.Bind("content", this, "self.availableCustomKeyMaps", null);
            keyCell.NativeButton.Bind("contentValues", this, "self.availableCustomKeyMaps.text", null);
            // The popup binds selectedObject to a read-write property, so the choice flows
            // from the control into the controller and back.
            keyCell.NativeButton.Bind("selectedObject", this, "self.customKeyMap", null);
            mainBox.CreateStandardRow(new UILabelCell(UIResources.lblKey, 160, true), keyCell);

            var modifierCell = new UIPopUpButtonCell(200);
            modifierCell.NativeButton.Bind("content", this, "self.availableCustomKeyModifiers", null);
            modifierCell.NativeButton.Bind("contentValues", this, "self.availableCustomKeyModifiers.text", null);
            modifierCell.NativeButton.Bind("selectedObject", this, "self.customKeyModifier", null);
            mainBox.CreateStandardRow(new UILabelCell(UIResources.lblModifier, 160, true), modifierCell);

            var sequenceCell = new UITextFieldCell(200);
            // Continuous updates push each keystroke into Sequence instead of waiting for editing
            // to end.
            sequenceCell.NativeTextField.Bind("value", this, "self.sequence", new BindingOptions { ContinuouslyUpdatesValue = true });
            mainBox.CreateStandardRow(new UILabelCell(UIResources.lblSequence, 160, true), sequenceCell);

            // Places the grid in the controller's view.
            grid.EmbedUnder(this.View);

            // Copies the model only after the bindings exist and does so through the property
            // setters, whose change notifications make the bound controls show the loaded values;
            // writing the fields directly would leave the controls unaware.
            if (this.terminalCustomKeyMapModel != null)
            {
                this.CustomKeyMap = terminalCustomKeyMapModel.CustomKeyMap;
                this.CustomKeyModifier = terminalCustomKeyMapModel.CustomKeyModifier;
                this.Sequence = terminalCustomKeyMapModel.Sequence;
            }
        }

        /// <summary>
        /// Defers entirely to the base OK check.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            return base.OnBeforeOKClick();
        }
    }
}
