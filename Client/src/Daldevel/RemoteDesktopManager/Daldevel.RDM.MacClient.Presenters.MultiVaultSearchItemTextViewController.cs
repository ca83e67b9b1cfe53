/*
 * Holds a text search item: the text, a case-sensitivity flag and a match expression taken from
 * the SearchItemText values, each exposed for binding with change notices. Every setter calls
 * ItemChanged after its notice, so the parent field controller tells its host that the parameters
 * changed. SaveDataFromControls copies the three values into data of the type matching the parent
 * controller.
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

	[Register("MultiVaultSearchItemTextViewController")]
	public partial class MultiVaultSearchItemTextViewController : MultiVaultSearchItemViewController
	{
		bool checkCaseSensitive;
		NSArray searchExpressions;
		SearchItemText currentSearchExpression;
		string textValue;

		#region Constructors

		public MultiVaultSearchItemTextViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public MultiVaultSearchItemTextViewController(NSCoder coder) : base(coder) { }

		public MultiVaultSearchItemTextViewController(BaseSearchFieldViewController parentController, SearchItemText defaultExpresssionValue) : base("MultiVaultSearchItemTextView", NSBundle.MainBundle, parentController)
		{
			// Goes through the property setter, so ItemChanged runs during construction. The
			// parent passed in, and that parent's host, must already be usable at this point.
			this.CheckCaseSensitive = false;
			this.currentSearchExpression = defaultExpresssionValue;
		}

		#endregion Constructors

		#region Outlets/Properties

		[Export("checkCaseSensitive")]
		public bool CheckCaseSensitive
		{
			get { return checkCaseSensitive; }
			set
			{
				this.WillChangeValue("checkCaseSensitive");
				checkCaseSensitive = value;
				this.DidChangeValue("checkCaseSensitive");

				ItemChanged();
			}
		}

		[Export("searchExpressions")]
		public NSArray SearchExpressions
		{
			get
			{
				if (searchExpressions == null)
				{
					searchExpressions = UIHelper.GetEnumValues<SearchItemText>();
				}

				return searchExpressions;
			}
		}

		[Export("selectedSearchExpression")]
		public EnumValueModel SelectedSearchExpression
		{
			set
			{
				this.WillChangeValue("selectedSearchExpression");

				// A null selection or one outside SearchItemText falls back to the zero expression
				// value.
				if (value == null || !Enum.IsDefined(typeof(SearchItemText), value.Value))
				{
					this.currentSearchExpression = 0;
				}
				else
				{
					this.currentSearchExpression = (SearchItemText)value.Value;
				}

				this.DidChangeValue("selectedSearchExpression");

				ItemChanged();
			}
		}

		[Export("textValue")]
		public string TextValue
		{
			get { return textValue; }
			set
			{
				this.WillChangeValue("textValue");

				this.textValue = value;

				this.DidChangeValue("textValue");

				ItemChanged();
			}
		}

		#endregion Outlets/Properties

		public new MultiVaultSearchItemTextView View
		{
			get
			{
				return base.View as MultiVaultSearchItemTextView;
			}
		}

		public override ISearchData SaveDataFromControls()
		{
			ISearchData data = this.GetDataTypeByController();

			// A null text is saved as an empty string, so the search data never carries null; an
			// untouched field saves "".
			if (this.textValue == null)
			{
				data.Value = string.Empty;
			}
			else
			{
				data.Value = this.textValue;
			}

			data.ExpressionOption = this.currentSearchExpression;
			data.CaseSensitive = this.checkCaseSensitive;

			return data;
		}
	}
}
