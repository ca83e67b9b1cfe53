/*
 * Edits one syntax-highlighting rule in a sheet through a bindable wrapper model. AwakeFromNib
 * wraps the item passed in, OK is refused when the keyword has nothing but whitespace and
 * semicolons, and turning on regex mode clears the case-sensitive and whole-word options.
 */
using System;
using System.Text.RegularExpressions;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.Javascript.Business.Options;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SyntaxHighlightingViewController")]
	public class SyntaxHighlightingViewController : BaseViewController
	{
		SyntaxHighlightingItemModel _model;

		public SyntaxHighlightingViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SyntaxHighlightingViewController (NSCoder coder) : base (coder)
		{
		}

		public SyntaxHighlightingViewController(SyntaxHighlightingItem item) : base($"{nameof(SyntaxHighlightingViewController)}", NSBundle.MainBundle)
		{
			Item = item;
		}	

		[Outlet]
		HeaderView hvHeader { get; set; }

		void UnInitializeControls()
		{
			if (this.hvHeader != null)
			{
				this.hvHeader.Dispose();
				this.hvHeader = null;
			}
		}

		public SyntaxHighlightingItem Item { get; private set; }

		public new SyntaxHighlightingView View => (SyntaxHighlightingView)base.View;

		/// <summary>
		/// Exported as "model" so key-value bindings can reach it; the will/did-change calls tell
		/// observers the whole model was replaced.
		/// </summary>
		[Export("model")] SyntaxHighlightingItemModel Model
		{
			get { return _model; }
			set { this.WillChangeValue("model"); _model = value; this.DidChangeValue("model"); }
		}
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			hvHeader.Title = UIResources.gbSyntaxHighlighting;
			hvHeader.Image = Managers.ImageResources.DashboardCreatePlayListLarge;
			Model = new SyntaxHighlightingItemModel(this.Item);

			ObservingHandler.StartObserving(Model, nameof(Model.IsRegex), NSKeyValueObservingOptions.New,
				ManageRegexOptions);
		
		}

		public override bool OnBeforeOKClick()
		{
			if ( !base.OnBeforeOKClick () )
				return false;

			// Strips whitespace and semicolons first, so " ; ;" becomes empty and is rejected,
			// while "a;" leaves "a" and passes.
			if (String.IsNullOrEmpty(Regex.Replace(this.Model.Keyword, @"[\s;]", string.Empty)))
			{
				MessageBox.ShowInfo(MsgResources.AtLeastOneKeywordIsRequired);
				return false;
			}

			return true;
		}

		void ManageRegexOptions (string fieldName, NSObject o, NSDictionary change)
		{
			// Only turning regex on clears the two options; turning it off does not restore their
			// earlier values.
			if (Model.IsRegex)
			{
				this.Model.IsCaseSensitive = false;
				this.Model.IsCompleteWord = false;
			}
		}
	}
}
