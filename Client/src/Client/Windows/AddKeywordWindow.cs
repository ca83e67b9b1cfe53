/*
 * Lets the user tick keywords in a searchable list and add new ones, then returns the ticked ones
 * as strings. Each store row holds the enabled flag, the display text and the Keyword object
 * itself. A filter model over the store shows the rows whose value contains the search text,
 * ignoring case. A toggle is mapped through the filter to the store row, new keywords are appended
 * to the store, and SelectedKeywords walks the whole store, so ticked rows hidden by the search
 * still count.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
	public class AddKeywordWindow : BaseModalDialog
	{
		// ReSharper disable once InconsistentNaming
		private const int MODEL_COLUMN_SELECTED = 0;
		// ReSharper disable once InconsistentNaming
		private const int MODEL_COLUMN_VALUE = 1;
		// ReSharper disable once InconsistentNaming
		private const int MODEL_COLUMN_KEYWORD = 2;

		[Builder.Object] private readonly SearchEntry txtSearch = null;
		[Builder.Object] private readonly TreeView treeKeywords = null;
		[Builder.Object] private readonly ListStore storeKeywords = null;
		[Builder.Object] private readonly TreeModelFilter filterKeywords = null;
		[Builder.Object] private readonly Entry txtKeyword = null;

		public AddKeywordWindow(IList<Keyword> keywords) : this(keywords, BuilderHelper.CreateBuilder())
		{
		}

		private AddKeywordWindow(IList<Keyword> keywords, Builder builder) : base(builder.GetRawOwnedObject("AddKeywordWindow"))
		{
			builder.Autoconnect((object)this);
			BuilderHelper.Translate(this);

			// A row is visible only when its Keyword value contains the search text after both are
			// upper-cased; for example "sql" shows "MySQL". A row with no Keyword or no value
			// yields null, which is not true, so the row is hidden.
			filterKeywords.VisibleFunc = (model, iter) => true == (model.GetValue(iter, AddKeywordWindow.MODEL_COLUMN_KEYWORD) as Keyword)?.Value?.ToUpper().Contains(txtSearch.Text.ToUpper());

			foreach (Keyword keyword in keywords)
			{
				// The tick state starts from each keyword's Enabled flag.
				storeKeywords.AppendValues(keyword.Enabled, keyword.Value, keyword);
			}
		}

		/// <summary>
		/// Builds a new list on each read, in store order, holding the ticked keywords; values that
		/// contain a space are quoted by EnsureQuotes.
		/// </summary>
		public List<string> SelectedKeywords {
			get {
				List<string> list = new List<string>();
				storeKeywords.Foreach((model, a, iter) =>
				{
					if (((bool) model.GetValue(iter, AddKeywordWindow.MODEL_COLUMN_SELECTED)))
						list.Add(EnsureQuotes((model.GetValue(iter, AddKeywordWindow.MODEL_COLUMN_KEYWORD) as Keyword)?.Value));
					return false;
				});
				return list;
			}
		}

		/// <summary>
		/// For example, my tag becomes "my tag", while a value that is already quoted or has no
		/// space is returned unchanged.
		/// </summary>
		private static string EnsureQuotes(string tag)
		{
			// If the string has a whitespace, make sure we have quotes at the start and end of the word.
			if (!tag.Contains(" ") || tag.StartsWith("\"", StringComparison.Ordinal) && tag.EndsWith("\"", StringComparison.Ordinal))
				return tag;
			return "\"" + tag + "\"";
		}

		/// <summary>
		/// Foreach stops as soon as the callback returns true, so the scan ends at the first
		/// case-insensitive match and exists stays true.
		/// </summary>
		private bool IsKeywordPresent(string keyword)
		{
			var exists = false;
			storeKeywords.Foreach((model, a, iter) =>
			{
				if (!(model.GetValue(iter, 2) is Keyword data))
					return false;
				return exists = string.Equals(data.Value, keyword, StringComparison.CurrentCultureIgnoreCase);
			});
			return exists;
		}

		private void OnAddKeyword(object sender, EventArgs args)
		{
			if (string.IsNullOrWhiteSpace(txtKeyword.Text))
				return;

			// A quote character would clash with the quotes that EnsureQuotes adds around
			// multi-word keywords.
			if (txtKeyword.Text.Contains("\""))
			{
				UIManager.ShowErrorMessage(string.Format(MsgResources.TheXCharacterIsNotSupported, "\""));
				return;
			}
			
			if (IsKeywordPresent(txtKeyword.Text))
			{
				UIManager.ShowErrorMessage(MsgResources.TheKeywordIsAlreadyPresentInTheList);
				return;
			}
			
			// New keywords start ticked. Clearing the entry and refiltering lets the new row show
			// if it matches the current search.
			Keyword keyword = new Keyword(txtKeyword.Text, true);
			storeKeywords.AppendValues(keyword.Enabled, keyword.Value, keyword);
			txtKeyword.Text = string.Empty;
			filterKeywords.Refilter();
		}

		private void OnSearchChange(object sender, EventArgs args)
		{
			filterKeywords.Refilter();
		}

		private void OnToggle(object sender, ToggledArgs args)
		{
			// The toggle path refers to the filtered view and is converted to the store row, and the
			// Keyword object is updated along with the column so both agree.
			if (!filterKeywords.GetIterFromString(out TreeIter filterIter, args.Path))
				return;
			TreeIter iter = filterKeywords.ConvertIterToChildIter(filterIter);
			if (!(storeKeywords.GetValue(iter, 2) is Keyword data))
				return;
			data.Enabled = !data.Enabled;
			// Keeps column 0 in step with the object, so SelectedKeywords, which reads that
			// column, sees the change.
			storeKeywords.SetValue(iter, 0, data.Enabled);
		}
	}
}
