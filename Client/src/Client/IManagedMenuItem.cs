using AppKit;

namespace Client
{
	/// <summary>
	/// What a menu manager reads from any menu item it manages: the name it is found and registered
	/// under (shortcuts, validation), and the key equivalent it is given. IToolStripMenuItem
	/// redeclares the read-only members with setters.
	/// </summary>
	public interface IManagedMenuItem
	{
		string Name { get; set; }

		bool Alternate { get; }

		bool CanLock { get; }

		string KeyEquivalent { get; }

		NSEventModifierMask KeyEquivalentModifierMask { get; }
	}
}
