namespace Client.Images
{
	/// <summary>
	/// Names of the standard action-bar images (the names the other version of the templates view
	/// loads).
	/// </summary>
	public static class ImageResourcesStd
	{
		public const string iAdd = "plus";
		public const string iRemove = "delete";
		public const string iSettings = "edit";
	}
}
