/*
 * Provides the base for search field panels. It holds the advanced-search host, the chosen search
 * item type, and a lazily built list of item types for binding. When the bound selection changes,
 * the setter records the type between key-value change notices. It then has the subclass redraw
 * its fields through DisplaySearchFields and tells the host through FieldChanged that the
 * parameters changed. AwakeFromNib draws the fields once, and RefreshSearchField repeats the
 * redraw-then-notify sequence on demand.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Client.Scaffolds;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Forms;
	using Daldevel.RemoteDesktopManager.Presenters;
	using Foundation;
	using System;

	public abstract partial class BaseSearchFieldViewController : BaseViewController
	{
		protected readonly IAdvancedSearch hostController;
		protected SearchItemType selectedSearchItem;
		protected NSLayoutConstraint[] searchItemConstraints;
		protected NSArray searchItemTypes;

		#region Constructors

		public BaseSearchFieldViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public BaseSearchFieldViewController(NSCoder coder) : base(coder) { }

		public BaseSearchFieldViewController(IAdvancedSearch parentController, string nibName, NSBundle bundle) : base(nibName, bundle)
		{
			this.hostController = parentController;
		}
		#endregion Constructors

		#region Outlets/Properties

		[Export("selectedSearchItem")]
		public EnumValueModel SelectedSearchItem
		{
			set
			{
				this.WillChangeValue("selectedSearchItem");
				// A null value or one outside SearchItemType falls back to the enum's zero value,
				// so an unknown binding value never reaches the cast.
				if (value == null || !Enum.IsDefined(typeof(SearchItemType), value.Value))
				{
					this.selectedSearchItem = 0;
				}
				else
				{
					this.selectedSearchItem = (SearchItemType)value.Value;
				}
				this.DidChangeValue("selectedSearchItem");

				DisplaySearchFields();
				FieldChanged();
			}
		}

		[Export("searchItemTypes")]
		public virtual NSArray SearchItemTypes
		{
			get
			{
				if (searchItemTypes == null)
				{
					searchItemTypes = UIHelper.GetEnumValues<SearchItemType>();
				}

				return searchItemTypes;
			}
		}

		#endregion Outlets/Properties

		#region Lifecycle Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			DisplaySearchFields();
		}

		#endregion Lifecycle Methods

		protected abstract void DisplaySearchFields();

		public void FieldChanged()
		{
			hostController.SaveSearchItemParametersModified();
		}

		public void RefreshSearchField()
		{
			DisplaySearchFields();
			FieldChanged();
		}
	}
}
