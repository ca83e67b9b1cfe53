/*
 * Edits one keyword search criterion and exposes its state to Cocoa bindings through exported,
 * key-value-observable properties. LoadData fills the fields from an ISearchData, and its
 * FreeSearch flag decides whether Value goes to the free text or to the keyword string.
 * SaveDataFromControls writes the fields back using the same split. Every setter except Keywords
 * wraps the change in WillChangeValue/DidChangeValue for its exported key and then calls
 * ItemChanged. The two enum choices are stored as raw values and shown to bindings as
 * EnumValueModel entries looked up in lazily built arrays.
 */
using Core;
using System.Windows.Forms;
using System;
using System.Linq;
using AppKit;
using Foundation;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SearchItemKeywordViewController")]
    public class SearchItemKeywordViewController : SearchItemViewController
    {
		/// <summary>
		/// Built on first access by AvailableExpressionOptions and then reused, so lookups after
		/// that do not rebuild the array.
		/// </summary>
		private NSArray _availableExpressionOptions;
		private NSArray _availableOperators;
		private bool _caseSensitive;
		private SearchItemLogicalOperator _expressionLogicalOperator;
		private SearchItemText _expressionOption;
		private string _keywords;
		private string _textValue;
		private bool _useFreeSearch;

		[Export("availableExpressionOptions")]
		public NSArray AvailableExpressionOptions => _availableExpressionOptions ?? (_availableExpressionOptions = UIHelper.GetEnumValues<SearchItemText>());
		[Export("availableOperators")]
		public NSArray AvailableOperators => _availableOperators ?? (_availableOperators = UIHelper.GetEnumValues<SearchItemLogicalOperator>());
		[Export("caseSensitive")]
		public bool CaseSensitive
		{
			get => _caseSensitive;
			set
			{
				WillChangeValue("caseSensitive");
				_caseSensitive = value;
				DidChangeValue("caseSensitive");
				ItemChanged();
			}
		}

		[Export("expressionOperator")]
		public EnumValueModel ExpressionOperator
		{
			// Scans the cached operator list on each read and returns null if no entry matches the
			// stored value.
			get => AvailableOperators.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)_expressionLogicalOperator);
			set
			{
				WillChangeValue("expressionOperator");
				// A null selection or an undefined number falls back to enum value 0. For example,
				// an entry whose Value is a number not defined in SearchItemLogicalOperator stores
				// operator 0 rather than failing.
				_expressionLogicalOperator = value == null || !Enum.IsDefined(typeof(SearchItemLogicalOperator), value.Value) ? (SearchItemLogicalOperator)0 : (SearchItemLogicalOperator)value.Value;
				DidChangeValue("expressionOperator");
				ItemChanged();
			}
		}

		[Export("expressionOption")]
		public EnumValueModel ExpressionOption
		{
			get => AvailableExpressionOptions.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)_expressionOption);
			set
			{
				WillChangeValue("expressionOption");
				// Uses the same fallback as the operator: a null or undefined selection stores
				// SearchItemText value 0.
				_expressionOption = value == null || !Enum.IsDefined(typeof(SearchItemText), value.Value) ? (SearchItemText)0 : (SearchItemText)value.Value;
				DidChangeValue("expressionOption");
				ItemChanged();
			}
		}

		[Export("keywords")]
		public string Keywords
		{
			get => _keywords;
			set
			{
				// Unlike the other setters this one does not call ItemChanged, so callers that
				// change Keywords must signal the change themselves.
				WillChangeValue("keywords");
				_keywords = value;
				DidChangeValue("keywords");
			}
		}

		[Export("text")]
		public string TextValue
		{
			get => _textValue;
			set
			{
				// The exported key is "text" rather than the property name, so bindings must
				// observe "text".
				WillChangeValue("text");
				_textValue = value;
				DidChangeValue("text");
				ItemChanged();
			}
		}

		[Export("useFreeSearch")]
		public bool UseFreeSearch
		{
			get => _useFreeSearch;
			set
			{
				WillChangeValue("useFreeSearch");
				_useFreeSearch = value;
				DidChangeValue("useFreeSearch");
				ItemChanged();
			}
		}

		#region Constructors
		public SearchItemKeywordViewController (IntPtr handle) : base (handle)
        {
        }

		[Export("initWithCoder:")]
		public SearchItemKeywordViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Sets the field directly rather than through the setter, so building the controller
		/// raises no change notifications.
		/// </summary>
		public SearchItemKeywordViewController (SearchFieldViewController parentController, SearchItemText defaultExpressionOption) : base ("SearchItemKeywordView", NSBundle.MainBundle, parentController)
		{
			_expressionOption = defaultExpressionOption;
		}
		#endregion

		private void Dispose_UserCode()
		{
		}

		public new SearchItemKeywordView View => (SearchItemKeywordView) base.View;

		#region Action
		[Action("butBrowseClick:")]
		private void butBrowseClickHandle(NSObject sender)
		{
			var control = new AddKeywordViewController(_keywords, false);

			if (control.RunSheetForController(View.Window) != DialogResult.OK)
			{
				return;
			}

			// The Keywords string is rebuilt from scratch each time, so keywords that are not
			// selected in the sheet are dropped.
			Keywords = string.Empty;
			foreach (AddKeywordViewController.Keyword keyword in control.Keywords)
			{
				if (keyword.Selected)
				{
					if (keyword.Text.Contains("'"))
					{
						// A keyword with an apostrophe is wrapped whole. For example, O'Neil
						// becomes ([Number] ='O'Neil') followed by a space.
						Keywords += string.Format("([Number] ='{0}')", keyword.Text) + " ";
					}
					else
					{
						Keywords += keyword.Text + " ";
					}
				}
			}

			// Removes the trailing space left by the last keyword. If nothing was selected, the
			// result stays an empty string.
			Keywords = Keywords.TrimEnd();

			// Signals the change once, after the whole keyword list has been rebuilt.
			ItemChanged();
		}
		#endregion
		public override void LoadData(ISearchData item)
		{
			// A null item resets the text fields and flags but leaves both enum selections
			// unchanged.
			if (item == null)
			{
				Keywords = string.Empty;
				TextValue = string.Empty;
				CaseSensitive = false;
				UseFreeSearch = false;
				return;
			}

			UseFreeSearch = item.FreeSearch;
			CaseSensitive = item.CaseSensitive;
			// Only one of the two strings holds the value, and the other is cleared so the
			// inactive mode keeps no stale text.
			if (UseFreeSearch)
			{
				Keywords = string.Empty;
				TextValue = item.Value;
			}
			else
			{
				Keywords = item.Value;
				TextValue = string.Empty;
			}
			// If the item's option has no matching entry, FirstOrDefault gives null and the setter
			// stores value 0.
			ExpressionOption = AvailableExpressionOptions.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)item.ExpressionOption);
			ExpressionOperator = AvailableOperators.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)item.ExpressionLogicalOperator);
		}

		public override ISearchData SaveDataFromControls()
		{
			var searchData = GetDataTypeByController();
			// Mirrors LoadData: free-search mode saves TextValue, and otherwise Keywords is saved.
			searchData.Value = StringUtils.NullToEmpty(UseFreeSearch ? TextValue : Keywords);
			searchData.ExpressionOption = _expressionOption;
			searchData.CaseSensitive = CaseSensitive;
			searchData.ExpressionLogicalOperator = _expressionLogicalOperator;
			searchData.FreeSearch = UseFreeSearch;
			return searchData;
		}
	}
}
