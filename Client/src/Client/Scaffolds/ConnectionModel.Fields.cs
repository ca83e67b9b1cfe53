namespace Client.Scaffolds
{
	public partial class ConnectionModel
	{
		// The pieces of this class name some fields under a second (hashed) name; these join each name to its field.

		/// <summary>The wrapped entry: the same object as _connection.</summary>
		private Daldevel.RemoteDesktopManager.Business.Connection c776a41b8682456bb5342249892ced939 { get => _connection; set => _connection = value; }

		private WebDavConnectionModel cd4ea7b92cddafd32e935b9ac372d9f24 { get => _webDavModel; set => _webDavModel = value; }

		private XenServerConnectionModel c2005709d47f9d95698af02f6b8593f89 { get => _xenServerModel; set => _xenServerModel = value; }

		/// <summary>The security groups offered to the entry (InitializeSecurityGroupList).</summary>
		private List c5319e2d477dd20f7b39e7ca4272da852 { get => _choiceList; set => _choiceList = value; }
	}
}
