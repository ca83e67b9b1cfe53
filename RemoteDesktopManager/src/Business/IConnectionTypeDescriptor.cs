using Daldevel.RemoteDesktopManager.Business.Helpers;
using Newtonsoft.Json;
using Core.Graphics;
namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Describes a connection type together with its sub-types, images and where its client
	/// software can be installed.
	/// </summary>
	public interface IConnectionTypeDescriptor : ITypeDescriptor
	{
		Drawing.Image DefaultSmallImage { get; }

		Drawing.Image DefaultLargeImage { get; }

		string ConnectionTypeName { get; }

		string Name { get; }

		string[] ConnectionSubTypeValues { get; }

		string TypeID { get; }
		
		InstallationPathInfo[] InstallationPathInfos { get; }

		bool IsSupported { get; }

		/// <summary>
		/// A kind no longer offered; only its name, type value and icon are kept.
		/// </summary>
		bool IsRemoved => false;

		/// <summary>
		/// The palette its images are drawn in (the descriptors' own, else none).
		/// </summary>
		Managers.ImagePaletteType ImagePaletteType => Managers.ImagePaletteType.None;

		bool IsSystem { get; }
		string[] Keywords { get; }

		void CultureChanged();

		Drawing.Image GetSmallImage(string connectionSubType);

		Drawing.Image GetLargeImage(string connectionSubType);

		/// <summary>
		/// The image of the type itself, with no subtype.
		/// </summary>
		Drawing.Image GetLargeImage() => GetLargeImage(null);

		/// <summary>
		/// Matches on the connection type value and sub-type pair, so both must be passed.
		/// </summary>
		bool IsOfType(object connectionType, string connectionSubType);

	}
}
