/*
 * Edits one custom-field search condition: a field title picked from a fixed list, a text value, a
 * match expression and a case flag. Each bindable setter raises key-value notifications so Cocoa
 * bindings refresh, then reports the edit to the parent through ItemChanged. LoadData fills the
 * properties from saved ISearchData. SaveDataFromControls copies the backing fields into a new
 * data object whose type the parent controller decides.
 */
using Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Foundation;
using UIHelper = Client.UIHelper;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SearchItemCustomFieldsViewController")]
	public class SearchItemCustomFieldsViewController : SearchItemViewController
	{
		bool checkCaseSensitive;
		/// <summary>
		/// Holds the selected field title, not a position; it starts as the first list entry,
		/// "Custom Field 1".
		/// </summary>
		string customComboSelectedIndex;
		NSArray searchExpressionArray;
		SearchItemText textExpression;
		string textValue;
		NSArray customComboContent;

		#region Constructors

		public SearchItemCustomFieldsViewController (IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SearchItemCustomFieldsViewController (NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Builds the five fixed field titles for the combo box and preselects the first; the
		/// parent passed here is the one ItemChanged reports to.
		/// </summary>
		public SearchItemCustomFieldsViewController (SearchFieldViewController parentController, SearchItemText defaultExpressionValue) : base("SearchItemCustomFieldsViewController", NSBundle.MainBundle, parentController)
		{
			var customFieldList = new List<string> ();
			customFieldList.Add ("Custom Field 1");
			customFieldList.Add ("Custom Field 2");
			customFieldList.Add ("Custom Field 3");
			customFieldList.Add ("Custom Field 4");
			customFieldList.Add ("Custom Field 5");

			CustomComboContent = NSArray.FromStrings (customFieldList.ToArray ());
			textExpression = defaultExpressionValue;
			customComboSelectedIndex = customFieldList.FirstOrDefault ();
		}

		#endregion

		#region Action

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

		[Export ("customComboContent")]
		public NSArray CustomComboContent
		{
			get{ return customComboContent; }
			private set{ customComboContent = value; }
		}

		[Export ("customComboSelectedValue")]
		public string CustomComboSelectedValue
		{
			get{ return customComboSelectedIndex; }
			set { 
				WillChangeValue ("customComboSelectedValue");
				customComboSelectedIndex = value;
				DidChangeValue ("customComboSelectedValue");
				ItemChanged ();
			}
		}

		/// <summary>
		/// Built once on first read from the SearchItemText enum values and cached for later reads.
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
			// Returns the list entry whose Value equals the current expression, or null if none
			// matches.
			get {return SearchExpressions.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)textExpression); }
			set {
				WillChangeValue ("selectedSearchExpression");

				// A null or undefined value falls back to default(SearchItemText) rather than
				// failing.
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

		public new SearchItemCustomFieldsView View
		{
			get { return (SearchItemCustomFieldsView)base.View; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// A null item leaves every field unchanged; otherwise each assignment goes through a
		/// property setter, so loading raises four ItemChanged calls to the parent.
		/// </summary>
		public override void LoadData (ISearchData item)
		{
			if (item == null) {
				return;
			}

			TextValue = item.Value;
			CustomComboSelectedValue = item.CustomFieldTitle;

			var expressionOptions = SearchExpressions.ToManagedArray<EnumValueModel> ();
			var expressionModel = expressionOptions.FirstOrDefault (x => x.Value == (int)item.ExpressionOption); //Expression is always a required value.
			SelectedSearchExpression = expressionModel;

			CheckCaseSensitive = item.CaseSensitive;
		}

		/// <summary>
		/// Reads the backing fields directly, so saving raises no notifications.
		/// </summary>
		public override ISearchData SaveDataFromControls ()
		{
			var itemData = GetDataTypeByController ();

			itemData.Value = textValue;
			itemData.CustomFieldTitle = customComboSelectedIndex;
			itemData.ExpressionOption = textExpression;
			itemData.CaseSensitive = checkCaseSensitive;

			return itemData;
		}
		#endregion
	}
}
