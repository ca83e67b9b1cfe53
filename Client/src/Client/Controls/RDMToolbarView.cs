namespace Client.Controls
{
	/// <summary>
	/// Left is the zero value, so items with no alignment set are treated as Left.
	/// </summary>
	public enum RDMToolbarItemAlign
	{
		Left,
		Right
	}

	public enum RDMToolbarButtonImageTemplate
	{
		Plain,
		Add,
		Remove,
		QuickLook,
		Action,
		Share,
		IconView,
		ListView,
		LockLocked,
		LockUnlocked,
		GoRight,
		GoLeft,
		StopProgress,
		Refresh,
		// No template image in this tree: these buttons show their tooltip and no image.
		Search,
		PinActive,
		ToolbarBuildingLarge
	}

	public enum RDMToolbarContentAlign
	{
		ItemDirected,
		Centered
	}
}
