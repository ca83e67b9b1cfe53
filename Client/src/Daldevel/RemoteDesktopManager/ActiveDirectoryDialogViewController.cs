/*
 * Builds a properties dialog for one directory object reached over an LDAP connection, and saves
 * its edits. LoadView chooses a layout from the object's type string: user, computer, group, or a
 * generic view for anything else. Each loader builds a header and a tab view and fills text
 * fields, checkboxes, bound pop-ups and list cells from the object's entry. It also keeps editable
 * copies of the member and memberOf DN lists in fields. On OK, OnBeforeOKClick compares the
 * controls and lists with the stored entry and sends only the differences as LDAP modifications,
 * renaming a group last, and then applies memberOf changes to the other groups. Double-clicking a
 * row in the attribute tab writes that one attribute at once and then reloads the entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using AppKit;
using CoreGraphics;
using Foundation;

using Client;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The fields below are set by whichever loader LoadView runs, so each one holds a value only
	/// for the object types whose loader assigns it.
	/// </summary>
	public class ActiveDirectoryDialogViewController : BaseViewController
    {
        /// <summary>
        /// The object being shown. Its Entry is replaced through SetEntry after a single-attribute
        /// edit or a group rename, so later comparisons use values read back from the server.
        /// </summary>
        private readonly EmbeddedActiveDirectoryConsoleViewController.ADObject adObject;
        /// <summary>
        /// Built on first read by the exported getter below and reused after that.
        /// </summary>
        private NSArray availableGroupScopes;
        private NSArray availableGroupTypes;
        private UICheckBoxCell changePassCheckbox;
        private UICheckBoxCell disabledCheckbox;
        /// <summary>
        /// Editable copy of the group's member DNs, assigned only by LoadGroupProperties. It is
        /// kept sorted so that row indexes in membersList match indexes in this list.
        /// </summary>
        private List<Asn1OctetString> groupMembers;
        private UITextFieldCell groupNameField;
        /// <summary>
        /// Backing value for GroupScope. It is written only through that property so that key-value
        /// observers are notified.
        /// </summary>
        private ActiveDirectoryGroupScope groupScopeValue;
        private ActiveDirectoryGroupType groupTypeValue;
        /// <summary>
        /// Used for every search and modification in this class, and passed on to the member search
        /// dialogs.
        /// </summary>
        private readonly LDAPConnection ldapConnection;
        private UIListCell membersList;
        /// <summary>
        /// Assigned by the user, computer and group loaders. It is read-only for users and
        /// computers, and only the group save compares its text.
        /// </summary>
        private UITextFieldCell SAMField;
        private UIListCell membersOfList;
        /// <summary>
        /// Editable copy of the memberOf DNs. It stays null until AddMembersOfTab runs, which the
        /// generic loader never calls, and OnBeforeOKClick uses that null to skip SaveMemberOf.
        /// </summary>
        private List<Asn1OctetString> listMembersOf;

        /// <summary>
        /// Only stores its arguments; no directory access happens until LoadView runs.
        /// </summary>
        public ActiveDirectoryDialogViewController(LDAPConnection ldapConnection, EmbeddedActiveDirectoryConsoleViewController.ADObject adObject)
        {
            this.ldapConnection = ldapConnection;
            this.adObject = adObject;
        }

		/// <summary>
		/// Exported so that bindings using the key path self.availableGroupScopes can resolve it.
		/// The array is built once from the enum and cached in the field.
		/// </summary>
		[Export ("availableGroupScopes")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage ("Performance", "CA1822:MarkMembersAsStatic", Justification = "Binding")]
		NSArray AvailableGroupScopes
		{
			get
			{
				if (availableGroupScopes == null)
				{
					availableGroupScopes = UIHelper.GetEnumValues<ActiveDirectoryGroupScope>();
				}
				return availableGroupScopes;
			}
		}

		/// <summary>
		/// Exported in the same way for the self.availableGroupTypes key path used by the group
		/// type pop-up.
		/// </summary>
		[Export ("availableGroupTypes")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage ("Performance", "CA1822:MarkMembersAsStatic", Justification = "Binding")]
		NSArray AvailableGroupTypes
		{
			get
			{
				if (availableGroupTypes == null)
				{
					availableGroupTypes = UIHelper.GetEnumValues<ActiveDirectoryGroupType>();
				}
				return availableGroupTypes;
			}
		}

		/// <summary>
		/// Wraps each write in WillChangeValue and DidChangeValue for the "groupScope" key. A
		/// pop-up bound to self.groupScope therefore hears about changes made from code, such as
		/// the ones in LoadGroupProperties.
		/// </summary>
		private ActiveDirectoryGroupScope GroupScope
		{
			get => groupScopeValue;
			set
			{
				WillChangeValue("groupScope");
				groupScopeValue = value;
				DidChangeValue("groupScope");
			}
		}

		/// <summary>
		/// Setter reached through the pop-up's selectedObject binding. A null model, or a Value
		/// that is not a defined ActiveDirectoryGroupScope member, falls back to DomainLocalGroup
		/// instead of casting an undefined number.
		/// </summary>
		[Export("groupScope")]
		private Client.Scaffolds.EnumValueModel GroupScopeValue
		{
			set
			{
				if (value == null || !Enum.IsDefined(typeof(ActiveDirectoryGroupScope), value.Value))
				{
					GroupScope = ActiveDirectoryGroupScope.DomainLocalGroup;
					return;
				}

				GroupScope = (ActiveDirectoryGroupScope)value.Value;
			}
		}

		/// <summary>
		/// Same change-notification wrapper as GroupScope, for the "groupType" key.
		/// </summary>
		private ActiveDirectoryGroupType GroupType
		{
			get => groupTypeValue;
			set
			{
				WillChangeValue("groupType");
				groupTypeValue = value;
				DidChangeValue("groupType");
			}
		}

		/// <summary>
		/// Binding setter for the type pop-up. A null model or an undefined Value falls back to
		/// Security.
		/// </summary>
		[Export("groupType")]
		private Client.Scaffolds.EnumValueModel GroupTypeValue
		{
			set
			{
				if (value == null || !Enum.IsDefined(typeof(ActiveDirectoryGroupType), value.Value))
				{
					GroupType = ActiveDirectoryGroupType.Security;
					return;
				}

				GroupType = (ActiveDirectoryGroupType)value.Value;
			}
		}

		/// <summary>
		/// The root view is created first because every loader embeds its header and tabs under
		/// View. Any type string other than the three listed, including an unknown one, gets the
		/// generic view, which has only properties and attributes.
		/// </summary>
		public override void LoadView()
        {
            View = new BaseView();

            switch (adObject.Type)
            {
                case "user":
                    LoadUserProperties();
                    break;
                case "computer":
                    LoadComputerProperties();
                    break;
                case "group":
                    LoadGroupProperties();
                    break;
                default:
                    LoadObjectProperties();
                    break;
            }
        }

        /// <summary>
        /// Stops at once if the base check fails. Within each case, the first failed LDAP call
        /// shows the error and returns false, so the remaining steps of that case are not sent. A
        /// type with no case sends nothing here.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick()) return false;

            switch (adObject.Type)
            {
                case "user":
                    var userModifications = new List<LDAPModification>();
                    // The disabled state is rebuilt from the stored flags each time. Only the
                    // AccountDisabled bit is set or cleared, and every other flag bit is carried
                    // over unchanged.
                    var currentUserUAC = uint.Parse(adObject.Entry.Properties["userAccountControl"][0].StringValue);
                    var newUserUAC = currentUserUAC;

                    if (disabledCheckbox.NativeButton.State == NSCellStateValue.On)
                    {
                        newUserUAC |= LDAPEntry.AccountDisabled;
                    }
                    else
                    {
                        newUserUAC &= ~LDAPEntry.AccountDisabled;
                    }

                    // No write happens when the checkbox already matches the stored bit.
                    if (currentUserUAC != newUserUAC)
                    {
                        userModifications.Add(new LDAPModification { ModificationType = LDAPModificationType.Replace, AttributeName = "userAccountControl", Values = new[] { newUserUAC.ToString() } });
                    }

                    // The loader ticks this box exactly when pwdLastSet is "0", so a write is sent
                    // only when the box and the stored value disagree. Ticked with a non-zero
                    // value writes "0"; unticked with "0" writes "-1".
                    if (changePassCheckbox.NativeButton.State == NSCellStateValue.On && adObject.Entry.Properties["pwdLastSet"][0].StringValue != "0")
                    {
                        userModifications.Add(new LDAPModification { ModificationType = LDAPModificationType.Replace, AttributeName = "pwdLastSet", Values = new[] { "0" } });
                    }
                    else if (changePassCheckbox.NativeButton.State != NSCellStateValue.On && adObject.Entry.Properties["pwdLastSet"][0].StringValue == "0")
                    {
                        // Active Directory accepts -1 here and stores the current time in place of
                        // the zero, which ends the must-change state.
                        userModifications.Add(new LDAPModification { ModificationType = LDAPModificationType.Replace, AttributeName = "pwdLastSet", Values = new[] { "-1" } });
                    }

                    if (userModifications.Count > 0)
                    {
                        try
                        {
                            // HideWaitProgress sits in the finally block, so the indicator also
                            // closes when ModifyEntry throws or returns a failure code.
                            UIManager.ShowWaitProgress(MsgResources.Saving, 250);

                            // All collected changes go in one ModifyEntry call on the object's
                            // current DN.
                            var result = ldapConnection.ModifyEntry(adObject.DistinguishedName, userModifications.ToArray(), true);

                            if (result.ResultCode != (uint)ResultCode.Success)
                            {
                                ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                                return false;
                            }
                        }
                        finally
                        {
                            UIManager.HideWaitProgress();
                        }
                    }

                    break;

                // Uses the same disabled-bit logic as the user case but has no password flag,
                // since the computer loader creates no changePassCheckbox.
                case "computer":
                    var computerModifications = new List<LDAPModification>();
                    var currentComputerUAC = uint.Parse(adObject.Entry.Properties["userAccountControl"][0].StringValue);
                    var newComputerUAC = currentComputerUAC;

                    if (disabledCheckbox.NativeButton.State == NSCellStateValue.On)
                    {
                        newComputerUAC |= LDAPEntry.AccountDisabled;
                    }
                    else
                    {
                        newComputerUAC &= ~LDAPEntry.AccountDisabled;
                    }

                    if (currentComputerUAC != newComputerUAC)
                    {
                        computerModifications.Add(new LDAPModification { ModificationType = LDAPModificationType.Replace, AttributeName = "userAccountControl", Values = new[] { newComputerUAC.ToString() } });
                    }

                    if (computerModifications.Count > 0)
                    {
                        try
                        {
                            UIManager.ShowWaitProgress(MsgResources.Saving, 250);

                            var result = ldapConnection.ModifyEntry(adObject.DistinguishedName, computerModifications.ToArray(), true);

                            if (result.ResultCode != (uint)ResultCode.Success)
                            {
                                ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                                return false;
                            }
                        }
                        finally
                        {
                            UIManager.HideWaitProgress();
                        }
                    }

                    break;

                case "group":
                    var modifications = new List<LDAPModification>();
                    // Compared with the entry's sAMAccountName value, and written only when the
                    // text differs.
                    if (SAMField.NativeTextField.StringValue != adObject.Entry.Properties["sAMAccountName"][0].StringValue)
                    {
                        modifications.Add(new LDAPModification { ModificationType = LDAPModificationType.Replace, AttributeName = "sAMAccountName", Values = new[] { SAMField.NativeTextField.StringValue } });
                    }

                    // The member comparison runs in both directions and matches by string value,
                    // with one modification per DN. For example, stored {A,B} and edited {B,C}
                    // give Add C and Delete A.
                    var existingMembers = adObject.Entry.Properties["member"].ToArray();

                    foreach (var member in groupMembers)
                    {
                        if (existingMembers.All(m => m.StringValue != member.StringValue))
                        {
                            modifications.Add(new LDAPModification { AttributeName = "member", ModificationType = LDAPModificationType.Add, Values = new[] { member.StringValue } });
                        }
                    }

                    foreach (var member in existingMembers)
                    {
                        if (groupMembers.All(m => m.StringValue != member.StringValue))
                        {
                            modifications.Add(new LDAPModification { AttributeName = "member", ModificationType = LDAPModificationType.Delete, Values = new[] { member.StringValue } });
                        }
                    }

                    // groupType is stored as signed decimal text. Casting to uint keeps the same
                    // 32 bits, so the flag constants can be combined with unsigned bit operations.
                    var oldGroupType = (uint)int.Parse(adObject.Entry.Properties["groupType"][0].StringValue);
                    // The value is rebuilt from the two pop-ups starting at zero, so only the
                    // chosen scope flag and the security flag can be set in it.
                    uint groupType = 0;
                    switch (GroupScope)
                    {
                        case ActiveDirectoryGroupScope.DomainLocalGroup:
                            groupType = EmbeddedActiveDirectoryConsoleViewController.GROUP_SCOPE_DOMAINLOCAL;
                            break;
                        case ActiveDirectoryGroupScope.GlobalGroup:
                            groupType = EmbeddedActiveDirectoryConsoleViewController.GROUP_SCOPE_GLOBAL;
                            break;
                        case ActiveDirectoryGroupScope.UniversalGroup:
                            groupType = EmbeddedActiveDirectoryConsoleViewController.GROUP_SCOPE_UNIVERSAL;
                            break;
                    }

                    if (GroupType == ActiveDirectoryGroupType.Security)
                    {
                        groupType |= EmbeddedActiveDirectoryConsoleViewController.GROUP_TYPE_SECURITY;
                    }
                    else
                    {
                        groupType &= ~EmbeddedActiveDirectoryConsoleViewController.GROUP_TYPE_SECURITY;
                    }

                    // Written back through the int cast, giving the same signed text form it was
                    // read in.
                    if (groupType != oldGroupType)
                    {
                        modifications.Add(new LDAPModification { AttributeName = "groupType", ModificationType = LDAPModificationType.Replace, Values = new[] { ((int)groupType).ToString() } });
                    }

                    // Attribute changes go first, while the old DN still names the
                    // object. The rename below changes that DN.
                    if (modifications.Count > 0)
                    {
                        // One call carries the SAM name, member and groupType changes, all against
                        // the DN from before the rename.
                        var result = ldapConnection.ModifyEntry(adObject.DistinguishedName, modifications.ToArray(), true);
                        if (result.ResultCode != (uint)ResultCode.Success)
                        {
                            ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                            return false;
                        }
                    }

                    // The field was filled from adObject.CommonName, but the check here uses the
                    // entry's stored cn value.
                    if (adObject.Entry.Properties["cn"][0].StringValue != groupNameField.NativeTextField.StringValue)
                    {
                        // Keeps everything after the first unescaped comma as the parent. For example,
                        // "CN=Old,OU=Groups,DC=corp" with the name "New" becomes
                        // "CN=New,OU=Groups,DC=corp".
                        var newCN = "CN=" + ActiveDirectoryHelper.EscapeDNValue(groupNameField.NativeTextField.StringValue) + "," + adObject.DistinguishedName.Substring(ActiveDirectoryHelper.IndexOfRdnSeparator(adObject.DistinguishedName) + 1);
                        // Receives the old DN and the complete new DN built above, not only the
                        // new RDN.
                        var result = ldapConnection.RenameDN(adObject.DistinguishedName, newCN, true);

                        if (result.ResultCode != (uint)ResultCode.Success)
                        {
                            ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                            return false;
                        }

                        // Reload the entry under its new DN so the MemberOf save below uses it.
                        var renamedFilter = new LDAPFilter
                        {
                            FilterType = LDAPFilterType.Present,
                            AttributeName = "distinguishedName"
                        };
                        // A base-scope search on the new DN with a presence filter on
                        // distinguishedName returns only that object. If nothing comes back, the
                        // old entry stays on adObject.
                        var renamedEntry = ldapConnection.Search(newCN, LDAPScope.Base, renamedFilter, null, 1, null, true).Entries.FirstOrDefault();
                        if (renamedEntry != null)
                        {
                            adObject.SetEntry(renamedEntry);
                        }
                    }

                    // Shown after the group changes and any rename have succeeded, and before
                    // SaveMemberOf runs.
                    UIManager.ShowMessage(MsgResources.TheGroupHasBeenSuccessfullyModified);

                    break;
            }

            // listMembersOf is non-null only for users, computers and groups. Errors inside
            // SaveMemberOf show a message but do not change the value returned here.
            if(listMembersOf is not null)
                SaveMemberOf(adObject.Entry);

            return true;
        }

        /// <summary>
        /// Membership is written on the group side: for each group DN that changed, this entry's DN
        /// is added to or deleted from that group's member attribute. removedMemberOf holds DNs in
        /// the edited list but not in the stored memberOf, and each gets an Add. addedMemberOf
        /// holds stored DNs no longer in the list, and each gets a Delete. The first failing call
        /// shows the error and ends the method, leaving later groups unchanged.
        /// </summary>
        private void SaveMemberOf(LDAPEntry directoryEntry)
        {
            var previousMemberOf = directoryEntry.Properties["memberOf"].ToArray();

            var removedMemberOf = listMembersOf.Except(previousMemberOf).ToArray();
            var addedMemberOf = previousMemberOf.Except(listMembersOf).ToArray();

            foreach (var groupDn in removedMemberOf)
            {
                var attribute = new LDAPModification()
                {
                    ModificationType = LDAPModificationType.Add,
                    AttributeName = "member",
                    Values = new[] { directoryEntry.DistinguishedName }
                };

                var result = ldapConnection.ModifyEntry(groupDn.StringValue, new[] { attribute }, true);

                if (result.ResultCode != (uint)ResultCode.Success)
                {
                    ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                    return;
                }
            }

            foreach (var groupDn in addedMemberOf)
            {
                var attribute = new LDAPModification()
                {
                    ModificationType = LDAPModificationType.Delete,
                    AttributeName = "member",
                    Values = new[] { directoryEntry.DistinguishedName }
                };

                var result = ldapConnection.ModifyEntry(groupDn.StringValue, new[] { attribute }, true);

                if (result.ResultCode != (uint)ResultCode.Success)
                {
                    ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                    return;
                }
            }
        }

        private void AddMembersOfTab(UITabView tabView)
        {
            // listMembersOf is filled from the entry before UpdateMembersOfList runs, so the field
            // and the list start out matching.
            var membersOfTab = tabView.AddTab(UIResources.gbMemberOf);
            var box = membersOfTab.TabGrid.CreateBox();

            membersOfList = new UIListCell(580, 250);
            listMembersOf = adObject.Entry.Properties["memberOf"].ToArray().ToList();

            UpdateMembersOfList();

            box.CreateRow(membersOfList.GetMinimumRowHeight(), membersOfList);

            var addMemberBtn = new UIButtonCell(NSImage.ImageNamed("NSAddTemplate"), true);
            // The handler is registered with both a subscribe lambda and an unsubscribe lambda.
            EventSubscriptionHandler.RegisterEventHandler(ClickAddMemberOf, handler => addMemberBtn.Activated += handler, handler => addMemberBtn.Activated -= handler);
            addMemberBtn.RightPadding = 1;

            var removeMemberBtn = new UIButtonCell(NSImage.ImageNamed("NSRemoveTemplate"), true);
            // The remove button's enabled binding follows the list's selectionIndexes through
            // HasSelectionTransformer.
            removeMemberBtn.NativeButton.Bind("enabled", membersOfList.NativeArrayController, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });
            EventSubscriptionHandler.RegisterEventHandler(ClickRemoveMemberOf, handler => removeMemberBtn.Activated += handler, handler => removeMemberBtn.Activated -= handler);
            box.CreateStandardRow(addMemberBtn, removeMemberBtn);
        }

        /// <summary>
        /// Lists every attribute the schema reports for this DN, not only those set on the entry.
        /// Unset or empty values show as the lblNone text wrapped in angle brackets. Each row is a
        /// dictionary keyed by the column keys "attribute" and "value", which DoubleClickAttribute
        /// later reads back by column position.
        /// </summary>
        private void AddAttributesTab(UITabView tabView)
        {
            var attributesTab = tabView.AddTab(UIResources.gbAttributes);
            var box = attributesTab.TabGrid.CreateBox();

            var entries = new List<Dictionary<string, NSObject>>();
            var schemaEntries = ldapConnection.GetSchemaProperties(adObject.DistinguishedName);

            foreach (var schemaEntry in schemaEntries)
            {
                var attributeName = schemaEntry.Properties["lDAPDisplayName"].First().StringValue;
                var attributeSyntax = schemaEntry.Properties["attributeSyntax"].First().StringValue;
                // The schema's attributeSyntax decides how the raw values are turned into display
                // text.
                var attributeValue = adObject.Entry.Properties[attributeName].ToString(attributeSyntax);

                if (string.IsNullOrEmpty(attributeValue))
                {
                    attributeValue = $"<{UIResources.lblNone}>";
                }

                entries.Add(new Dictionary<string, NSObject> { { "attribute", new NSString(attributeName) }, { "value", new NSString(attributeValue) } });
            }

            var columns = new (string key, string title, float width)[] { ("attribute", UIResources.gbAttribute, 0), ("value", UIResources.lblValue, 0) };
            var attributesList = new UIMultiColumnListCell(580, 280, columns);
            attributesList.SetContent(entries.ToArray());
            box.CreateRow(attributesList.GetMinimumRowHeight(), attributesList);

            // Double-clicks on the table reach DoubleClickAttribute, which receives the
            // NSTableView as sender.
            EventSubscriptionHandler.RegisterEventHandler(DoubleClickAttribute, handler => attributesList.NativeTable.DoubleClick += handler, handler => attributesList.NativeTable.DoubleClick -= handler);
        }

        /// <summary>
        /// Opens the search dialog with false, where the memberOf path passes true. The chosen DN
        /// is appended and the list re-sorted. A cancelled dialog or an empty DN leaves the list
        /// unchanged, and nothing reaches the directory until OK.
        /// </summary>
        private void ClickAddMember(object sender, EventArgs args)
        {
            var dialogViewController = new ActiveDirectoryMemberSearchViewController(ldapConnection, false);

            if (dialogViewController.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var memberDN = dialogViewController.GetMemberDN();

                if (string.IsNullOrEmpty(memberDN)) return;

                groupMembers.Add(new Asn1OctetString(memberDN));
                UpdateMembersList();
            }
        }

        private void ClickRemoveMember(object sender, EventArgs args)
        {
            // The row index maps straight to groupMembers because UpdateMembersList sorted
            // groupMembers itself before showing it. A value of -1 means no row is selected.
            var selectedRow = (int)membersList.NativeTable.SelectedRow;
            if (selectedRow == -1 || selectedRow >= groupMembers.Count) return;
            groupMembers.RemoveAt(selectedRow);
            UpdateMembersList();
        }

        /// <summary>
        /// Same flow as ClickAddMember, but it opens the search dialog with true and edits
        /// listMembersOf.
        /// </summary>
        private void ClickAddMemberOf(object sender, EventArgs args)
        {
            var dialogViewController = new ActiveDirectoryMemberSearchViewController(ldapConnection, true);

            if (dialogViewController.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var memberDN = dialogViewController.GetMemberDN();

                if (string.IsNullOrEmpty(memberDN)) return;

                listMembersOf.Add(new Asn1OctetString(memberDN));
                UpdateMembersOfList();
            }
        }

        private void ClickRemoveMemberOf(object sender, EventArgs args)
        {
            // Relies on UpdateMembersOfList having sorted listMembersOf in the same order the rows
            // are shown.
            var selectedRow = (int)membersOfList.NativeTable.SelectedRow;
            if (selectedRow == -1 || selectedRow >= listMembersOf.Count) return;
            listMembersOf.RemoveAt(selectedRow);
            UpdateMembersOfList();
        }

        /// <summary>
        /// Reads the attribute name from column 0 of the selected row, finds its schema entry, and
        /// opens the property editor. On OK the change is written immediately instead of waiting
        /// for the dialog's OK. A joined new value equal to the current text sends nothing, an
        /// empty one sends Delete, and anything else sends Replace with the editor's values.
        /// </summary>
        private void DoubleClickAttribute(object sender, EventArgs args)
        {
            string attribute;
            var table = (NSTableView)sender;

            var row = table.SelectedRow;

            // Passing false asks AppKit not to create a view, so the result is null when no view
            // exists for the row, for example when nothing is selected; the handler then ends.
            var rowView = table.GetRowView(row, false);
            if (rowView == null)
            {
                return;
            }

            var cellView = (NSTableCellView)rowView.ViewAtColumn(0);
            attribute = cellView.TextField.StringValue;

            var valueCellView = (NSTableCellView)rowView.ViewAtColumn(1);


            var schemaEntries = ldapConnection.GetSchemaProperties(adObject.DistinguishedName);

            var schemaEntry = schemaEntries.FirstOrDefault(e => e.Properties["LDAPDisplayName"].First().StringValue == attribute);

            if (schemaEntry == null)
            {
                return;
            }

            var attributeName = schemaEntry.Properties["lDAPDisplayName"].First().StringValue;
            var attributeSyntax = schemaEntry.Properties["attributeSyntax"].First().StringValue;
            var attributeValue = adObject.Entry.Properties[attributeName].ToString(attributeSyntax);
            // The schema flags count as set only when their text is exactly "TRUE".
            var isSingleValued = schemaEntry.Properties["isSingleValued"].First().StringValue == "TRUE";
            var isSystemOnly = schemaEntry.Properties["SystemOnly"].First().StringValue == "TRUE";

            var dialog = new ActiveDirectoryPropertyEditorViewController(attribute, attributeValue, attributeSyntax, isSystemOnly, isSingleValued);

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    UIManager.ShowWaitProgress(MsgResources.Saving, 250);

                    var currentValue = adObject.Entry.Properties[cellView.TextField.StringValue].ToString(attributeSyntax);
                    var newValues = dialog.GetNewValues();
                    // The values are joined with "; " only for comparison and display; the
                    // modification itself carries the separate values.
                    var newValue = string.Join("; ", newValues);
                    LDAPModification attributeModification = null;
                    if (newValue != currentValue)
                    {
                        if (string.IsNullOrEmpty(newValue))
                        {
                            attributeModification = new LDAPModification { ModificationType = LDAPModificationType.Delete, AttributeName = cellView.TextField.StringValue, Values = newValues };
                        }
                        else
                        {
                            attributeModification = new LDAPModification { ModificationType = LDAPModificationType.Replace, AttributeName = cellView.TextField.StringValue, Values = newValues };
                        }
                    }

                    if (attributeModification != null)
                    {
                        var result = ldapConnection.ModifyEntry(adObject.DistinguishedName, new[] { attributeModification }, true);

                        if (result.ResultCode != (uint)ResultCode.Success)
                        {
                            ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                        }
                        else
                        {
                            // The cell shows the new text straight away. The entry is then
                            // reloaded so that later edits and the OK save compare against the
                            // server's values.
                            valueCellView.TextField.StringValue = newValue;

                            // Refresh the entry
                            var filter = new LDAPFilter
                            {
                                FilterType = LDAPFilterType.Present,
                                AttributeName = "distinguishedName"
                            };

                            var searchResults = ldapConnection.Search(adObject.DistinguishedName, LDAPScope.Base, filter, null, 1, null, true);

                            // A base-scope search on the object's own DN, so the first entry is
                            // the object itself.
                            adObject.SetEntry(searchResults.Entries[0]);
                        }
                    }
                }
                finally
                {
                    UIManager.HideWaitProgress();
                }
            }
        }

        

		/// <summary>
		/// Reports whether a pop-up item's Value equals the current GroupScope as an int.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Binding")]
		private bool ets(Client.Scaffolds.EnumValueModel val) => val.Value == ((int)GroupScope);
		/// <summary>
		/// Reports whether a pop-up item's Value equals the current GroupType as an int.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Binding")]
		private bool ett(Client.Scaffolds.EnumValueModel val) => val.Value == ((int)GroupType);

		/// <summary>
		/// Builds read-only name fields, the disabled checkbox, a BitLocker tab, and the memberOf
		/// and attribute tabs. The order of the AddTab calls sets the order of the tabs.
		/// </summary>
		private void LoadComputerProperties()
        {
            var headerView = new HeaderView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = UIResources.gbActiveDirectoryComputerProperties,
				Image = ImageResources.GetSvgLargeImage(SvgNames.Session, ImagePaletteType.Text, ImageEffect.None),
            };

            headerView.EmbedUnder(View);

            var tabView = new UITabView(Class.Name, false);

            // PROPERTIES
            var propertyTabItem = tabView.AddTab(UIResources.lblProperties);
            var propertyBox = propertyTabItem.TabGrid.CreateBox();

            var commonNameField = new UITextFieldCell();
            commonNameField.Enabled = false;
            commonNameField.NativeTextField.StringValue = adObject.CommonName;
            propertyBox.CreateStandardRow(new UILabelCell(UIResources.lblCommonName, 150), commonNameField);

            SAMField = new UITextFieldCell();
            SAMField.Enabled = false;
            SAMField.NativeTextField.StringValue = adObject.AccountName;
            propertyBox.CreateStandardRow(new UILabelCell(UIResources.lblSamAccountName, 150), SAMField);

            var distinguishedNameField = new UITextFieldCell();
            distinguishedNameField.Enabled = false;
            distinguishedNameField.NativeTextField.StringValue = adObject.DistinguishedName;
            propertyBox.CreateStandardRow(new UILabelCell(UIResources.lblDistinguishedName, 150), distinguishedNameField);

            disabledCheckbox = new UICheckBoxCell(UIResources.lblDisabled);
            // An empty userAccountControl leaves the box unticked; otherwise only the
            // AccountDisabled bit decides its state.
            var userAccountControl = adObject.Entry.Properties["userAccountControl"][0].StringValue;
            if (!string.IsNullOrEmpty(userAccountControl))
            {
                var uac = uint.Parse(userAccountControl);

                if ((uac & LDAPEntry.AccountDisabled) != 0)
                {
                    disabledCheckbox.NativeButton.State = NSCellStateValue.On;
                }
            }
            propertyBox.CreateCheckboxRow(new UISpaceCell(150), disabledCheckbox);

            // BITLOCKER
            var bitlockerTab = tabView.AddTab(UIResources.gbBitLocker);
            var bitlockerBox = bitlockerTab.TabGrid.CreateBox();

            var columns = new (string key, string title, float width)[] { ("creationDate", UIResources.lblCreationDate, 0), ("passwordID", UIResources.lblPasswordID, 0), ("recoveryPassword", UIResources.gbBitLockerRecoveryPassword, 0) };
            var bitlockerList = new UIMultiColumnListCell(580, 280, columns);

            // Searches the computer's subtree for recovery-information objects. Each one gives a
            // creation date, a GUID and a recovery password for the table.
            var filter = new LDAPFilter
            {
                FilterType = LDAPFilterType.EqualityMatch,
                AttributeName = "objectClass",
                AttributeValue = "msFVE-RecoveryInformation"
            };
            var attributes = new[] { "msFVE-RecoveryGUID", "cn", "distinguishedName", "objectClass", "msFVE-RecoveryPassword", "WhenCreated" };
            var searchResults = ldapConnection.Search(adObject.DistinguishedName, LDAPScope.Subtree, filter, null, 100, attributes, true);

            var entries = new List<Dictionary<string, NSObject>>();

            foreach (var adEntry in searchResults.Entries)
            {
                var entry = new Dictionary<string, NSObject>();
                entry.Add("creationDate", new NSString(adEntry.Properties["WhenCreated"][0].DateTimeValue.ToString(CultureInfo.CurrentCulture)));
                // The GUID attribute is read as raw bytes and passed to the Guid byte-array
                // constructor, which requires exactly 16 bytes; the text is upper-cased for
                // display.
                entry.Add("passwordID", new NSString(new Guid(adEntry.Properties["msFVE-RecoveryGUID"][0].ArrayValue).ToString().ToUpper()));
                entry.Add("recoveryPassword", new NSString(adEntry.Properties["msFVE-RecoveryPassword"][0].StringValue));
                entries.Add(entry);
            }

            bitlockerList.SetContent(entries.ToArray());
            bitlockerBox.CreateRow(bitlockerList.GetMinimumRowHeight(), bitlockerList);

            AddMembersOfTab(tabView);

            // ATTRIBUTE EDITOR
            AddAttributesTab(tabView);

            // Must run after all tabs are added, because it measures the tab view's minimum size.
            SetViewSize(tabView);
            tabView.EmbedUnder(View, headerView);
        }

        /// <summary>
        /// Here the group name and SAM fields stay editable, unlike in the other loaders. The
        /// pop-ups are bound before GroupType and GroupScope are set, so the change notifications
        /// from those setters reach the bindings.
        /// </summary>
        private void LoadGroupProperties()
        {
            var thirdHeaderView = new HeaderView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = UIResources.gbActiveDirectoryGroupProperties,
				Image = ImageResources.GetSvgLargeImage(SvgNames.Roles, ImagePaletteType.Text, ImageEffect.None)
            };

            thirdHeaderView.EmbedUnder(View);

            var tabView = new UITabView(Class.Name, false);

            // PROPERTIES
            var propertyTabItem = tabView.AddTab(UIResources.lblProperties);
            var propertyBox = propertyTabItem.TabGrid.CreateBox();

            groupNameField = new UITextFieldCell();
            groupNameField.NativeTextField.StringValue = adObject.CommonName;
            propertyBox.CreateStandardRow(new UILabelCell(UIResources.lblGroupName, 150), groupNameField);

            SAMField = new UITextFieldCell();
            SAMField.NativeTextField.StringValue = adObject.AccountName;
            propertyBox.CreateStandardRow(new UILabelCell(UIResources.lblSamAccountName, 150), SAMField);

            var groupTypeCell = new UIPopUpButtonCell();
            groupTypeCell.NativeButton.Bind("content", this, "self.availableGroupTypes", null);
            groupTypeCell.NativeButton.Bind("contentValues", this, "self.availableGroupTypes.text", null);
            groupTypeCell.NativeButton.Bind("selectedObject", this, "self.groupType", null);
            propertyBox.CreateStandardRow(new UISpaceCell(150), groupTypeCell);

            var groupScopeCell = new UIPopUpButtonCell();
            groupScopeCell.NativeButton.Bind("content", this, "self.availableGroupScopes", null);
            groupScopeCell.NativeButton.Bind("contentValues", this, "self.availableGroupScopes.text", null);
            groupScopeCell.NativeButton.Bind("selectedObject", this, "self.groupScope", null);
            propertyBox.CreateStandardRow(new UISpaceCell(150), groupScopeCell);

            // Parsed as int because the stored text can be negative.
            var gt = int.Parse(adObject.Entry.Properties["groupType"][0].StringValue);
            if (Convert.ToBoolean(gt & EmbeddedActiveDirectoryConsoleViewController.GROUP_TYPE_SECURITY))
            {
                GroupType = ActiveDirectoryGroupType.Security;
            }
            else
            {
                GroupType = ActiveDirectoryGroupType.Distribution;
            }

            // Scope bits are tested in the order domain-local, global, universal, and the first
            // set bit wins. If none is set, GroupScope keeps its current value.
            if (Convert.ToBoolean(gt & EmbeddedActiveDirectoryConsoleViewController.GROUP_SCOPE_DOMAINLOCAL))
            {
                GroupScope = ActiveDirectoryGroupScope.DomainLocalGroup;
            }
            else if (Convert.ToBoolean(gt & EmbeddedActiveDirectoryConsoleViewController.GROUP_SCOPE_GLOBAL))
            {
                GroupScope = ActiveDirectoryGroupScope.GlobalGroup;
            }
            else if (Convert.ToBoolean(gt & EmbeddedActiveDirectoryConsoleViewController.GROUP_SCOPE_UNIVERSAL))
            {
                GroupScope = ActiveDirectoryGroupScope.UniversalGroup;
            }

            // MEMBERS
            var membersTab = tabView.AddTab(UIResources.lblMembers);
            var membersBox = membersTab.TabGrid.CreateBox();

            membersList = new UIListCell(580, 250);
            // A copy of the stored member values, so edits can be compared with the entry on OK.
            groupMembers = adObject.Entry.Properties["member"].ToArray().ToList();

            UpdateMembersList();

            membersBox.CreateRow(membersList.GetMinimumRowHeight(), membersList);

            var addMemberBtn = new UIButtonCell(NSImage.ImageNamed("NSAddTemplate"), true);
            EventSubscriptionHandler.RegisterEventHandler(ClickAddMember, handler => addMemberBtn.Activated += handler, handler => addMemberBtn.Activated -= handler);
            addMemberBtn.RightPadding = 1;

            var removeMemberBtn = new UIButtonCell(NSImage.ImageNamed("NSRemoveTemplate"), true);
            removeMemberBtn.NativeButton.Bind("enabled", membersList.NativeArrayController, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });
            EventSubscriptionHandler.RegisterEventHandler(ClickRemoveMember, handler => removeMemberBtn.Activated += handler, handler => removeMemberBtn.Activated -= handler);

            membersBox.CreateStandardRow(addMemberBtn, removeMemberBtn);

            AddMembersOfTab(tabView);

            // ATTRIBUTE EDITOR
            AddAttributesTab(tabView);

            SetViewSize(tabView);
            tabView.EmbedUnder(View, thirdHeaderView);
        }

        /// <summary>
        /// Fallback for unmatched types: read-only common name and DN plus the attribute tab. There
        /// is no memberOf tab, so listMembersOf stays null.
        /// </summary>
        private void LoadObjectProperties()
        {
            var thirdHeaderView = new HeaderView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = UIResources.lblProperties,
				Image = ImageResources.GetSvgLargeImage(SvgNames.AddOn, ImagePaletteType.Text, ImageEffect.None)
            };

            thirdHeaderView.EmbedUnder(View);

            var tabView = new UITabView(Class.Name, false);

            // PROPERTIES
            var propertyTabItem = tabView.AddTab(UIResources.lblProperties);
            var propertyBox = propertyTabItem.TabGrid.CreateBox();
            var commonNameField = new UITextFieldCell()
            {
                Enabled = false
            };
            commonNameField.NativeTextField.StringValue = adObject.CommonName;
            propertyBox.CreateStandardRow(new UILabelCell(UIResources.lblCommonName, 150), commonNameField);

            var distinguishedNameField = new UITextFieldCell()
            {
                Enabled = false
            };
            distinguishedNameField.NativeTextField.StringValue = adObject.DistinguishedName;
            propertyBox.CreateStandardRow(new UILabelCell(UIResources.lblDistinguishedName, 150), distinguishedNameField);

            // ATTRIBUTE EDITOR
            AddAttributesTab(tabView);

            SetViewSize(tabView);
            tabView.EmbedUnder(View, thirdHeaderView);
        }

        /// <summary>
        /// Mirrors the computer loader's properties tab and adds the must-change-password checkbox.
        /// It has no BitLocker tab.
        /// </summary>
        private void LoadUserProperties()
        {
            var fourthHeaderView = new HeaderView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = UIResources.gbActiveDirectoryUserProperties,
				Image = ImageResources.GetSvgLargeImage(SvgNames.User, ImagePaletteType.Text, ImageEffect.None)
            };

            fourthHeaderView.EmbedUnder(View);

            var tabView = new UITabView(Class.Name, false);

            // PROPERTIES
            var propertyTabItem = tabView.AddTab(UIResources.lblProperties);
            var propertyBox = propertyTabItem.TabGrid.CreateBox();
            var commonNameField = new UITextFieldCell();
            commonNameField.Enabled = false;
            commonNameField.NativeTextField.StringValue = adObject.CommonName;
            propertyBox.CreateStandardRow(new UILabelCell(UIResources.lblCommonName, 150), commonNameField);

            SAMField = new UITextFieldCell();
            SAMField.Enabled = false;
            SAMField.NativeTextField.StringValue = adObject.AccountName;
            propertyBox.CreateStandardRow(new UILabelCell(UIResources.lblSamAccountName, 150), SAMField);

            var distinguishedNameField = new UITextFieldCell();
            distinguishedNameField.Enabled = false;
            distinguishedNameField.NativeTextField.StringValue = adObject.DistinguishedName;
            propertyBox.CreateStandardRow(new UILabelCell(UIResources.lblDistinguishedName, 150), distinguishedNameField);

            disabledCheckbox = new UICheckBoxCell(UIResources.lblDisabled);
            var userAccountControl = adObject.Entry.Properties["userAccountControl"][0].StringValue;
            if (!string.IsNullOrEmpty(userAccountControl))
            {
                var uac = uint.Parse(userAccountControl);

                if ((uac & LDAPEntry.AccountDisabled) != 0)
                {
                    disabledCheckbox.NativeButton.State = NSCellStateValue.On;
                }
            }
            propertyBox.CreateCheckboxRow(new UISpaceCell(150), disabledCheckbox);

            changePassCheckbox = new UICheckBoxCell(UIResources.lblMustChangePasswordAtNextLogon);
            // The box is ticked only when pwdLastSet is exactly "0", the same test OnBeforeOKClick
            // uses to decide what to write.
            changePassCheckbox.NativeButton.State = adObject.Entry.Properties["pwdLastSet"][0].StringValue == "0" ? NSCellStateValue.On : NSCellStateValue.Off;
            propertyBox.CreateCheckboxRow(new UISpaceCell(150), changePassCheckbox);

            AddMembersOfTab(tabView);
            
            // ATTRIBUTE EDITOR
            AddAttributesTab(tabView);

            SetViewSize(tabView);
            tabView.EmbedUnder(View, fourthHeaderView);
        }

        /// <summary>
        /// Adds a fixed 105 to the tab view's minimum height and raises the width to at least 600.
        /// For example, a 580 by 400 minimum becomes 600 by 505.
        /// </summary>
        private void SetViewSize(UITabView tabView)
        {
            var viewSize = tabView.GetMinimumSize(false, false);
            viewSize.Height += 105;
            if (viewSize.Width < 600)
            {
                viewSize.Width = 600;
            }
            View.PreferredSize = viewSize;
        }

        /// <summary>
        /// Replaces groupMembers with a copy sorted by DN text before display, so list row i is
        /// groupMembers[i]. Each row shows the value of the first RDN: "CN=Alice,OU=Staff,DC=corp"
        /// is cut at the first comma to "CN=Alice", then after the first '=' to "Alice".
        /// </summary>
        private void UpdateMembersList()
        {
            groupMembers = groupMembers.OrderBy(obj => obj.StringValue).ToList();

            var listObjects = new List<UIListCell.ListObject>();
            foreach (var member in groupMembers)
            {
                var memberDN = member.StringValue;
                var memberName = memberDN.Split(',')[0];
                memberName = memberName.Substring(memberName.IndexOf('=') + 1);

                listObjects.Add(new UIListCell.ListObject(memberName));
            }

            membersList.SetContent(listObjects.ToArray());
        }

        /// <summary>
        /// Same sorting and first-RDN display as UpdateMembersList, applied to listMembersOf and
        /// membersOfList.
        /// </summary>
        private void UpdateMembersOfList()
        {
            listMembersOf = listMembersOf.OrderBy(obj => obj.StringValue).ToList();

            var listObjects = new List<UIListCell.ListObject>();
            foreach (var member in listMembersOf)
            {
                var memberDN = member.StringValue;
                var memberName = memberDN.Split(',')[0];
                memberName = memberName.Substring(memberName.IndexOf('=') + 1);

                listObjects.Add(new UIListCell.ListObject(memberName));
            }

            membersOfList.SetContent(listObjects.ToArray());
        }
    }
}
