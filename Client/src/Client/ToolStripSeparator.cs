/*
 * A tool strip menu item whose IsSeparatorItem is always true, so it stands for a divider in the
 * shared menu item model.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using static Daldevel.RemoteDesktopManager.Kernel;
using Foundation;
using Color = AppKit.NSColor;
using Image = AppKit.NSImage;
using MenuItem = AppKit.NSMenuItem;
using Timer = System.Timers.Timer;

namespace Client
{
	public class ToolStripSeparator : ToolStripMenuItem, IToolStripSeparator
	{
		public ToolStripSeparator() 
		{
			
		}

		public ToolStripSeparator(IntPtr handle) : base(handle)
		{

		}


		public override bool IsSeparatorItem => true;

		/// <summary>
		/// Clone builds a fresh separator instead of copying state from this instance, since the
		/// separator carries nothing beyond its type.
		/// </summary>
		public override object Clone()
		{
			return new ToolStripSeparator();
		}
	}
}
