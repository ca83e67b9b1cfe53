/*
 * Enums for split view toolbar visibility, toolbar edge and divider orientation.
 */
namespace Client.Controls
{
	public enum RDMSplitViewToolbarVisibility
	{
		Hidden,
		Visible
	}

	public enum RDMSplitViewDividerOrientation
	{
		Vertical,
		Horizontal
	}

	public enum RDMSplitViewToolbarEdge
	{
		Undefined,
		Bottom,
		Top
	}
}
