namespace Client.Controls
{
	/// <summary>
	/// How a ribbon item is shown. RibbonPageGroup lays out the five button styles; the other names
	/// are the ones the decorators pass, each standing for the button style it is drawn with.
	/// </summary>
	public enum RibbonItemStyles
	{
		LargeButton,
		SmallText,
		SmallCheckText,
		CheckButton,
		SplitButton,
		Default = LargeButton,
		Large = LargeButton,
		SmallWithText = SmallText,
		SmallWithoutText = SmallText,
		SimplifedSmall = SmallText,
		SimplifedAndList = SmallText
	}
}
