/*
 * Hosts the template-selection step's content and only forwards native-handle and nib-decoding
 * construction to BaseView.
 */
using System;
using Foundation;
using System.CodeDom.Compiler;
using Client;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RefactoringSelectTemplateView")]
	public partial class RefactoringSelectTemplateView : BaseView
	{
		public RefactoringSelectTemplateView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RefactoringSelectTemplateView (NSCoder coder) : base (coder)
		{
		}
	}
}
