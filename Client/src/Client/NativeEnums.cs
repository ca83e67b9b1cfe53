/*
 * Enums mirroring native AppKit table view styles and Open Directory node types, keeping their
 * numeric values.
 */
namespace Client
{
	public enum NSTableViewStyle : long
	{
		Automatic = 0,
		FullWidth = 1,
		Inset = 2,
		SourceList = 3,
		Plain = 4
	}

	public enum ODNodeType
	{
		kODNodeTypeAuthentication = 8705,
		kODNodeTypeContacts = 8708,
		kODNodeTypeNetwork = 8709,
		kODNodeTypeLocalNodes = 8704,
		kODNodeTypeConfigure = 8706
	}
}
