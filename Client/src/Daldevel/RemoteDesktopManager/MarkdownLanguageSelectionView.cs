/*
 * Registers a BaseView subclass under the native name MarkdownLanguageSelectionView, the view type
 * the language selection controller casts to; it adds no behaviour and releases no outlets.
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
	[Register("MarkdownLanguageSelectionView")]
	public class MarkdownLanguageSelectionView : BaseView
	{
		public MarkdownLanguageSelectionView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public MarkdownLanguageSelectionView(NSCoder coder) : base(coder) { }

		void ReleaseDesignerOutlets()
		{
		}
	}
}
