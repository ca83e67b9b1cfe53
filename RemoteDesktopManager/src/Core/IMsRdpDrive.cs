using System.Security.Permissions;

namespace Core
{
	/// <summary>
	/// IMsRdpDrive interface.
	/// 
	/// A COM interface that represents a drive on the terminal server.
	/// </summary>
	public interface IMsRdpDrive
	{
		/// <summary>
		/// Get the drive name.
		/// </summary>
		string Name { get; }
		/// <summary>
		/// Get / set the redirection state.
		/// true for redirected and false for not.
		/// </summary>
		bool RedirectionState { get; set; }
	}
}
