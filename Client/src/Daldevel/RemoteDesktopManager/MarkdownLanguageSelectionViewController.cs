/*
 * Lets the user choose the value stored in MarkdownDefaultEmbeddedLanguage from the languages
 * MarkdownHelper supplies. ViewDidLoad publishes that list and preselects the stored value, and
 * the choice lives in SelectionIndexes, which bound controls read and write through key-value
 * coding. Clicking OK saves the first selected language to the options before the base handling
 * runs.
 */
using System;
using AppKit;
using CoreData;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register("MarkdownLanguageSelectionViewController")]
	public class MarkdownLanguageSelectionViewController : BaseViewController
	{
		public MarkdownLanguageSelectionViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public MarkdownLanguageSelectionViewController(NSCoder coder) : base(coder) { }

		public MarkdownLanguageSelectionViewController() : base("MarkdownLanguageSelectionView", NSBundle.MainBundle) { }

		public MarkdownLanguageSelectionView View => (MarkdownLanguageSelectionView)base.View;

		[Export("selectionIndexes")]
		public NSIndexSet SelectionIndexes
		{
			get => _selectionIndexes;
			// The will/did-change pair lets bound controls see the new selection.
			set
			{
				WillChangeValue("selectionIndexes");
				_selectionIndexes = value;
				DidChangeValue("selectionIndexes");
			}
		}

		[Export("supportedLanguages")]
		private string[] supportedLanguages
		{
			get => _supportedLanguages;
			set
			{
				WillChangeValue("supportedLanguages");
				_supportedLanguages = value;
				DidChangeValue("supportedLanguages");
			}
		}

		/// <summary>
		/// Only the first selected index counts; null when nothing is selected.
		/// </summary>
		public string SelectedLanguage => this._selectionIndexes == null || this._selectionIndexes.Count == 0 ? null : this._supportedLanguages[this._selectionIndexes.FirstIndex];

		public override bool OnBeforeOKClick()
		{
			// Saved before the base call, so an empty selection stores null.
			OptionManager.OptionExtension.MarkdownDefaultEmbeddedLanguage = SelectedLanguage;
			return base.OnBeforeOKClick();
		}

		public override void ViewDidLoad()
		{
			// Set through the property so the change notification reaches the bound list.
			supportedLanguages = MarkdownHelper.MarkdownSupportedLanguages;

			this.headerView.Title = Properties.UIResources.FrmMarkdownLanguageSelection_WizardTitle;
			this.headerView.Image = ImageResources.RibbonEmbeddedLarge;

			if (!string.IsNullOrEmpty(OptionManager.OptionExtension.MarkdownDefaultEmbeddedLanguage))
			{
				this.SelectionIndexes = new NSIndexSet(Array.IndexOf(this._supportedLanguages, OptionManager.OptionExtension.MarkdownDefaultEmbeddedLanguage));
			}
		}

		[Outlet]
		private HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

		private string[] _supportedLanguages;
		private NSIndexSet _selectionIndexes;
	}
}
