/*
 * Edits a passphrase dictionary's name and description, and for an existing dictionary lets the
 * user reload its word list from a text file. The two exported properties are key-value-compliant
 * keys that the text fields bind to, and they write straight into CurrentDictionary. The reload
 * button's handler either keeps the file's raw bytes in File or parses the file into the entity's
 * Content. The handler then sets a flag that OnBeforeOKClick reads. On OK, OnBeforeOKClick stamps
 * the ID and the creation or modification audit fields. It also recomputes the recommended minimum
 * passphrase length for a new dictionary, or after a parsed reload.
 */
using System;
using Client;
using Client.Controls;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.UIGrid;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	public class EditCustomDictionnaryViewController : BaseViewController
	{
		/// <summary>
		/// The bound fields write into this object on every keystroke, so the entity passed to the
		/// constructor is edited in place.
		/// </summary>
		public PassphraseDictionaryEntity CurrentDictionary { get; private set; }
		private readonly bool isNewEntity;
		/// <summary>
		/// Set only by a successful non-hub reload in butUpdate_Click. OnBeforeOKClick then
		/// recomputes the minimum length of an existing dictionary.
		/// </summary>
		private bool isFileChanged = false;

		[Export("dictionaryDescription")]
		public string DictionaryDescription
		{
			get { return this.CurrentDictionary.Description; }
			set
			{
				// Bracketing the write with WillChangeValue/DidChangeValue under the exported key
				// lets the bound text view observe changes made in code.
				this.WillChangeValue("dictionaryDescription");
				this.CurrentDictionary.Description = value;
				this.DidChangeValue("dictionaryDescription");
			}
		}

		[Export("dictionaryName")]
		public string DictionaryName
		{
			get { return this.CurrentDictionary.Name; }
			set
			{
				this.WillChangeValue("dictionaryName");
				this.CurrentDictionary.Name = value;
				this.DidChangeValue("dictionaryName");
			}
		}

		/// <summary>
		/// Replaced by butUpdate_Click only when the data source is a hub and the chosen file
		/// yields non-empty bytes.
		/// </summary>
		public byte[] File { get; set; }

		public EditCustomDictionnaryViewController(ConnectionEngine engine, PassphraseDictionaryEntity dictEntity, byte[] file, bool isNew) : base(engine)
		{
			isNewEntity = isNew;
			this.CurrentDictionary = dictEntity;
			File = file;
		}

		public override void LoadView()
		{
			View = new BaseView(Engine);

			var grid = new Daldevel.UIGrid.UIGrid(this.Class.Name);

			// Header

			var viewHeader = new HeaderView();
			viewHeader.TranslatesAutoresizingMaskIntoConstraints = false;
			viewHeader.Title = UIResources.lblEdit;
			viewHeader.Image = ImageResources.DashboardEditLarge;
			viewHeader.EmbedUnder(View);

			// Content

			var box = grid.CreateBox(false);

			UITextFieldCell nameField = new UITextFieldCell(300);
			// The key path resolves through the [Export] name, not the C# property name.
			// ContinuouslyUpdatesValue pushes each edit instead of waiting for editing to end.
			nameField.NativeTextField.Bind("value", this, "self.dictionaryName", new BindingOptions() { ContinuouslyUpdatesValue = true });
			box.CreateStandardRow(new UILabelCell(UIResources.lblName, 150, true), nameField);

			var txtDescriptionCell = new UITextViewCell(200, 300, true);
			txtDescriptionCell.NativeTextView.Bind("value", this, "self.dictionaryDescription", new BindingOptions() { ContinuouslyUpdatesValue = true });
			box.CreateRow(202, new UILabelCell(UIResources.lblDescription, 150, true), txtDescriptionCell);

			// The reload button is offered only when editing an existing dictionary.
			if (!isNewEntity)
			{
				var butUpdateDictionnary = new UIButtonCell(UIResources.lblUpdateDictionary);
				EventSubscriptionHandler.RegisterEventHandler(
					this.butUpdate_Click,
					handler => butUpdateDictionnary.NativeButton.Activated += handler,
					handler => butUpdateDictionnary.NativeButton.Activated -= handler);
				box.CreateStandardRow(new UISpaceCell(150), butUpdateDictionnary);
			}

			grid.EmbedUnder(View, viewHeader, null);

			var fittingSize = grid.GetMinimumSize(false,false);
			View.PreferredSize = new CoreGraphics.CGSize(fittingSize.Width, fittingSize.Height + 75);
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			// Every saved dictionary, new or edited, is marked as non-system.
			this.CurrentDictionary.IsSystem = false;

			if (isNewEntity)
			{
				// A new dictionary receives its ID only when OK is accepted.
				this.CurrentDictionary.ID = System.Guid.NewGuid();
				CalculateMinimumLength();
				this.CurrentDictionary.CreationDate = DateTime.UtcNow;
				this.CurrentDictionary.CreationUsername = SecurityManager.CurrentWindowsUserName;
				this.CurrentDictionary.CreationLoggedUserName = this.Engine.Context.User.CurrentLoggedUserName;
			}
			else
			{
				if (this.isFileChanged)
				{
					CalculateMinimumLength();
				}
				this.CurrentDictionary.ModifiedDate = DateTime.UtcNow;
				this.CurrentDictionary.ModifiedUsername = SecurityManager.CurrentWindowsUserName;
				this.CurrentDictionary.ModifiedLoggedUserName = this.Engine.Context.User.CurrentLoggedUserName;
			}

			return true;
		}

		private void butUpdate_Click(object sender, EventArgs args)
		{
			if (CurrentDictionary != null)
			{
				string filePath = String.Empty;
				DialogHelper.ShowOpenPanel(FilterConsts.TEXT_FILE_FILTER, false, file =>
				{
					if (file != null && file.Length > 0)
					{
						filePath = file[0];
					}

				});
				// On a hub, the raw bytes go to File and isFileChanged stays false. Elsewhere, the
				// parsed text replaces Content and the flag is raised.
				if (this.Engine.DataSource.IsHub)
				{
					var fileContent = PassphraseDictionaryManager.GetPassphraseFile(filePath);
					if (fileContent != null && fileContent.Length > 0)
					{
						this.File = fileContent;
					}
				}
				else
				{
					var dictionaryContent = PassphraseDictionaryManager.GetPassphraseDictionaryFromTextFile(this.Engine, filePath);
					// A null or empty parse result leaves both Content and the flag unchanged.
					if (string.IsNullOrEmpty(dictionaryContent)) return;
					CurrentDictionary.Content = dictionaryContent;
					this.isFileChanged = true;
				}
			}
		}

		void CalculateMinimumLength()
		{
			CurrentDictionary.MinimumPassphraseLength = PassphraseDictionaryManager.CalculateMinimumPassphraseLengthRecommended(CurrentDictionary);
		}
	}
}
