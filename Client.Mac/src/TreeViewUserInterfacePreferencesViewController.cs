/*
 * A preferences page for tree-view settings: one box holding three pop-up menus and six
 * checkboxes, each bound by key-value binding to a property exported under a string key. Each
 * pop-up takes its entries and their texts from the Model's lists of available values, and its
 * selection from the matching option in Model.Option. The checkbox properties read and write Model
 * members directly. LoadView builds and binds every row first, then creates the view and embeds
 * the grid under it.
 */
using System.Drawing;
using System.Linq;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// A preferences page whose layout is built in code in LoadView, not loaded from a nib, with
	/// every control wired through the exported properties below.
	/// </summary>
	public class TreeViewUserInterfacePreferencesViewController : BasePreferencesViewController
	{
		#region Constructors

		#region Coder

		/// <summary>
		/// Used when the controller is restored from an archive; all setup is still left to
		/// LoadView and Initialize.
		/// </summary>
		[Export ("initWithCoder:")]
		public TreeViewUserInterfacePreferencesViewController(NSCoder coder) : base(coder)
		{

		}
		#endregion

		/// <summary>
		/// Used when the page is created in code.
		/// </summary>
		public TreeViewUserInterfacePreferencesViewController() : base()
		{

		}

		#endregion

		#region Bindings

		// The options as the page binds them, answered from its Model: each pop-up's values are the option's enum
		// value models, its descriptions their texts and its selection the model of the option's value.
		static NSArray Texts(NSArray values) => NSArray.FromStrings(values.ToManagedArray<Client.Scaffolds.EnumValueModel>().Select(x => x.Text).ToArray());

		/// <summary>
		/// Returns the first model whose Value equals the given number, or the default when none
		/// matches; a stored option absent from the list therefore leaves the pop-up with no match
		/// to select.
		/// </summary>
		static Client.Scaffolds.EnumValueModel Selected(NSArray values, int value) => values.ToManagedArray<Client.Scaffolds.EnumValueModel>().FirstOrDefault(x => x.Value == value);

		[Export("ShortcutOverlayValues")]
		NSArray ShortcutOverlayValues => Model.AvailableShortcutOverlayMode;

		[Export("ShortcutOverlayDescriptions")]
		NSArray ShortcutOverlayDescriptions => Texts(Model.AvailableShortcutOverlayMode);

		[Export("ShortcutOverlay")]
		Client.Scaffolds.EnumValueModel ShortcutOverlay
		{
			// The enum is cast to int so it can be compared with each model's Value.
			get => Selected(Model.AvailableShortcutOverlayMode, (int)Model.Option.ShortcutOverlayMode);
			// Undoes the getter's cast: a chosen model with Value 2 stores the enum member whose
			// number is 2.
			set => Model.Option.ShortcutOverlayMode = (ShortcutOverlayMode)value.Value;
		}

		[Export("JumpDisplayClueValues")]
		NSArray JumpDisplayClueValues => Model.AvailableJumpDisplayClues;

		[Export("JumpDisplayClueDescriptions")]
		NSArray JumpDisplayClueDescriptions => Texts(Model.AvailableJumpDisplayClues);

		[Export("JumpDisplayClue")]
		Client.Scaffolds.EnumValueModel JumpDisplayClue
		{
			// JumpDisplayClue is fully qualified below because, inside this class, the bare name
			// means this property rather than the enum type.
			get => Selected(Model.AvailableJumpDisplayClues, (int)Model.Option.JumpDisplayClue);
			set => Model.Option.JumpDisplayClue = (Daldevel.RemoteDesktopManager.JumpDisplayClue)value.Value;
		}

		[Export("DefaultVaultRootValues")]
		NSArray DefaultVaultRootValues => Model.AvailableDefaultVaultRootLabels;

		[Export("DefaultVaultRootDescriptions")]
		NSArray DefaultVaultRootDescriptions => Texts(Model.AvailableDefaultVaultRootLabels);

		[Export("DefaultVaultRoot")]
		Client.Scaffolds.EnumValueModel DefaultVaultRoot
		{
			get => Selected(Model.AvailableDefaultVaultRootLabels, (int)Model.Option.DefaultVaultRootLabel);
			set => Model.Option.DefaultVaultRootLabel = (VaultRootLabel)value.Value;
		}

		/// <summary>
		/// These checkbox properties forward to Model itself rather than to Model.Option, with no
		/// conversion needed.
		/// </summary>
		[Export("AutoFocusTabOnItemSelect")]
		bool AutoFocusTabOnItemSelect { get => Model.AutoFocusTabOnItemSelect; set => Model.AutoFocusTabOnItemSelect = value; }

		[Export("AutoFocusTabContentOnSelect")]
		bool AutoFocusTabContentOnSelect { get => Model.AutoFocusTabContentOnSelect; set => Model.AutoFocusTabContentOnSelect = value; }

		[Export("AutoFocusItemOnTabSelect")]
		bool AutoFocusItemOnTabSelect { get => Model.AutoFocusItemOnTabSelect; set => Model.AutoFocusItemOnTabSelect = value; }

		/// <summary>
		/// The exported key is the one the binding in LoadView uses, even though the Model member
		/// is named differently.
		/// </summary>
		[Export("DragAndDropDisabled")]
		bool DragAndDropDisabled { get => Model.DisableDragAndDrop; set => Model.DisableDragAndDrop = value; }

		[Export("LoadCredentialsInSessions")]
		bool LoadCredentialsInSessions { get => Model.LoadCredentialsInSessions; set => Model.LoadCredentialsInSessions = value; }

		[Export("LoadSessionToolInSessions")]
		bool LoadSessionToolInSessions { get => Model.LoadSessionToolInSessions; set => Model.LoadSessionToolInSessions = value; }

		#endregion

		#region Protected Methods

		/// <summary>
		/// The page's icon is the system's built-in computer image.
		/// </summary>
		public override NSImage Icon
		{
			get
			{
				return NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);
			}
		}
		public override void LoadView()
		{
			// Every row created below is added to this grid through its box, and the grid becomes
			// visible only once it is embedded under the view at the end.
			Daldevel.UIGrid.UIGrid uiGrid = new Daldevel.UIGrid.UIGrid("TreeViewUserInterfacePreferences");

			//***TREE VIEW BOX***
			UIBox boxGeneral = uiGrid.CreateBox(UIResources.gbTreeView);

			// The 250-point label width sets the left column; the checkbox rows below use
			// 250-point spacers so their boxes line up with the pop-ups.
			UILabelCell lblShortcutOverlay = new UILabelCell(UIResources.lblShortcutOverlay, 250f, true);
			UIPopUpButtonCell cboShortcutOverlay = new UIPopUpButtonCell(260f);
			// The menu's entries come from ShortcutOverlayValues while its descriptions come from
			// ShortcutOverlayDescriptions, so both properties must return lists of the same length
			// and order.
			cboShortcutOverlay.NativeButton.Bind("contentValues", this, "ShortcutOverlayValues", null);
			cboShortcutOverlay.NativeButton.Bind("contentValuesDescriptions", this, "ShortcutOverlayDescriptions", null);
			// Picking an entry sets ShortcutOverlay, which writes the option back; opening the
			// page reads it to show the current choice.
			cboShortcutOverlay.NativeButton.Bind("selectValue", this, "ShortcutOverlay", null);

			UIRow rowShortcutOverlay = boxGeneral.CreateStandardRow(lblShortcutOverlay, cboShortcutOverlay);

			UILabelCell lblJumpDisplayClue = new UILabelCell(UIResources.lblJumpDisplayClue, 250f, true);
			UIPopUpButtonCell cboJumpDisplayClue = new UIPopUpButtonCell(260f);
			cboJumpDisplayClue.NativeButton.Bind("contentValues", this, "JumpDisplayClueValues", null);
			cboJumpDisplayClue.NativeButton.Bind("contentValuesDescriptions", this, "JumpDisplayClueDescriptions", null);
			cboJumpDisplayClue.NativeButton.Bind("selectValue", this, "JumpDisplayClue", null);

			UIRow rowJumpDisplayClue = boxGeneral.CreateStandardRow(lblJumpDisplayClue, cboJumpDisplayClue);

			// Uses the same three bindings as the two pop-ups above, so its value and description
			// lists must also match in length and order.
			UIPopUpButtonCell cboDefaultVaultRoot = new UIPopUpButtonCell(260);
			cboDefaultVaultRoot.NativeButton.Bind("contentValues", this, "DefaultVaultRootValues", null);
			cboDefaultVaultRoot.NativeButton.Bind("contentValuesDescriptions", this, "DefaultVaultRootDescriptions", null);
			cboDefaultVaultRoot.NativeButton.Bind("selectValue", this, "DefaultVaultRoot", null);
			UIRow rowDefaultVaultRoot = boxGeneral.CreateStandardRow(new UILabelCell(UIResources.lblDefaultVaultRootLabel, 250, true), cboDefaultVaultRoot);

			UICheckBoxCell chkAutoFocusTabOnItemSelect = new UICheckBoxCell(UIResources.lblAutoFocusTabOnItemSelect);
			// strongValue ties the checkbox's checked state to the bool property in both
			// directions.
			chkAutoFocusTabOnItemSelect.NativeButton.Bind("strongValue", this, "AutoFocusTabOnItemSelect", null);
			UIRow rowAutoFocusTabOnItemSelect = boxGeneral.CreateCheckboxRow(new UISpaceCell(250), chkAutoFocusTabOnItemSelect);

			UICheckBoxCell chkAutoFocusTabContentOnSelect = new UICheckBoxCell(UIResources.lblAutoFocusTabContentOnSelect);
			chkAutoFocusTabContentOnSelect.NativeButton.Bind("strongValue", this, "AutoFocusTabContentOnSelect", null);
			UIRow rowAutoFocusTabContentOnSelect = boxGeneral.CreateCheckboxRow(new UISpaceCell(250), chkAutoFocusTabContentOnSelect);

			UICheckBoxCell chkAutoFocusItemOnTabSelect = new UICheckBoxCell(UIResources.lblAutoFocusItemOnTabSelect);
			chkAutoFocusItemOnTabSelect.NativeButton.Bind("strongValue", this, "AutoFocusItemOnTabSelect", null);
			UIRow rowAutoFocusItemOnTabSelect = boxGeneral.CreateCheckboxRow(new UISpaceCell(250), chkAutoFocusItemOnTabSelect);

			//***DragAndDrop***
			UICheckBoxCell chkDisableDragAndDrop = new UICheckBoxCell(UIResources.lblDisableDragAndDrop);
			// Checked here means drag and drop is disabled, because the property forwards to
			// DisableDragAndDrop.
			chkDisableDragAndDrop.NativeButton.Bind("strongValue", this, "DragAndDropDisabled", null);
			UIRow rowDisableDragAndDrop = boxGeneral.CreateCheckboxRow(new UISpaceCell(250), chkDisableDragAndDrop);

			//Load credentials
			UICheckBoxCell chkLoadCredentialsInSessions = new UICheckBoxCell(UIResources.lblLoadCredentialsInSessions);
			chkLoadCredentialsInSessions.NativeButton.Bind("strongValue", this, "LoadCredentialsInSessions", null);
			UIRow rowLoadCredentialsInSessions = boxGeneral.CreateCheckboxRow(new UISpaceCell(250), chkLoadCredentialsInSessions);

			UICheckBoxCell chkLoadSessionToolInSessions = new UICheckBoxCell(UIResources.lblLoadSessionToolInSessions);
			chkLoadSessionToolInSessions.NativeButton.Bind("strongValue", this, "LoadSessionToolInSessions", null);
			UIRow rowLoadSessionToolInSessions = boxGeneral.CreateCheckboxRow(new UISpaceCell(250), chkLoadSessionToolInSessions);

			// The view has to exist before EmbedUnder is called, because the grid is embedded
			// under this.View; it starts with a fixed 410 by 200 frame.
			this.View = new BaseView(new CGRect(0, 0, 410, 200));

			//add to container
			NSScrollView scroller = uiGrid.EmbedUnder(this.View);
		}

		protected override void Initialize()
		{
			// The title is set before base.Initialize, so it is already in place while the base
			// initialization runs.
			this.Title = UIResources.butTreeView;
			base.Initialize();
		}

		#endregion

	}
}
