/*
 * Edits one text search criterion made of the text, a match expression and a case-sensitivity
 * flag. Each bound property setter notifies observers and then calls ItemChanged so the parent
 * field controller hears of the edit. The expression choices are built once from the
 * SearchItemText enum, and the selected entry is found by matching integer values against the
 * stored expression. SaveDataFromControls copies the values into a data object whose type
 * GetDataTypeByController picks.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SearchItemTextViewController")]
    public class SearchItemTextViewController : SearchItemViewController
    {
        public SearchItemTextViewController(IntPtr handle) : base(handle) {}

        [Export("initWithCoder:")]
        public SearchItemTextViewController(NSCoder coder) : base(coder){}

        private bool _checkCaseSensitive = false;
        private NSArray _searchExpressions;
        private SearchItemText _searchExpressionValue;
        private string _textValue;

        public SearchItemTextViewController(BaseSearchFieldViewController parentController, SearchItemText defaultExpressionValue) : base(nameof(SearchItemTextViewController), NSBundle.MainBundle, parentController)
        {
            _checkCaseSensitive = false;
            _searchExpressionValue = defaultExpressionValue;
        }
        
        [Export("checkCaseSensitive")]
        public bool CheckCaseSensitive
        {
            get { return _checkCaseSensitive; }
            set
            {
                WillChangeValue("checkCaseSensitive");
                _checkCaseSensitive = value;
                DidChangeValue("checkCaseSensitive");
                
                ItemChanged();
            }
        }

        [Export("searchExpressions")]
        public NSArray SearchExpressions
        {
            get
            {
                // Built on first access and cached, so bindings keep receiving the same array.
                if (_searchExpressions == null)
                    _searchExpressions = UIHelper.GetEnumValues<SearchItemText>();

                return _searchExpressions;
            }
        }

        [Export("selectedSearchExpression")]
        public EnumValueModel SelectedSearchExpression
        {
            get
            {
                // Linear scan that returns the entry whose integer value equals the current
                // expression, or null when none matches.
                for (nuint i = 0; i < SearchExpressions.Count; i++)
                {
                    var item = SearchExpressions.GetItem<EnumValueModel>(i);
                    if (item != null && ExpressionOptionEquals(item))
                        return item;
                }

                return null;
            }
            set
            {
                WillChangeValue("selectedSearchExpression");

                // A null selection or an integer not defined in SearchItemText, such as 99, falls
                // back to the enum's zero value.
                if (value == null || !Enum.IsDefined(typeof(SearchItemText), value.Value))
                    _searchExpressionValue = 0;
                else
                    _searchExpressionValue = (SearchItemText)value.Value;

                DidChangeValue("selectedSearchExpression");
                ItemChanged();
            }
        }

        [Export("textValue")]
        public string TextValue
        {
            get { return _textValue; }
            set
            {
                WillChangeValue("textValue");
                _textValue = value;
                DidChangeValue("textValue");

                ItemChanged();
            }
        }

        public new SearchItemTextView View => (SearchItemTextView)base.View;
        public override ISearchData SaveDataFromControls()
        {
            var searchItem = GetDataTypeByController();

            // Null text is saved as an empty string.
            if (_textValue == null)
                searchItem.Value = string.Empty;
            else
                searchItem.Value = _textValue;

            searchItem.ExpressionOption = _searchExpressionValue;
            searchItem.CaseSensitive = _checkCaseSensitive;
            return searchItem;
        }

        bool ExpressionOptionEquals(EnumValueModel next)
        {
            return next.Value == ((int)_searchExpressionValue);
        }
    }
}
