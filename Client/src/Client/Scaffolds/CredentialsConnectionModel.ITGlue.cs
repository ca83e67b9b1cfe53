using System;
using System.Linq;
using Foundation;

namespace Client.Scaffolds;

public partial class CredentialsConnectionModel
{
	/// <summary>
	/// The entry's IT Glue region, as one of the region values; an unknown value stores the first region.
	/// </summary>
	[Export("itGlueRegion")]
	public EnumValueModel ITGlueRegion
	{
		get => UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.ITGlueRegion>().ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)CredentialsConnection.ITGlueRegion);
		set
		{
			WillChangeValue("itGlueRegion");
			CredentialsConnection.ITGlueRegion = value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.ITGlueRegion), value.Value)
				? default
				: (Daldevel.RemoteDesktopManager.ITGlueRegion)value.Value;
			DidChangeValue("itGlueRegion");
		}
	}
}
