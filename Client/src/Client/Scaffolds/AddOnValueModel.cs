using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Localizations;

namespace Client.Scaffolds
{
	/// <summary>
	/// A choice of an application list whose entries may be add-ons: the enum value with the add-on's id (the
	/// entry's ApplicationSubType; empty for a built-in application).
	/// </summary>
	public class AddOnValueModel : EnumValueModel
	{
		public AddOnValueModel(Type enumType, string name, string text, string id) : base(new EnumValue(enumType, name, text))
		{
			Id = id ?? string.Empty;
		}

		[Export("id")]
		public string Id { get; }
	}
}
