namespace Client.Scaffolds
{
	/// <summary>
	/// The Cocoa keys the scaffold models export, by model: the names in their Export attributes.
	/// </summary>
	internal static class Esapi
	{
		internal static class UserService
		{
			public const string Email = "email";
			public const string Name = "name";
			public const string Type = "type";
			public const string Url = "url";
			public const string Version = "version";
		}
	}
}
