/*
 * Shows, and optionally edits, a list of extra custom fields for a connection. The constructor
 * copies the given entities into initialCustomFields, the working list; BuildUIGrid wraps each one
 * in a CustomFieldEntityModel, adds title and value controls, and gathers the models' entities
 * into CustomFieldEntities, which is what callers read back. When the view is editable, a type
 * pop-up with an Add button appends a blank entity, and each field gets a Delete button tagged
 * with its index; both actions call RefreshView, which removes every subview and rebuilds the
 * header and grid from initialCustomFields. Non-regular fields use a password view whose reveal
 * toggle depends on the role's permission for the loaded connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    public class MoreCustomFieldsViewController : BaseViewController
    {
        #region Fields
        private NSArray availableCustomFieldTypes;

		private AppKit.BindingOptions continuouslyUpdateBindingOption;
        private bool isEditable;
		private CustomFieldType selectedType;

        /// <summary>
        /// Working list that Add and Delete change; the constructor replaces it only for a non-null
        /// argument, so null leaves it empty.
        /// </summary>
        private readonly List<CustomFieldEntity> initialCustomFields = new List<CustomFieldEntity>();
        private readonly Connection loadedConnection;

        /// <summary>
        /// Position of the field being built, reset on every rebuild; it drives both default title
        /// numbering and the Delete button tags.
        /// </summary>
        private int customFieldsCount = 0;
        /// <summary>
        /// Offset for default titles: the first extra field is numbered 6, the second 7, and so on.
        /// </summary>
        private const int REGULAR_CUSTOM_FIELDS = 5;
        private const int LABEL_WIDTH = 150;
        private const int POPUP_WIDTH = 250;
        private const int TEXTVIEW_HEIGHT = 130;
        #endregion

        #region Properties
        /// <summary>
        /// Null until LoadView runs; BuildUIGrid clears and refills it on every rebuild, so it
        /// always mirrors the current models.
        /// </summary>
        public List<CustomFieldEntity> CustomFieldEntities { get; private set; }

        /// <summary>
        /// The setter notifies the "enabled" and "editable" bindings of the title, value and
        /// password controls.
        /// </summary>
        [Export("isEditable")]
        public bool IsEditable
        {
            get => this.isEditable;
            set
            {
                this.WillChangeValue("isEditable");

                this.isEditable = value;

                this.DidChangeValue("isEditable");
            }
        }

        [Export("availableCustomFieldTypes")]
        private NSArray AvailableCustomFieldTypes
        {
            get
            {
                if (this.availableCustomFieldTypes == null)
                {
                    // Fetched once and cached, then reused by the pop-up's content and
                    // contentValues bindings.
                    this.availableCustomFieldTypes = UIHelper.GetEnumValues<CustomFieldType>();
                }

                return this.availableCustomFieldTypes;
            }
        }
        #endregion

        [Export("canReveal")]
        private bool CanReveal
        {
            get
            {
                // Evaluated on every read; BuildUIGrid reads it twice for each sensitive field.
                return ConnectionManager.DataSource.Engine.Role.CanViewSensitiveInformation(this.loadedConnection);
            }
        }

        #region Constructors

        public MoreCustomFieldsViewController(CustomFieldEntity[] customFieldEntities, bool isEditable, Connection connection)
            : base()
        {

            if (customFieldEntities != null)
            {
                this.initialCustomFields = customFieldEntities.ToList();
            }

            this.IsEditable = isEditable;
            this.loadedConnection = connection;
        }

        #endregion

        [Export("selectedType")]
        private Client.Scaffolds.EnumValueModel SelectedType
        {
            set
            {
                this.WillChangeValue("selectedType");

				// A null or undefined selection falls back to RegularEscaped, so Add then creates
				// a regular text field.
				if ((value != null) && Enum.IsDefined(typeof(CustomFieldType), value.Value))
				{
					this.selectedType = (CustomFieldType)value.Value;
				}
				else
				{
					this.selectedType = CustomFieldType.RegularEscaped;
				}


                this.DidChangeValue("selectedType");
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            // Header
            var headerView = new HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Title = UIResources.gbMoreCustomFields;
            headerView.Image = ImageResources.SectionCustomFieldLarge;
            headerView.EmbedUnder(View);

            // Must exist before BuildUIGrid, which calls Clear on it.
            this.CustomFieldEntities = new List<CustomFieldEntity>();

            var uiGrid = this.BuildUIGrid();

            uiGrid.EmbedUnder(View, headerView);

            this.View.PreferredSize = new CGSize(650, 575);
        }

        void AddCustomField(Object sender, EventArgs e)
        {
            // The sensitive flag is true only for the Sensitive type; the new entity goes to the
            // end of the list, and the rebuild gives it a default title.
            this.initialCustomFields.Add(new CustomFieldEntity((this.selectedType == CustomFieldType.Sensitive), string.Empty, string.Empty, this.selectedType, string.Empty));
            this.RefreshView();
        }

        #region Private Methods

        private UIGrid.UIGrid BuildUIGrid()
        {
            var uiGrid = new UIGrid.UIGrid(this.Class.Name);

			// We need to bind every fields to a temporary CustomField object, then we save those modification when we press OK otherwise Cocoa automatically change the value on the Connection object without notifying our app.
			// Thus we can't cancel the change made by the user
			this.continuouslyUpdateBindingOption = new BindingOptions()
			{
				ContinuouslyUpdatesValue = true
            };

            // Add custom
            UIBox box;
			if (this.isEditable)
			{
				box = uiGrid.CreateBox(false);

				UIPopUpButtonCell cellCustomField = new UIPopUpButtonCell(POPUP_WIDTH);
				cellCustomField.RightPadding = 1; // space between the right side of the cell and the next one
                cellCustomField.NativeButton.Bind("content", this, "self.availableCustomFieldTypes");
                cellCustomField.NativeButton.Bind("contentValues", this, "self.availableCustomFieldTypes.text");
                cellCustomField.NativeButton.Bind("selectedObject", this, "self.selectedType");

				UIButtonCell butAddCustomField = new UIButtonCell(UIResources.lblAdd);
				EventSubscriptionHandler.RegisterEventHandler(AddCustomField, eventHandler => butAddCustomField.NativeButton.Activated += eventHandler, eventHandler => butAddCustomField.NativeButton.Activated -= eventHandler);

				box.CreateStandardRow(
					new UICell[] {
						new UILabelCell(UIResources.lblCustomFieldType, LABEL_WIDTH, true),
						cellCustomField,
						butAddCustomField
					}
					);
			}

			// Resetting here restarts numbering and tags at 0, so after any add or delete they
			// match positions in initialCustomFields again.
			this.customFieldsCount = 0;
			this.CustomFieldEntities.Clear();

			box = uiGrid.CreateBox(false);

			foreach (CustomFieldEntity customFieldEntity in this.initialCustomFields)
			{
				var customFieldEntityModel = new Client.Scaffolds.CustomFieldEntityModel(this.Engine, customFieldEntity);

				if (string.IsNullOrEmpty(customFieldEntityModel.CustomFieldTitle) || customFieldEntityModel.CustomFieldTitle.StartsWith(UIResources.lblCustom + " #"))
				{
					customFieldEntityModel.CustomFieldTitle = UIResources.lblCustom + " #" + (REGULAR_CUSTOM_FIELDS + this.customFieldsCount + 1);
				}

				// RegularEscaped gets a multi-line text view bound to customFieldValue; every
				// other type gets a password view bound to customFieldValueSensitive.
				if (customFieldEntity.CustomFieldType == CustomFieldType.RegularEscaped)
                {
					// Title
					var labelCell = new UILabelCell(string.Empty, LABEL_WIDTH, true);
                    // Continuous updates push each keystroke of the title into the model instead
                    // of waiting for editing to end.
                    labelCell.NativeLabel.Bind("value", customFieldEntityModel, "self.customFieldTitle", this.continuouslyUpdateBindingOption);
                    labelCell.NativeLabel.Bind("enabled", this, "isEditable");
                    labelCell.NativeLabel.Editable = true;
                    labelCell.NativeLabel.TextColor = Color.DashboardColor;

					// Value
					var textViewCell = new UITextViewCell(TEXTVIEW_HEIGHT, true);
                    // Unlike the title and sensitive value, this binding has no continuous-update
                    // option.
                    textViewCell.NativeTextView.Bind("value", customFieldEntityModel, "customFieldValue");
                    textViewCell.NativeTextView.Bind("editable", this, "isEditable");

                    box.CreateRow(textViewCell.GetMinimumRowHeight(),
                        new UICell[] {
                                labelCell, 
                                textViewCell
                        });
                }
                else
                {
					// Title
					var labelCell = new UILabelCell(string.Empty, LABEL_WIDTH, true);
					labelCell.NativeLabel.Bind("value", customFieldEntityModel, "self.customFieldTitle", this.continuouslyUpdateBindingOption);
					labelCell.NativeLabel.Bind("enabled", this, "isEditable");
					labelCell.NativeLabel.Editable = true;
					labelCell.NativeLabel.TextColor = Color.DashboardColor;

					// Value
					var passwordViewCell = new UIPasswordViewCell(this.Engine);
					passwordViewCell.NativePasswordView.TextField.Bind("value", customFieldEntityModel, "customFieldValueSensitive", this.continuouslyUpdateBindingOption);
					passwordViewCell.NativePasswordView.Bind("enabled", this, "isEditable");

					box.CreateStandardRow(
						new UICell[] {
							labelCell,
							passwordViewCell
						}
					);

                    // The reveal toggle is shown and enabled only when the role may view sensitive
                    // information for the loaded connection; the option button is always hidden.
                    passwordViewCell.NativePasswordView.ShowToggleButton = this.CanReveal;
                    passwordViewCell.NativePasswordView.ToggleButton.Enabled = this.CanReveal;
                    passwordViewCell.NativePasswordView.ShowOptionButton = false;
                }

                if (this.isEditable)
                {                    
                    var butDelete = new UIButtonCell(UIResources.lblDelete);
					EventSubscriptionHandler.RegisterEventHandler(DeleteCustomField, eventHandler => butDelete.NativeButton.Activated += eventHandler, eventHandler => butDelete.NativeButton.Activated -= eventHandler);
                    // The tag is this entity's index in initialCustomFields, because the count
                    // rises once per entity in list order; DeleteCustomField uses it to remove the
                    // entry.
                    butDelete.NativeButton.Tag = (nint)this.customFieldsCount;

			        box.CreateStandardRow(new UICell[] {new UISpaceCell(LABEL_WIDTH), butDelete }
					);
                }

                // The model's entity is collected so edits made through the bindings are what
                // callers read back.
                this.CustomFieldEntities.Add(customFieldEntityModel.CustomFieldEntity);
                this.customFieldsCount++;
            }

            return uiGrid;
        }

        void DeleteCustomField(object sender, EventArgs e)
        {
            NSButton button = sender as NSButton;
            // The tag index stays valid because every add or delete rebuilds the grid and
            // reassigns the tags.
            this.initialCustomFields.RemoveAt((int)button.Tag);
            this.RefreshView();
        }

        private void RefreshView()
        {
            // Remove everything from HeaderView and UIGrid

            foreach (NSView view in this.View.Subviews)
            {
                view.RemoveFromSuperview();
            }

            // Header view
            var headerView = new HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Title = UIResources.gbMoreCustomFields;
            headerView.Image = ImageResources.SectionCustomFieldLarge;
            headerView.EmbedUnder(View);

            var uiGrid = this.BuildUIGrid();

            uiGrid.EmbedUnder(View, headerView);

            // Same fixed size as LoadView, so the window keeps its size after each rebuild.
            this.View.PreferredSize = new CGSize(650, 575);
        }

        #endregion
    }
}
