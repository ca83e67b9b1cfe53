using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Defines a custom folder mirroring content not directly defined by GroupInfo classes.
	/// </summary>
	public interface ICustomConnectionFolder
	{
		/// <summary>
		/// Holds the IDs of the mirrored items; CreateFromPayload takes one of these IDs.
		/// </summary>
		string[] IDs { get; set; }
		string Name { get; set; }

		void Add(Connection connection);
		void Remove(Connection connection);
		/// <summary>
		/// Builds a Connection for an item this folder mirrors, from its ID.
		/// </summary>
		Connection CreateFromPayload(string id);
	}
}
