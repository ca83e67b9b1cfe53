/*
 * Describes a type by an untyped value, a subtype string and its submodes.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	public interface ITypeDescriptor
	{
		object TypeValue { get; }

		string SubType { get; }

		string[] GetSubModes();
	}
}
