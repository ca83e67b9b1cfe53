/*
 * Edits a secure note's type, sensitivity flag and content, showing either a plain TextView or a
 * markdown editor inside a stack. When the stored note is protected and not revealed, the editors
 * get a placeholder string instead of the stored content. The reveal button toggles isNoteRevealed
 * and reloads the content. SaveInConnection writes the content back only if the user may view
 * sensitive data or the note is unprotected, and only if the note was unprotected at load or has
 * since been revealed. This keeps the placeholder from being saved over the stored note.
 */
using Client.Controls;
using System;
using System.Collections.Generic;
using Client.Utils;
using Client.Views.TextEditor.Markdown;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.DataEntrySettings
{
	[EditorForTypeDescriptor(typeof(DataEntrySecureNoteConnectionTypeDescriptor))]
	public class SecureNoteDataEntrySettingsView : BaseConnectionSettingsView
	{
		/// <summary>
		/// Model column of the type combo that holds the SecureNoteType value, read by
		/// SelectedNoteType.
		/// </summary>
		private const int NOTE_TYPE_VALUE_COLUMN = 1;

		/// <summary>
		/// Returned by GetHideString when the stored note type is RichText. HideText is used for
		/// every other type.
		/// </summary>
		private const string HideRtf = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang4105{\\fonttbl{\\f0\\fnil\\fcharset0 Tahoma;}}\\viewkind4\\uc1\\pard\\f0\\fs17 ••••••••••••••••••••\\fs17\\par}";
		private const string HideText = "••••••••••••••••••••";

		[Builder.Object] private readonly Button butRevealNote;
		[Builder.Object] private readonly ComboBox cbType;
		[Builder.Object] private readonly CheckButton chkIsSensitive;
		[Builder.Object] private readonly Stack stackView;
		[Builder.Object] private readonly SizeGroup sgMarkDown;
		[Builder.Object] private readonly TextView txtNote;
		[Builder.Object] private readonly Stack stack;

		private bool isNoteRevealed;
		private bool secureNoteIsProtectedFirstLoad;

		private readonly WebView webView;
		private readonly MarkDownEditorView markdownEditor;
		private string plainText;
		private string rtfText;
		private bool canViewSensitive;

		public SecureNoteDataEntrySettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/DataEntrySettings/SecureNoteDataEntrySettingsView.cs")
		{
			// Computed once. The save, reveal and view-only paths all use this cached value.
			canViewSensitive = EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(connection);
			markdownEditor = new MarkDownEditorView();
			// Registered under the name "markdown", which OnNoteTypeChanged passes to
			// SetVisibleChildFull.
			stack.AddNamed(markdownEditor, "markdown");

			var forceSecureFields = DataSourceManager.CurrentUIDataSource.ForceSecureFieldsWhenAvailable;
			// The first-load flag records whether the stored note is protected. The checkbox also
			// counts forced secure fields; the bool | evaluates both sides.
			secureNoteIsProtectedFirstLoad = connection.DataEntry.SecureNoteIsProtected;

			chkIsSensitive.Active = secureNoteIsProtectedFirstLoad | forceSecureFields;
			// The checkbox is locked whenever secure fields are forced. Otherwise it is editable
			// if the user can view sensitive data or the stored note is unprotected.
			chkIsSensitive.Sensitive = !forceSecureFields && (canViewSensitive || Connection != null && !Connection.DataEntry.SecureNoteIsProtected);
			// The reveal button appears only when the box is checked and the stored note is
			// actually protected.
			butRevealNote.Visible = chkIsSensitive.Active && Connection != null && Connection.DataEntry.SecureNoteIsProtected;
			butRevealNote.Sensitive = canViewSensitive;

			if (butRevealNote.Visible)
			{
				butRevealNote.Label = isNoteRevealed ? UIResources.lblHide : UIResources.lblView;
			}

			// The bool & evaluates both operands. Resolution runs only when the data source
			// requires it and secure fields are forced.
			if (DataSourceManager.CurrentUIDataSource.MustResolveSensitiveProperties & forceSecureFields)
			{
				ActionManager.ResolveSensitives(Connection);
			}

			WidgetUtils.PopulateLocalized<SecureNoteType>(cbType, value => value == connection.DataEntry.SecureNoteType, new[] { SecureNoteType.RichText }, null);

			// isNoteRevealed is still false at this point, so a protected note always loads as the
			// placeholder.
			string data = !isNoteRevealed && Connection.DataEntry.SecureNoteIsProtected
				              ? GetHideString()
				              : Connection.DataEntry.SecureNoteRtf;

			LoadData(this.SelectedNoteType, data);
		}

		public bool IsViewing
		{
			get => isNoteRevealed;
			set
			{
				isNoteRevealed = value;

				string data = !isNoteRevealed && Connection.DataEntry.SecureNoteIsProtected
					              ? GetHideString()
					              : Connection.DataEntry.SecureNoteRtf;

				LoadData(SelectedNoteType, data);
			}
		}

		public override void SetViewOnly()
		{
			base.SetViewOnly();

			chkIsSensitive.Visible = false;
			butRevealNote.Sensitive = canViewSensitive;

			markdownEditor.SetViewOnlyMode();
		}

		/// <summary>
		/// Falls back to MarkDown when the combo has no active row.
		/// </summary>
		private SecureNoteType SelectedNoteType
		{
			get
			{
				if (!cbType.GetActiveIter(out TreeIter iter))
				{
					return SecureNoteType.MarkDown;
				}

				return (SecureNoteType) cbType.Model.GetValue(iter, NOTE_TYPE_VALUE_COLUMN);
			}
		}

		public override bool SaveInConnection(Daldevel.RemoteDesktopManager.Business.Connection connectionToSave)
		{
			connectionToSave.DataEntry.SecureNoteType = SelectedNoteType;

			// Example: for a protected note and a user without view rights, both the flag and the
			// content stay untouched.
			if (canViewSensitive || !connectionToSave.DataEntry.SecureNoteIsProtected)
			{
				connectionToSave.DataEntry.SecureNoteIsProtected = chkIsSensitive.Active;

				// Skips the content when a protected note was never revealed, because the editor
				// would then hold the placeholder.
				if (!this.secureNoteIsProtectedFirstLoad || this.isNoteRevealed)
				{
					switch (SelectedNoteType)
					{
						case SecureNoteType.Text:
							connectionToSave.DataEntry.SecureNoteRtf = this.txtNote.Buffer.Text;
							break;
						case SecureNoteType.MarkDown:
							connectionToSave.DataEntry.SecureNoteRtf = this.markdownEditor.Text;
							break;
					}
				}
			}

			return true;
		}

		private string GetHideString()
		{
			if (this.Connection.DataEntry.SecureNoteType == SecureNoteType.RichText)
			{
				return HideRtf;
			}

			return HideText;
		}

		private void LoadData(SecureNoteType noteType, string data)
		{
			switch (noteType)
			{
				case SecureNoteType.Text:
					this.txtNote.Buffer.Text = data;
					break;
				case SecureNoteType.MarkDown:
					this.markdownEditor.Text = data;
					break;
			}
		}

		/// <summary>
		/// Only switches the visible stack page to match the chosen type. The editor content is not
		/// reloaded here.
		/// </summary>
		private void OnNoteTypeChanged(object sender, EventArgs args)
		{
			switch (this.SelectedNoteType)
			{
				case SecureNoteType.Text:
					this.stack.SetVisibleChildFull("text", StackTransitionType.None);
					break;
				case SecureNoteType.MarkDown:
					this.stack.SetVisibleChildFull("markdown", StackTransitionType.None);
					this.markdownEditor.ShowAllTabs();
					break;
			}
		}

		private void OnRevealNote(object sender, EventArgs args)
		{
			// Clicks are ignored when the note is unprotected or the user lacks view rights.
			if (!Connection.DataEntry.SecureNoteIsProtected || !canViewSensitive) return;

			isNoteRevealed = !isNoteRevealed;

			butRevealNote.Label = isNoteRevealed ? UIResources.lblHide : UIResources.lblView;

			// After the toggle, a hidden protected note gets the placeholder again and a revealed
			// one gets the stored content.
			string data = !isNoteRevealed && Connection.DataEntry.SecureNoteIsProtected
				              ? GetHideString()
				              : Connection.DataEntry.SecureNoteRtf;

			LoadData(SelectedNoteType, data);
		}
	}
}
