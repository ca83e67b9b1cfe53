/*
 * Contract for a disposable options form that reports whether a restart is needed.
 */
using System;
using AppKit;

namespace Daldevel.RemoteDesktopManager.Forms
{
	public interface IOptionForm : IFormMac, IDisposable
	{
		bool RestartRequired { get; }
	}
}
