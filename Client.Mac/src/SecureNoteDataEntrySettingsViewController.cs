/*
 * Edits the body of a secure note, showing it as rich text, plain text or Markdown according to
 * the note type. On awake the note string in the data entry's SecureNoteRtf is loaded into the
 * KVO-observed property for that type. On OK the same property is written back to SecureNoteRtf. A
 * read-only protected note shows a fixed placeholder of asterisks until IsRevealed is set to true,
 * which loads the real text.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Newtonsoft.Json.Linq;
using Daldevel.RemoteDesktopManager.Services.DataStore;
using static Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeDescriptor;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Managers.WebNavigation;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(DataEntrySecureNoteConnectionTypeDescriptor))]
	[Register ("SecureNoteDataEntrySettingsViewController")]
	public class SecureNoteDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
	{
		/// <summary>
		/// Markdown editor that ViewDidLoad embeds in tabHTML; MultiLineText reads and writes its
		/// Text.
		/// </summary>
		MarkdownEditorViewController _markdownViewController = new MarkdownEditorViewController();

		public SecureNoteDataEntrySettingsViewController (IntPtr handle) : base (handle)
		{
		}
		[Export ("initWithCoder:")]
		public SecureNoteDataEntrySettingsViewController (NSCoder coder) : base (coder)
		{
		}

		public SecureNoteDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, ConnectionTypeStatic.DataEntrySecureNote, NSBundle.MainBundle)
		{
		}

		[Outlet]
		MarkdownEditorViewController markdownViewController { get; set; }
		[Outlet]
		AppKit.NSView tabHTML { get; set; }

		/// <summary>
		/// Rich-text placeholder shown while a RichText note is hidden: a single RTF paragraph of
		/// asterisks.
		/// </summary>
		static string DefaultRtf = @"{\rtf1\ansi\ansicpg1252\deff0\deflang4105{\fonttbl{\f0\fnil\fcharset0 Tahoma;}}\viewkind4\uc1\pard\f0\fs17 ********************\fs17\par}";

		private string MultiLineText
		{
			get { return _markdownViewController.Text; }
			set { _markdownViewController.Text = value; }
		}

		/// <summary>
		/// Placeholder for plain-text and Markdown notes while hidden.
		/// </summary>
		const string DefaultText = "********************";
		bool _isRevealed = false;
		/// <summary>
		/// Set through the exported key, this updates the flag with KVO notices. In read-only mode
		/// it also swaps the displayed text between the real note and the placeholder; in editable
		/// mode the text is left as is.
		/// </summary>
		[Export("isRevealed")]
		bool IsRevealed
		{
			get { return _isRevealed; }
			set
			{
				SetIsRevealed(value);
				if (!IsEditable)
				{
					SetValueFrom(value ? ConnectionModel.DataEntry.SecureNoteRtf : NonEditableValue());
				}
			}
		}

		void _DisposeMyResource()
		{
			if (tabHTML != null)
			{
				tabHTML.Dispose();
				tabHTML = null;
			}
			if (markdownViewController != null)
			{
				markdownViewController.Dispose();
				markdownViewController = null;
			}
		}
		string _plainText;
		[Export("plainText")]
		string PlainText
		{
			get { return _plainText; }
			// WillChangeValue and DidChangeValue raise KVO notices so bindings on "plainText"
			// refresh; RichText does the same for "rtfText".
			set { WillChangeValue("plainText"); _plainText = value; DidChangeValue("plainText"); }
		}
		NSAttributedString _richText;
		[Export("rtfText")]
		NSAttributedString RichText
		{
			get { return _richText; }
			set { WillChangeValue("rtfText"); _richText = value; DidChangeValue("rtfText"); }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Editable entries always start revealed with the real note. Read-only entries start
			// revealed only when the note is not protected, and show the placeholder otherwise.
			if (IsEditable)
			{
				SetIsRevealed(true);
				SetValueFrom(ConnectionModel.DataEntry.SecureNoteRtf);
			}
			else
			{
				SetIsRevealed(!ConnectionModel.DataEntry.SecureNoteIsProtected);
				// Reads the IsRevealed value set on the line above, so these two calls must keep
				// this order.
				SetValueFrom(IsRevealed ? ConnectionModel.DataEntry.SecureNoteRtf : NonEditableValue());
			}
		}

		public override void ViewDidLoad()
		{
			// The child controller is added before its view is inserted, so it joins the
			// controller hierarchy. The four constraints pin its view's top, bottom, left and
			// right edges to tabHTML with no offset.
			AddChildViewController(_markdownViewController);
			tabHTML.AddSubview(_markdownViewController.View);
			_markdownViewController.View.Frame = tabHTML.Frame;
			tabHTML.AddConstraint(NSLayoutConstraint.Create(_markdownViewController.View,
					   NSLayoutAttribute.Top,
					   NSLayoutRelation.Equal,
					   tabHTML,
					   NSLayoutAttribute.Top,
					   1, 0));
			tabHTML.AddConstraint(NSLayoutConstraint.Create(_markdownViewController.View,
					   NSLayoutAttribute.Bottom,
					   NSLayoutRelation.Equal,
					   tabHTML,
					   NSLayoutAttribute.Bottom,
					   1, 0));
			tabHTML.AddConstraint(NSLayoutConstraint.Create(_markdownViewController.View,
					   NSLayoutAttribute.Left,
					   NSLayoutRelation.Equal,
					   tabHTML,
					   NSLayoutAttribute.Left,
					   1, 0));
			tabHTML.AddConstraint(NSLayoutConstraint.Create(_markdownViewController.View,
					   NSLayoutAttribute.Right,
					   NSLayoutRelation.Equal,
					   tabHTML,
					   NSLayoutAttribute.Right,
					   1, 0));
		}

		/// <summary>
		/// If base validation fails, nothing is written and OK is refused. Otherwise the property
		/// matching the note type is copied into SecureNoteRtf, with RichText exported as a string.
		/// Any other note type leaves SecureNoteRtf unchanged.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			switch (ConnectionModel.DataEntry.DataEntryConnection.SecureNoteType)
			{
				case SecureNoteType.RichText:
					{
						ConnectionModel.DataEntry.SecureNoteRtf = RichText.ExportToString();
					}
					break;
				case SecureNoteType.PlainText:
					{
						ConnectionModel.DataEntry.SecureNoteRtf = PlainText;
					}
					break;
				case SecureNoteType.Markdown:
					{
						ConnectionModel.DataEntry.SecureNoteRtf = MultiLineText;
					}
					break;
			}

			return true;
		}

		string NonEditableValue()
		{
			// RichText yields DefaultRtf; PlainText and Markdown yield DefaultText.
			return ConnectionModel.DataEntry.DataEntryConnection.SecureNoteType == SecureNoteType.RichText?DefaultRtf : DefaultText;
		}

		/// <summary>
		/// Routes the string to the property bound for the current note type, converting it with
		/// ToNSAttributedString for RichText; other types are ignored.
		/// </summary>
		void SetValueFrom(string value)
		{
			switch (ConnectionModel.DataEntry.DataEntryConnection.SecureNoteType)
			{
				case SecureNoteType.RichText:
					RichText = value.ToNSAttributedString();
					break;
				case SecureNoteType.PlainText:
					PlainText = value;
					break;
				case SecureNoteType.Markdown:
					MultiLineText = value;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Changes only the flag, with KVO notices, and does not reload text, so AwakeFromNib can
		/// set the flag and then load the text itself.
		/// </summary>
		private void SetIsRevealed(bool set)
		{
			WillChangeValue("isRevealed");
            _isRevealed = set;
			DidChangeValue("isRevealed");
		}
	}
}
