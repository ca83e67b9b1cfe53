/*
 * Lets the user manage an ordered list of handbook templates. A table bound through the
 * acTemplates array controller shows the templates, an action bar adds, renames, reorders and
 * deletes them, and an embedded Markdown editor edits the selected template's Data. The templates
 * live in _templates, but the table sees them only through the exported templates key as fresh
 * HandbookTemplateModel wrappers, so selections are mapped back to templates by ID. Each
 * structural change goes through Refresh, which re-sorts the list, raises the change notification
 * and restores the selection, while selection changes reach select through key-value observation
 * set up in ViewDidLoad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreData;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Constants = Client.AppkitConstants;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionHandbookTemplatesViewController")]

	public class ConnectionHandbookTemplatesViewController : BaseViewController
	{
		public ConnectionHandbookTemplatesViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public ConnectionHandbookTemplatesViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// Copies the given templates into the working list; a null array leaves it empty.
		/// </summary>
		public ConnectionHandbookTemplatesViewController(HandbookTemplate[] templates) : base("ConnectionHandbookTemplatesView", NSBundle.MainBundle)
		{
			if(templates != null)
			    _templates.AddRange(templates);
        }

		/// <summary>
		/// A new array on each read, but its elements are the same objects the editor writes into.
		/// </summary>
		public HandbookTemplate[] Templates => _templates.ToArray();

		[Export("templates")]
		public HandbookTemplateModel[] TemplatesMacWrapper => _templates.Select(x => new HandbookTemplateModel(x)).ToArray();

		private readonly List<HandbookTemplate> _templates = new List<HandbookTemplate>();
		private MarkdownEditorViewController _editor = new MarkdownEditorViewController();

		/// <summary>
		/// Maps the first selected wrapper back to its template by ID; null when nothing is
		/// selected or no ID matches.
		/// </summary>
		public HandbookTemplate SelectedTemplate => acTemplates.SelectedObjects == null || acTemplates.SelectedObjects.Length == 0 ? null : this.Templates.FirstOrDefault(x => x.ID == ((HandbookTemplateModel)acTemplates.SelectedObjects[0]).ID);

		public ConnectionHandbookTemplatesView View => (ConnectionHandbookTemplatesView)base.View;

		[Outlet]
		private NSArrayController acTemplates { get; set; }

		[Outlet]
		private ActionBar bar { get; set; }

		[Outlet]
		private NSView editorContainer { get; set; }

		[Outlet]
		private NSTableView table { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (acTemplates != null)
			{
				acTemplates.Dispose();
				acTemplates = null;
			}

			if (bar != null)
			{
				bar.Dispose();
				bar = null;
			}

			if (editorContainer != null)
			{
				editorContainer.Dispose();
				editorContainer = null;
			}

			if (table != null)
			{
				table.Dispose();
				table = null;
			}
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			NSButton btnNew = bar.AddActionButton(btnNew_Clicked, NSImage.ImageNamed("Plus"), string.Empty);

			NSButton btnEdit = bar.AddActionButton(btnEdit_Clicked, NSImage.ImageNamed("icon_edit2Normal"), string.Empty);

			NSButton btnMoveUp = bar.AddActionButton(btnMoveUp_Clicked, NSImage.ImageNamed("keximalUp"), string.Empty);

			NSButton btnMoveDown = bar.AddActionButton(btnMoveDown_Clicked, NSImage.ImageNamed("keximalDown"), string.Empty);

            NSButton btnDelete = bar.AddActionButton(btnDelete_Clicked, NSImage.ImageNamed("Minus"), string.Empty);
			// Delete is enabled only while the array controller has a selection, through
			// HasSelectionTransformer on selectionIndexes.
			btnDelete.Bind("enabled", acTemplates, "selectionIndexes", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), (NSString)Constants.NSValueTransformerBindingOption));

			this.editorContainer.AddSubview(_editor.View);
			this.AddChildViewController(_editor);
			// Pins the editor view to all four container edges, 5 points below the top and flush
			// elsewhere.
			this.editorContainer.AddConstraint(
				NSLayoutConstraint.Create(
					_editor.View, NSLayoutAttribute.Top,
					NSLayoutRelation.Equal,
					this.editorContainer, NSLayoutAttribute.Top,
					1, 5)
			);
			this.editorContainer.AddConstraint(
				NSLayoutConstraint.Create(
					_editor.View, NSLayoutAttribute.Trailing,
					NSLayoutRelation.Equal,
					this.editorContainer, NSLayoutAttribute.Trailing,
					1, 0)
			);
			this.editorContainer.AddConstraint(
				NSLayoutConstraint.Create(
					_editor.View, NSLayoutAttribute.Leading,
					NSLayoutRelation.Equal,
					this.editorContainer, NSLayoutAttribute.Leading,
					1, 0)
			);
			this.editorContainer.AddConstraint(
				NSLayoutConstraint.Create(
					_editor.View, NSLayoutAttribute.Bottom,
					NSLayoutRelation.Equal,
					this.editorContainer, NSLayoutAttribute.Bottom,
					1, 0)
			);
			_editor.TextChanged += _editor_TextChanged;

			// Selection changes then arrive in ObserveValue, which loads the chosen template into
			// the editor.
			this.acTemplates.AddObserver(this, "selectionIndexes", NSKeyValueObservingOptions.New, IntPtr.Zero);

			if (_templates.Count > 0)
			{
				this.table.SelectRow(0, false);
				this.select(_templates[0]);
			}

			this.updateEditorState();
		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if ((string)keyPath == "selectionIndexes")
			{
				if (this.acTemplates.SelectedObjects == null)
				{
					this.select(null);
					return;
				}
				if (this.acTemplates.SelectedObjects.Length == 0)
				{
					this.select(null);
					return;
				}
				// The selected object is a wrapper, so the template is found by ID; no match
				// passes null to select and clears the editor.
				var sequence = (HandbookTemplateModel)this.acTemplates.SelectedObjects[0];
				var template = this.Templates.FirstOrDefault(x => x.ID == sequence.ID);
				this.select(template);
			}
		}

		private void rename()
		{
			var selectedTemplate = this.SelectedTemplate;
			if (selectedTemplate == null)
            {
                return;
            }

			var name = Kernel.UIService.ShowTextFieldDialog(Properties.UIResources.butRename, selectedTemplate.Name);
			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			// Ignores case and includes the selected template itself, so a rename that changes
			// only letter case is rejected as a duplicate.
			if (this._templates.Any(template => template.Name.ToUpper() == name.ToUpper()))
			{
				Kernel.UIService.ShowMessage(Properties.MsgResources.ThisNameAlreadyExists);
				return;
			}

			selectedTemplate.Name = name;
			this.Refresh();
		}

		private void btnMoveUp_Clicked(object sender, EventArgs e)
		{
			this.moveUp();
		}

		private void moveUp()
		{
			var selectedTemplate = this.SelectedTemplate;
			var index = this._templates.IndexOf(selectedTemplate);
			// A missing selection gives -1 and the first item gives 0; both leave the order as it
			// is, though Refresh still runs.
			if (index > 0)
			{
				// For [A,B,C] with B at 1, Insert(0) gives [B,A,B,C] and RemoveAt(2) drops the
				// original, giving [B,A,C].
				this._templates.Insert(index - 1, selectedTemplate);
				this._templates.RemoveAt(index + 1);
			}

			this.Refresh();
		}

		private void btnMoveDown_Clicked(object sender, EventArgs e)
		{
			this.moveDown();
		}

		private void moveDown()
		{
			var selectedTemplate = this.SelectedTemplate;
			var index = this._templates.IndexOf(selectedTemplate);
			if (index >= 0 && index < this._templates.Count - 1)
			{
				// For [A,B,C] with B at 1, Insert(3) gives [A,B,C,B] and RemoveAt(1) gives
				// [A,C,B]; the last item stays put.
				this._templates.Insert(index + 2, selectedTemplate);
				this._templates.RemoveAt(index);
			}

			this.Refresh();
		}

		private void select(HandbookTemplate handbookTemplate)
		{
			// With no selection the editor is cleared; either way its visibility is then matched
			// to the selection.
			if (handbookTemplate == null)
			{
				_editor.Text = string.Empty;
			}
			else
			{
				_editor.Text = handbookTemplate.Data;
			}
			updateEditorState();
		}

		private void _editor_TextChanged()
		{
			if (this.acTemplates.SelectedObjects == null)
			{
				return;
			}
			if (this.acTemplates.SelectedObjects.Length == 0)
			{
				return;
			}
			var sequence = (HandbookTemplateModel)this.acTemplates.SelectedObjects[0];
			var template = this.Templates.FirstOrDefault(x => x.ID ==sequence.ID);
			if (template == null)
			{
				return;
			}
			// Edits go straight into the template's Data, so Templates already carries them; with
			// no selection or no ID match the edit is not stored.
			template.Data = this._editor.Text;
		}

		private void Refresh()
		{
			// Captured first because the notification below replaces the wrappers the array
			// controller holds.
			var selected = this.SelectedTemplate;

			// Passes the current order, including any move just made, to RebuildSortPriority, then
			// replaces the list with SortTemplates' result.
			HandbookManager.RebuildSortPriority(this._templates);

            var sequence = HandbookManager.SortTemplates(this._templates).ToArray();
			this._templates.Clear();
			this._templates.AddRange(sequence);

			// Makes bound controls read TemplatesMacWrapper again and get fresh wrappers.
			this.WillChangeValue("templates");
			DidChangeValue("templates");

			// Reselects the earlier template at its new position; a removed one is not reselected.
			if (selected != null)
			{
				if (this._templates.Contains(selected))
				{
					int index = this._templates.IndexOf(selected);
					this.acTemplates.SelectionIndex = (nuint)index;
				}
			}
		}

		private void btnNew_Clicked(object sender, EventArgs e)
		{
			this.AddNewTemplate();
		}

		private void AddNewTemplate()
		{
            var name = Kernel.UIService.ShowTextFieldDialog(Properties.UIResources.FrmNewName_WizardTitle);

			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			var template = new HandbookTemplate
			{
				Name = name
			};
			this._templates.Add(template);

			this.Refresh();

			// Selects the last row and shows the editor.
			this.acTemplates.SelectionIndexes = new NSIndexSet((uint)_templates.Count - 1);
			this.updateEditorState();
		}

		private void btnDelete_Clicked(object sender, EventArgs e)
		{
			this.deleteTemplate();
		}

		private void deleteTemplate()
		{
			if (this.acTemplates.SelectedObjects == null)
			{
				return;
			}
			if (this.acTemplates.SelectedObjects.Length == 0)
			{
				return;
			}
			var sequence = (HandbookTemplateModel)this.acTemplates.SelectedObjects[0];
			var template = this.Templates.FirstOrDefault(x => x.ID == sequence.ID);
			if (template == null)
			{
                return;
			}

			// Nothing is removed unless the user confirms the warning naming the template.
			if(!Kernel.UIService.ShowConfirmationMessage(string.Format(Properties.MsgResources.AreYouSureYouWantToDelete, template.Name), false, System.Windows.Forms.MessageBoxIcon.Warning))
                return;

			var removed = this._templates.Remove(template);
			Refresh();
			this.updateEditorState();
		}

		private void btnEdit_Clicked(object sender, EventArgs e)
		{
			this.rename();
		}

		private void updateEditorState()
		{
			this.editorContainer.Hidden = this.acTemplates.SelectedObjects.Length == 0;
		}
	}
}
