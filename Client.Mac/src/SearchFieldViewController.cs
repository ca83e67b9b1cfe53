/*
 * Builds and hosts the value editor for one advanced-search condition, choosing the editor by the
 * selected search item type. SelectSearchItem assigns the type and calls DisplaySearchFields. That
 * method first clears the previous editor's view and constraints from the searchItemView
 * container, then creates a child controller for the type and pins its view to the container's
 * four edges. GetFieldData reads the current child's controls and stamps the selected type on the
 * result, while the SearchItemData overload of SelectSearchItem pushes stored values into a
 * freshly built child. The child controller and the constraint array carry state from one display
 * to the next hide, so an editor must be built before data is loaded or read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SearchFieldViewController")]
	public class SearchFieldViewController : BaseSearchFieldViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public SearchFieldViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SearchFieldViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Only records the initial type in selectedSearchItem; no editor is built in this
		/// constructor, so GetFieldData returns null until DisplaySearchFields has run for a type
		/// other than None.
		/// </summary>
		public SearchFieldViewController(AdvancedSearchViewController parentController, SearchItemType defaultSelectedValue = SearchItemType.None)
			: base(parentController, "SearchFieldViewController", NSBundle.MainBundle)
		{
			selectedSearchItem = defaultSelectedValue;
		}

		#endregion

		#region Variables

		/// <summary>
		/// Editor for the current type; it is null for None, and GetFieldData then returns null
		/// rather than data.
		/// </summary>
		SearchItemViewController searchItemController;

		/// <summary>
		/// Container from the interface file that receives the child editor's view; every subview
		/// it holds is removed on each rebuild.
		/// </summary>
		[Outlet]
		private NSView searchItemView { get; set; }

		#endregion

		#region Custom Actions

		void Initialize()
		{
			if (searchItemView != null)
			{
				searchItemView.Dispose();
				searchItemView = null;
			}
			
		}

		public new SearchFieldView View
		{
			get
			{
				return (SearchFieldView) base.View;
			}
		}

		/// <summary>
		/// The child's ISearchData is cast to SearchItemData, so a child returning another
		/// implementation throws InvalidCastException; the type is then overwritten with the
		/// selected one, so the child need not set it.
		/// </summary>
		public SearchItemData GetFieldData()
		{
			if (searchItemController != null)
			{
				var searchItem = (SearchItemData)searchItemController.SaveDataFromControls();
				searchItem.SearchItemType = selectedSearchItem;
				return searchItem;
			}
			return null;
		}

		public void SelectSearchItem(SearchItemType item)
		{
			// Finds the list entry whose integer Value equals the enum; FirstOrDefault yields null
			// when none matches.
			var searchValues = SearchItemTypes.ToManagedArray<EnumValueModel>();
			SelectedSearchItem = searchValues.FirstOrDefault(c => c.Value == (int) item);
            DisplaySearchFields();
		}

		/// <summary>
		/// Order matters: the editor for the item's type is built first so LoadData reaches the new
		/// child; item must not be null and its type must not be None, since None leaves
		/// searchItemController null for the LoadData call.
		/// </summary>
		public void SelectSearchItem(SearchItemData item)
		{
			SelectSearchItem(item.SearchItemType);
			searchItemController.LoadData(item);
		}

		#endregion

		/// <summary>
		/// Hiding first removes the old editor's view and edge constraints; without it a second
		/// editor would be stacked in the container with conflicting constraints.
		/// </summary>
		protected override void DisplaySearchFields()
		{
			HideSearchFields();

			switch (selectedSearchItem)
			{
                case SearchItemType.None:
                    searchItemController = null;
			        break;
                case SearchItemType.Entry_Type:
					// Entry type choices come from the descriptor class's static combo content;
					// the first entry is preselected, or null if the list is empty.
					var connectionTypeSearchDescriptor = (SearchConnectionTypeDescriptor) Kernel.AdvancedSearchService.GetDescriptor(selectedSearchItem);
					var connectionTypeContent = SearchConnectionTypeDescriptor.GetComboBoxContent();
					searchItemController = new SearchItemComboEnumViewController(this, NSArray.FromStrings(connectionTypeContent), connectionTypeContent.FirstOrDefault());
			        break;
                case SearchItemType.Contact:
					var contactReferenceSearchDescriptor = (SearchContactReferenceDescriptor) Kernel.AdvancedSearchService.GetDescriptor(selectedSearchItem);
					var contactReferenceContent = SearchContactReferenceDescriptor.GetComboBoxContent();
					// With content, the first entry is preselected; with an empty list the editor
					// starts with an empty string instead of the null FirstOrDefault would give.
					// Domain, Host and Operating_System follow the same pattern.
					if (contactReferenceContent.Any()) 
					{
						searchItemController = new SearchItemComboTextViewController(this, NSArray.FromStrings(contactReferenceContent), SearchItemText.Equal, contactReferenceContent.FirstOrDefault());
					}
                    else
                    {
						searchItemController = new SearchItemComboTextViewController(this, NSArray.FromStrings(contactReferenceContent), SearchItemText.Equal, "");
                    }
			        break;
                case SearchItemType.Date_Time:
			        searchItemController = new SearchItemDateTimeViewController(this);
                    break;
                case SearchItemType.Credential_Entry:
                    // Credential_Entry uses the custom fields editor with Contain as its starting
                    // expression.
                    searchItemController = new SearchItemCustomFieldsViewController(this, SearchItemText.Contain);
			        break;
                case SearchItemType.Description:
                    // Description, Hostname, Macros, Port, Tags and Username all get the plain
                    // text editor starting on Contain.
                    searchItemController = new SearchItemTextViewController(this, SearchItemText.Contain);
			        break;
                case SearchItemType.Domain:
					var searchDomainDescriptor = (SearchDomainDescriptor) Kernel.AdvancedSearchService.GetDescriptor(selectedSearchItem);
					var searchDomainContent = SearchDomainDescriptor.GetComboBoxContent();
					if (searchDomainContent.Any()) 
					{
						searchItemController = new SearchItemComboTextViewController(this, NSArray.FromStrings(searchDomainContent), SearchItemText.Equal, searchDomainContent.FirstOrDefault());
					}
                    else
                    {
						searchItemController = new SearchItemComboTextViewController(this, NSArray.FromStrings(searchDomainContent), SearchItemText.Equal, "");
                    }
			        break;
                case SearchItemType.Hostname:
                    searchItemController = new SearchItemTextViewController(this, SearchItemText.Contain);
			        break;
                case SearchItemType.Host:
					var searchHostDescriptor = (SearchHostDescriptor) Kernel.AdvancedSearchService.GetDescriptor(selectedSearchItem);
					var searchHostContent = SearchHostDescriptor.GetComboBoxContent();
					if (searchHostContent.Any()) 
					{
						searchItemController = new SearchItemComboTextViewController(this, NSArray.FromStrings(searchHostContent), SearchItemText.Equal, searchHostContent.FirstOrDefault());
					}
                    else
                    {
						searchItemController = new SearchItemComboTextViewController(this, NSArray.FromStrings(searchHostContent), SearchItemText.Equal, "");
                    }
			        break;
                case SearchItemType.In_Maintenance:
                    searchItemController = new SearchItemBoolViewController(this);
			        break;
                case SearchItemType.Keywords:
                    searchItemController = new SearchItemKeywordViewController(this, SearchItemText.Contain);
			        break;
                case SearchItemType.Last_Connection:
                    searchItemController = new SearchItemDateTimeViewController(this);
			        break;
                case SearchItemType.Macros:
                    searchItemController = new SearchItemTextViewController(this, SearchItemText.Contain);
			        break;
                case SearchItemType.Operating_System:
					var searchOSDescriptor = (SearchOSDescriptor) Kernel.AdvancedSearchService.GetDescriptor(selectedSearchItem);
					var searchOSContent = SearchOSDescriptor.GetComboBoxContent();
					if (searchOSContent.Any()) 
					{
						searchItemController = new SearchItemComboTextViewController(this, NSArray.FromStrings(searchOSContent), SearchItemText.Equal, searchOSContent.FirstOrDefault());
					}
                    else
                    {
						searchItemController = new SearchItemComboTextViewController(this, NSArray.FromStrings(searchOSContent), SearchItemText.Equal, "");
                    }
			        break;
                case SearchItemType.Password_Strength:
					var searchPasswordStrengthDescriptor = (SearchPasswordStrengthDescriptor) Kernel.AdvancedSearchService.GetDescriptor(selectedSearchItem);
					// Password strength choices come from GetPasswordStrengthItems rather than a
					// combo content list.
					var passwordStrengthContent = SearchPasswordStrengthDescriptor.GetPasswordStrengthItems();
					searchItemController = new SearchItemComboEnumViewController(this, NSArray.FromStrings(passwordStrengthContent), passwordStrengthContent.FirstOrDefault());
			        break;
                case SearchItemType.Port:
                    searchItemController = new SearchItemTextViewController(this, SearchItemText.Contain);
			        break;
                case SearchItemType.Server_Role:
					var searchServerRoleDescriptor = (SearchServerRoleDescriptor) Kernel.AdvancedSearchService.GetDescriptor(selectedSearchItem);
					var searchServerRoleContent = SearchServerRoleDescriptor.GetComboBoxContent();
					searchItemController = new SearchItemComboEnumViewController(this, NSArray.FromStrings(searchServerRoleContent), searchServerRoleContent.FirstOrDefault());
			        break;
                case SearchItemType.Status:
			        // Status lists the display Text of every ConnectionStatusBehavior value in the
			        // order GetEnumValues returns them, and preselects the first.
			        var statusEnumItems = UIHelper.GetEnumValues<ConnectionStatusBehavior>().ToManagedArray<EnumValueModel>();
			        int count = statusEnumItems.Length;
			        var items = new List<string>();
			        
			        for (var i = 0; i < count; i++) 
			        {
			            items.Add(statusEnumItems[i].Text);
			        }
			        
			        var nsArraySearchItem = NSArray.FromStrings(items.ToArray());
			        searchItemController = new SearchItemComboEnumViewController(this, nsArraySearchItem, items.FirstOrDefault());
			        break;
                case SearchItemType.Tags:
                    searchItemController = new SearchItemTextViewController(this, SearchItemText.Contain);
			        break;
                case SearchItemType.Username:
                    searchItemController = new SearchItemTextViewController(this, SearchItemText.Contain);
			        break;
            }

			// A type with no case in the switch keeps the previous controller, whose view
			// HideSearchFields just removed, so that view is added back.
			if (searchItemController != null)
			{
				// Turning off mask translation stops AppKit from generating autoresizing
				// constraints that would clash with the four edge constraints below.
				searchItemController.View.TranslatesAutoresizingMaskIntoConstraints = false;
				searchItemView.AddSubview(searchItemController.View);
					
				// Multiplier 1 and constant 0 on left, top, right and bottom make the editor
				// exactly fill the container.
				searchItemConstraints = new []
				{
					NSLayoutConstraint.Create(searchItemController.View, NSLayoutAttribute.Left, NSLayoutRelation.Equal, searchItemView, NSLayoutAttribute.Left, 1, 0),
					NSLayoutConstraint.Create(searchItemController.View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, searchItemView, NSLayoutAttribute.Top, 1, 0),
					NSLayoutConstraint.Create(searchItemController.View, NSLayoutAttribute.Right, NSLayoutRelation.Equal, searchItemView, NSLayoutAttribute.Right, 1, 0),
					NSLayoutConstraint.Create(searchItemController.View, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, searchItemView, NSLayoutAttribute.Bottom, 1, 0)
				};

				// The array is kept in searchItemConstraints so the next HideSearchFields removes
				// exactly these constraints.
				searchItemView.AddConstraints(searchItemConstraints);
			}
		}

		private void HideSearchFields()
		{
			// When searchItemConstraints is null the lifted comparison is false, so the first call
			// skips constraint removal.
			if (searchItemConstraints?.Length > 0)
			{
				searchItemView.RemoveConstraints(searchItemConstraints);
				searchItemConstraints = null;
			}

		    // Subviews is fetched once as a managed array, so removing views inside the loop does
		    // not change its length or shift the indices being walked.
		    var childFields = searchItemView.Subviews;
		    for (int i = 0, count = childFields.Length; i < count; i++)
		    {
                childFields[i].RemoveFromSuperview();
		    }
		}
	}
}
