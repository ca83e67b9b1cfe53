/*
 * Backs an editor combining an editable combo of suggested values, a match expression and a
 * case-sensitivity flag, all exposed through key-value coding for bindings. Every setter wraps its
 * write in will/did change notifications and then calls ItemChanged. LoadData pushes stored search
 * data through those setters, and SaveDataFromControls copies the value, expression and flag back
 * into data from the base class.
 */
using Core;
using System;
using System.Linq;
using Foundation;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SearchItemComboTextViewController")]
	public class SearchItemComboTextViewController : SearchItemViewController
	{
		#region Variables

		bool checkCaseSensitiveBool;

		string comboSelectedValueString;

		NSArray searchExpressionsArray;

		SearchItemText selectedSearchExpressionEnum;

		NSArray comboContentNSArray;

		#endregion

		#region Constructors

		public SearchItemComboTextViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SearchItemComboTextViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Fields are set directly, so construction sends no change notifications; case sensitivity
		/// always starts off.
		/// </summary>
		public SearchItemComboTextViewController(SearchFieldViewController parentController, NSArray data, SearchItemText defaultExpressionValue, string defaultDataValue = "")
			 : base("SearchItemComboTextViewController", NSBundle.MainBundle, parentController)
		{
			ComboContent = data;
			comboSelectedValueString = defaultDataValue;
			checkCaseSensitiveBool = false;
			selectedSearchExpressionEnum = defaultExpressionValue;
		}

		#endregion

		#region Custom Actions

		public new SearchItemComboTextView View
		{
			get
			{
				return (SearchItemComboTextView)base.View;
			}
		}

		#endregion

		#region KVC exposed values

		[Export("checkCaseSensitive")]
		public bool CheckCaseSensitive
		{
			get
			{
				return checkCaseSensitiveBool;
			}

			set
			{
				this.WillChangeValue("checkCaseSensitive");
				this.checkCaseSensitiveBool = value;
				this.DidChangeValue("checkCaseSensitive");
				ItemChanged();
			}
		}

		[Export("comboContent")]
		public NSArray ComboContent
		{
			get
			{
				return comboContentNSArray;
			}

			private set
			{
				this.comboContentNSArray = value;
			}
		}

		[Export("comboSelectedValue")]
		public string ComboSelectedValue
		{
			get
			{
				return comboSelectedValueString;
			}

			set
			{
				this.WillChangeValue("comboSelectedValue");
				this.comboSelectedValueString = value;
				this.DidChangeValue("comboSelectedValue");
				ItemChanged();
			}
		}

		[Export("searchExpressions")]
		public NSArray SearchExpressions
		{
			get
			{
				// The expression list is built once on first read and cached for later lookups.
				if (searchExpressionsArray == null)
				{
					this.searchExpressionsArray = UIHelper.GetEnumValues<SearchItemText>();
				}
				return searchExpressionsArray;
			}
		}

		[Export("selectedSearchExpression")]
		public EnumValueModel SelectedSearchExpression
		{
			get
			{
				// Maps the stored enum back to its list entry by integer Value; the result is null
				// if the list has no such entry.
				var searchExpressions = SearchExpressions.ToManagedArray<EnumValueModel>();
				return searchExpressions.FirstOrDefault(c => c.Value == (int)selectedSearchExpressionEnum);
			}

			set
			{
				this.WillChangeValue("selectedSearchExpression");
				// A null entry or an integer outside SearchItemText falls back to Contain; for
				// example, loading data whose ExpressionOption is absent from the list passes null
				// here and selects Contain.
				if (value == null || !Enum.IsDefined(typeof(SearchItemText), value.Value))
				{
					this.selectedSearchExpressionEnum = SearchItemText.Contain;
				}
				else
				{
					this.selectedSearchExpressionEnum = (SearchItemText)value.Value;
				}
				this.DidChangeValue("selectedSearchExpression");
				ItemChanged();
			}
		}

		#endregion

		public override void LoadData(ISearchData item)
		{
			if (item == null)
			{
				return;
			}

            // Each of these three setters calls ItemChanged, so one load reports three changes.
            ComboSelectedValue = item.Value;
            var searchExpressions = SearchExpressions.ToManagedArray<EnumValueModel>();
            SelectedSearchExpression = searchExpressions.FirstOrDefault(c => c.Value == (int)item.ExpressionOption);
			CheckCaseSensitive = item.CaseSensitive;
		}

		/// <summary>
		/// Copies the backing fields into the data object from GetDataTypeByController, so the
		/// saved expression is the enum itself rather than its list entry.
		/// </summary>
		public override ISearchData SaveDataFromControls()
		{
			var data = GetDataTypeByController();
			data.Value = comboSelectedValueString;
			data.ExpressionOption = selectedSearchExpressionEnum;
			data.CaseSensitive = checkCaseSensitiveBool;
			return data;
		}
	}
}
