/*
 * Edits one text search condition: a value, a match expression and a case flag. Setters notify
 * key-value observers and call ItemChanged. LoadData fills them from saved data, and
 * SaveDataFromControls copies the backing fields into a new data object typed by the parent.
 * Unlike the custom-field editor, its parent may be any BaseSearchFieldViewController.
 */
using Core;
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SearchItemTextViewController")]
	public class SearchItemTextViewController : SearchItemViewController
	{
		bool checkCaseSensitive;
		NSArray searchExpressionArray;
		SearchItemText textExpression;
		string textValue;

		#region Constructors

		public SearchItemTextViewController (IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SearchItemTextViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Case sensitivity starts off and the expression starts at the caller's default.
		/// </summary>
		public SearchItemTextViewController (BaseSearchFieldViewController parentController, SearchItemText defaultExpressionValue) : base ("SearchItemTextViewController", NSBundle.MainBundle, parentController)
		{
			checkCaseSensitive = false;
			textExpression = defaultExpressionValue;
		}

		#endregion

		#region Actions

		[Export ("checkCaseSensitive")]
		public bool CheckCaseSensitive
		{
			get { return checkCaseSensitive; }
			set { 
				WillChangeValue ("checkCaseSensitive");
				checkCaseSensitive = value;
				DidChangeValue ("checkCaseSensitive");
				ItemChanged ();
			}
		}

		/// <summary>
		/// Built once from the SearchItemText enum values and cached.
		/// </summary>
		[Export ("searchExpressions")]
		public NSArray SearchExpressions
		{
			get { 
				if (searchExpressionArray == null) {
					searchExpressionArray = UIHelper.GetEnumValues<SearchItemText> (null);
				}

				return searchExpressionArray;
			}
		}

		[Export ("selectedSearchExpression")]
		public EnumValueModel SelectedSearchExpression
		{
			// Null when the current expression has no matching entry.
			get {return SearchExpressions.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)textExpression); }
			set {
				WillChangeValue ("selectedSearchExpression");

				// Null or undefined values fall back to default(SearchItemText).
				if (value == null || Enum.IsDefined (typeof(SearchItemText), value.Value) == false) {
					textExpression = default(SearchItemText);
				}
				else {
					textExpression = (SearchItemText)value.Value;
				}
				DidChangeValue ("selectedSearchExpression");
				ItemChanged ();
			}
		}
		
		[Export ("textValue")]
		public string TextValue
		{
			get { return textValue; }
			set {
				WillChangeValue ("textValue");
				textValue = value; 
				DidChangeValue ("textValue");
				ItemChanged ();
			}
		}

		public new SearchItemTextView View
		{
			get { return (SearchItemTextView)base.View; }
		}

		#endregion

		#region Override methods

		/// <summary>
		/// A null item changes nothing; otherwise three setters run, each calling ItemChanged.
		/// </summary>
		public override void LoadData (ISearchData item)
		{
			if (item == null) {
				return;
			}

			TextValue = item.Value;
			var expressionOptions = SearchExpressions.ToManagedArray<EnumValueModel> ();
			var expressionModel = expressionOptions.FirstOrDefault (x => x.Value == (int)item.ExpressionOption); //Expression is always a required value.
			SelectedSearchExpression = expressionModel;

			CheckCaseSensitive = item.CaseSensitive;
		}

		public override ISearchData SaveDataFromControls ()
		{
			var itemData = GetDataTypeByController ();

			// A null value is saved as an empty string, so this path never stores null.
			if (textValue == null) {
				itemData.Value = string.Empty; //This case shouldn't happen ever, since it's a required field.
			} else {
				itemData.Value = textValue;
			}

			// Fields are read directly, so saving sends no notifications.
			itemData.ExpressionOption = textExpression;
			itemData.CaseSensitive = checkCaseSensitive;

			return itemData;
		}
	}

	#endregion
}
