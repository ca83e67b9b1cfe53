/*
 * Edits a text search criterion made of the text, a SearchItemText matching mode and a
 * case-sensitivity flag. Each exported property raises KVO notifications for bindings and calls
 * ItemChanged whenever it is set. LoadData fills the properties from an ISearchData, and
 * SaveDataFromControls copies them into a record obtained from GetDataTypeByController.
 */
using System;
using Core;
using System.Linq;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register("MultiVaultSearchItemTextViewController")]
	public class MultiVaultSearchItemTextViewController : MultiVaultSearchItemViewController
	{
		#region Fields 

		private bool caseSensitiveValue;
		private NSArray searchExpressions;
		/// <summary>
		/// Holds the current matching mode. SelectedSearchExpression reads and writes this field
		/// instead of storing a selected model of its own.
		/// </summary>
		private SearchItemText defaultExpresssionValue;
		private string textValue;

		#endregion

		#region Constructors

		// Called when created from unmanaged code
		public MultiVaultSearchItemTextViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public MultiVaultSearchItemTextViewController(NSCoder coder) : base(coder)
		{
		}

		// Call to load from the XIB/NIB file
		public MultiVaultSearchItemTextViewController(BaseSearchFieldViewController parentController, SearchItemText defaultExpresssionValue) : base("MultiVaultSearchItemTextViewController", NSBundle.MainBundle, parentController)
		{
            // This goes through the property setter, so KVO notifications and ItemChanged fire
            // during construction, before defaultExpresssionValue is assigned.
            this.CheckCaseSensitive = false;
			this.defaultExpresssionValue = defaultExpresssionValue;
		}
		#endregion

		#region Properties

		[Export("checkCaseSensitive")]
        public bool CheckCaseSensitive
        {
			get
			{
				return caseSensitiveValue;
			}
			set
			{
				WillChangeValue("checkCaseSensitive");
				caseSensitiveValue = value;
				DidChangeValue("checkCaseSensitive");

                ItemChanged();
			}
		}

		[Export("searchExpressions")]
		public NSArray SearchExpressions
		{ 
			get
			{ 
				if (null == searchExpressions)
				{
                    // Built on first access and then cached, so later reads return the same array
                    // instance.
                    searchExpressions = UIHelper.GetEnumValues<SearchItemText>(null);
				}

				return this.searchExpressions;
			}
		}

		[Export("selectedSearchExpression")]
		public EnumValueModel SelectedSearchExpression
		{
			get
			{
				EnumValueModel value = null;
				var iEnumerable = SearchExpressions.ToManagedArray<EnumValueModel>();

                // Derived on every read by finding the model whose Value equals the integer of
                // defaultExpresssionValue. Returns null if no model matches.
                value = iEnumerable.FirstOrDefault(x => x.Value == (int)defaultExpresssionValue);

				return value;
			}
			set
			{
				WillChangeValue("selectedSearchExpression");

				// A null model, or one whose Value names no SearchItemText member, falls back to
				// StartWith.
				if (value == null || !Enum.IsDefined(typeof(SearchItemText), value.Value))
				{
					this.defaultExpresssionValue = SearchItemText.StartWith;
				}
				else
				{
					this.defaultExpresssionValue = (SearchItemText)value.Value;
				}

				DidChangeValue("selectedSearchExpression");

                ItemChanged();
			}
		}

		[Export("textValue")]
		public string TextValue
		{
			get
			{
				return textValue;
			}
			set
			{
				WillChangeValue("textValue");
				textValue = value;
				DidChangeValue("textValue");

                ItemChanged();
			}
		}
        public new MultiVaultSearchItemTextView View
        {
            get
            {
                return (MultiVaultSearchItemTextView)base.View;
            }
        }
        #endregion

        public override void LoadData(ISearchData item)
        {
			if (null == item)
				return;

            // Each assignment below goes through a setter, so ItemChanged runs three times during
            // one load.
            TextValue = item.Value;
            var scaffold = SearchExpressions.ToManagedArray<EnumValueModel>();
			// If the stored option has no model in the list, this assigns null and the setter
			// turns it into StartWith.
			SelectedSearchExpression = scaffold.FirstOrDefault(x => x.Value == (int)item.ExpressionOption);
			CheckCaseSensitive = item.CaseSensitive;

        }

        public override ISearchData  SaveDataFromControls()
        {
            var data = GetDataTypeByController();

			// A null text is saved as an empty string.
			if(TextValue == null)
			{
				data.Value = string.Empty;
			}
            else
            {
                data.Value = TextValue;
            }

			data.ExpressionOption = this.defaultExpresssionValue;

            data.CaseSensitive = this.caseSensitiveValue;

			return data;
        }
	}
}
