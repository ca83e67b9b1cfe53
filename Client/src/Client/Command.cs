/*
 * Pairs an event handler with a tool strip menu item container, as a plain holder with two
 * read-write properties and no logic of its own.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Commands;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Managers;
using ObjCRuntime;

namespace Client
{
	public class Command
	{
		private EventHandler _handler;
		private IToolStripMenuItemContainer _target;
		
		public EventHandler Handler
		{
			get { return _handler; }
			set { _handler = value; }
		}
		
		public IToolStripMenuItemContainer Target
		{
			get { return _target; }
			set { _target = value; }
		}
		
		
	}
}
