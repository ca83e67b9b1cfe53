namespace AppKit
{
	/// <summary>
	/// The names of AppKit's bindings, on the types that offer them.
	/// </summary>
	public static class BindingKeys
	{
		extension(NSObject)
		{
			public static string ValueBinding => "value";

			public static string ValueNotification => "value";

			public static string EnabledBinding => "enabled";

			public static string HiddenBinding => "hidden";

			public static string StringValueBinding => "stringValue";

			public static string TitleBinding => "title";

			public static string ImageBinding => "image";

			public static string ContentBinding => "content";

			public static string ContentValuesBinding => "contentValues";

			public static string ContentObjectsBinding => "contentObjects";

			public static string SelectedIndexBinding => "selectedIndex";

			public static string SelectionIndexesBinding => "selectionIndexes";
		}
	}
}
