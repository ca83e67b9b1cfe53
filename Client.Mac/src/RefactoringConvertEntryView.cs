/*
 * Hosts the convert-entry step's content and only forwards native-handle and nib-decoding
 * construction to BaseView.
 */
using System;
using Foundation;
using System.CodeDom.Compiler;
using Core.Graphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RefactoringConvertEntryView")]
	public partial class RefactoringConvertEntryView : BaseView
	{
		public RefactoringConvertEntryView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RefactoringConvertEntryView (NSCoder coder) : base (coder)
		{
		}
	}
}
