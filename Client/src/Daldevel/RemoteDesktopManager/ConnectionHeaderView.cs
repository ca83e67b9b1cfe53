/*
 * Paints a header strip by filling the dirty area with the default background color through the
 * current Core Graphics context, then stroking a separator line across the view's full width at y
 * = 0. Both constructors only pass through to the base view, for creation from a native handle or
 * from a nib.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using Client;
using Core.Interface;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Forms;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionHeaderView")]
	public class ConnectionHeaderView : BaseView
	{
		public ConnectionHeaderView(IntPtr handle)
			: base(handle)
		{

		}

		[Export("initWithCoder:")]
		public ConnectionHeaderView(NSCoder coder) : base(coder)
		{
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			using (var context = AppKit.NSGraphicsContext.CurrentContext.GetCGContext())
			{
				context.SetFillColor(ColorConstants.DefaultBackground.CGColor);
				context.FillRect(dirtyRect);
			}


			ColorConstants.Separator.SetStroke();
			// A line width of 0 asks AppKit for the thinnest line the device can draw.
			NSBezierPath.DefaultLineWidth = 0;
			NSBezierPath.StrokeLine(new CGPoint(Bounds.X, 0), new CGPoint(Bounds.X + Bounds.Width, 0));
		}
	}
}
