using System;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Marks the editor page (a BaseConnectionViewController) made for one kind of entry.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class ViewForConnectionTypeAttribute : Attribute
	{
		public ViewForConnectionTypeAttribute(ConnectionType connectionType)
		{
			ConnectionType = connectionType;
		}

		public ConnectionType ConnectionType { get; }
	}
}
