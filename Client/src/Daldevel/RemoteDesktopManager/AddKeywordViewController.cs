/*
 * Runs the keyword picker: it merges the edited connection's keyword string, the data source's
 * default tags and, unless editing a data source, each connection's keywords into the Keywords
 * list shown through an array controller. Words from the passed string start selected and the rest
 * unselected. Deduplication by exact text lets the first source to add a word decide its state.
 * Searching and quick-adding both end in DoFilterClientList, which replaces the controller's
 * content. ConnectionMoreInformationViewController reads Keywords after the sheet closes.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AddKeywordViewController")]
	public class AddKeywordViewController : BaseViewController
	{
		#region  Internal classes

		/// <summary>
		/// The table binds to the exported text and selected keys, which is why each row item
		/// derives from NSObject.
		/// </summary>
		public class Keyword : NSObject
		{
			private bool selected;
			private string text;

			public Keyword(string text, bool selected)
			{
				this.text = text;
				this.Selected = selected;
			}

			[Export("text")]
			public string Text
			{
				get
				{
					return this.text;
				}
			}

			[Export("selected")]
			public bool Selected
			{
				get
				{
					return this.selected;
				}
				private set
				{
					// Notifies key-value observers, such as the table's bindings, that selected
					// changed.
					this.WillChangeValue("selected");
					this.selected = value;
					this.DidChangeValue("selected");
				}
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// A token is either a double-quoted run with at least one character inside or a run of
		/// non-space characters; for a "b c" d the matches are a, "b c" and d, and callers strip
		/// the quotes to get a, b c and d.
		/// </summary>
		const string regexpSplitKeywords = "[\\\"].+?[\\\"]|[^ ]+";

		[Outlet]
		HeaderView hvHeader { get; set; }

		[Outlet]
		NSArrayController keywordsArrayController { get; set; }

		[Outlet]
		NSTableView tvKeyword { get; set; }

		[Outlet]
		NSTextField txtAddWord { get; set; }

		#endregion

		#region Constructors

		public AddKeywordViewController (nint handle) : base (handle)
        {
        }
        
        [Export ("initWithCoder:")]
		public AddKeywordViewController (NSCoder coder) : base (coder)
        {
		}

		/// <summary>
		/// Only this constructor fills Keywords and keywordList, both of which AwakeFromNib reads.
		/// </summary>
		public AddKeywordViewController(string keywordList, bool isDataSource = false) : base("AddKeywordViewController", NSBundle.MainBundle)
		{
			Keywords = new List<Keyword>();

			this.keywordList = StringUtils.NullToEmpty(keywordList);
			this.isDataSource = isDataSource;
		}

		#endregion

		#region Properties

		public List<Keyword> Keywords { get; set; }

        public new AddKeywordView View
        {
            get { return (AddKeywordView)base.View; }
        }

		[Export ("searchResult")]
		string SearchResult { 
			get { return searchResult; } 
			set { 
				WillChangeValue ("searchResult");
				searchResult = value; 
				DidChangeValue ("searchResult");
				DoFilterClientList();
			} 
		}

		#endregion

		#region Actions
		[Action ("butQuickAdd_Click:")]
		void Click_butQuickAdd(NSObject sender)
		{
			// Any space rejects the entry with an error and leaves the typed text in the box.
			if (txtAddWord.StringValue.Contains(" "))
			{
				Kernel.UIService.ShowErrorMessage(string.Format(UIResources.FrmEditKeywork_MsgErrorSpaceNotAllowed, " "), false);
				return;
			}
			var keyword = new Keyword(txtAddWord.StringValue, true);

			// Exact, case-sensitive test; a duplicate shows an error and clears the box. An empty
			// box matches nothing, since the parsers never add empty text, and then fails the
			// empty check, so nothing is added.
			if(Keywords.Any(w => w.Text == keyword.Text))
			{
				Kernel.UIService.ShowErrorMessage(string.Format(UIResources.FrmAddKeyword_ExistKeyword, keyword.Text), false);
				txtAddWord.StringValue = string.Empty;
			}
			else if (txtAddWord.StringValue != string.Empty)
			{
				Keywords.Add(keyword);
				tvKeyword.ReloadData();
				txtAddWord.StringValue = string.Empty;
			}
			// Resetting the controller's content is how a new item reaches the table under the
			// current search.
			DoFilterClientList();
		}

		#endregion
		#region Superclass Overrides

		private string searchResult;
		readonly string keywordList;
		readonly bool isDataSource;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();

			hvHeader.NSImage = ImageResources.RibbonOptionsLarge.ToNSImage();
			hvHeader.Title = UIResources.FrmSelectKeyword_WizardTitle;


            // The connection's own words are added first and selected, so a word also found among
            // default tags or other connections stays selected.
            var keywords = from Match word in Regex.Matches(keywordList, regexpSplitKeywords) select word.Value.Replace("\"", string.Empty);

            foreach (var keyword in keywords.ToList())
            {
                // A quoted single space becomes " " after quote removal and a bare pair of quotes
                // becomes empty; both are skipped.
                if (keyword != " " && keyword != string.Empty && Keywords.FirstOrDefault(w => w.Text == keyword) == null)
                {
                    Keywords.Add(new Keyword(keyword, true));
                }
            }

            var customKeywords = string.Empty;

			// The settings hold the tags as a list; they are joined in the keyword-list form the parser
			// reads, a tag with spaces in quotes.
			customKeywords = string.Join(" ", (ConnectionManager.DataSourceSettings.DefaultTags ?? Array.Empty<string>()).Select(tag => tag.Contains(' ') ? "\"" + tag + "\"" : tag));
			ParseKeywordsForTagList(customKeywords);

			// For a data source only the default tags are offered, not the connections' keywords.
			if (!isDataSource)
			{
				foreach (var connection in ConnectionManager.Connections)
				{
					customKeywords = connection.MetaInformation.Keywords;
					ParseKeywordsForTagList(customKeywords);
				}
			}

			keywordsArrayController.Content = NSArray.FromNSObjects(Keywords.ToArray());
		}

		/// <summary>
		/// Same split and filters as for the connection's own words, but new entries start
		/// unselected and existing ones keep their state.
		/// </summary>
		private void ParseKeywordsForTagList(string tagList)
		{
            var matchKeywordList = Regex.Matches(tagList, regexpSplitKeywords);
            var splitKeywordList = (from Match item in matchKeywordList select item.Value.Replace("\"", string.Empty)).ToArray();
			for (int i = 0; i < splitKeywordList.Length; i++)
			{
				var keyword = splitKeywordList[i];

				if (keyword != " " && keyword != string.Empty && Keywords.FirstOrDefault(w => w.Text == keyword) == null)
				{
					Keywords.Add(new Keyword(keyword, false));
				}
			}
		}

		void DoFilterClientList()
		{
			List<Keyword> allowedList;

			// A null or empty search shows all of Keywords; searching ser keeps Server and user.
			if (!string.IsNullOrEmpty(SearchResult))
			{
				allowedList = new List<Keyword>();
                foreach (var tag in Keywords)
                {
                    // The match is a case-insensitive substring test. Filtered rows are the
                    // items held in Keywords, so their selected state is kept.
                    if (tag.Text.ToUpper().Contains(SearchResult.ToUpper()))
						allowedList.Add(tag);
				}
			}
			else
				allowedList = Keywords;
			keywordsArrayController.Content = NSArray.FromNSObjects(allowedList.ToArray());
		}

		/// <summary>
		/// Disposes each connected outlet and clears it, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}

			if (tvKeyword != null) {
				tvKeyword.Dispose ();
				tvKeyword = null;
			}

			if (txtAddWord != null) {
				txtAddWord.Dispose ();
				txtAddWord = null;
			}

			if (keywordsArrayController != null) {
				keywordsArrayController.Dispose ();
				keywordsArrayController = null;
			}
		}
		#endregion
	}
}
