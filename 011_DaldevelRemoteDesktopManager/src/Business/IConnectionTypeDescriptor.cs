using Daldevel.RemoteDesktopManager.Business.Helpers;
using Newtonsoft.Json;
using Daldevel.Core.Graphics;
namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Describes a connection type together with its sub-types, images and where its client
	/// software can be installed.
	/// </summary>
	public interface IConnectionTypeDescriptor : ITypeDescriptor
	{
		IImage DefaultSmallImage { get; }

		IImage DefaultLargeImage { get; }

		string ConnectionTypeName { get; }

		string Name { get; }

		string[] ConnectionSubTypeValues { get; }

		string TypeID { get; }
		
		InstallationPathInfo[] InstallationPathInfos { get; }

		bool IsSupported { get; }

		bool IsSystem { get; }
		string[] Keywords { get; }

		void CultureChanged();

		IImage GetSmallImage(string connectionSubType);

		IImage GetLargeImage(string connectionSubType);

		/// <summary>
		/// Matches on the connection type value and sub-type pair, so both must be passed.
		/// </summary>
		bool IsOfType(object connectionType, string connectionSubType);

	}
}
