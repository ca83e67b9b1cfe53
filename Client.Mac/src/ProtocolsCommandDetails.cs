using System.Linq;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// What the file view keeps about a command it sent to the protocol client, by command id: the
	/// node(s) it concerns, its target and sources, and what to do when it completes.
	/// </summary>
	public class ProtocolsCommandDetails
	{
		public enum CommandType
		{
			none,
			list,
			init,
			createFolder,
			newDir,
			Copyto
		}

		/// <summary>The first listing of a connection: it makes the root node for this path.</summary>
		public ProtocolsCommandDetails(string path)
		{
			NextCommand = CommandType.init;
			Target = path;
		}

		public ProtocolsCommandDetails(FtpNode node, CommandType nextCommand, string target, string[] sources, bool download)
		{
			Node = node;
			Nodes = node == null ? new FtpNode[0] : new[] { node };
			NextCommand = nextCommand;
			Target = target;
			Sources = sources ?? new string[0];
			Download = download;
		}

		/// <summary>A transfer with no node: a TFTP download to a local folder or upload of local files.</summary>
		public ProtocolsCommandDetails(CommandType nextCommand, string target, string[] sources, bool download)
			: this((FtpNode)null, nextCommand, target, sources, download)
		{
		}

		/// <summary>A download: the local folder it goes to is refreshed when it completes.</summary>
		public ProtocolsCommandDetails(PathNode localNode, CommandType nextCommand, string target, string[] sources, bool download)
			: this((FtpNode)null, nextCommand, target, sources, download)
		{
			LocalNode = localNode;
		}

		public ProtocolsCommandDetails(FtpNode[] nodes, CommandType nextCommand, string target, string[] sources, bool download)
			: this(nodes?.FirstOrDefault(), nextCommand, target, sources, download)
		{
			Nodes = nodes ?? new FtpNode[0];
		}

		public bool Download { get; }

		public PathNode LocalNode { get; }

		public CommandType NextCommand { get; }

		public FtpNode Node { get; }

		public FtpNode[] Nodes { get; }

		public string[] Sources { get; } = new string[0];

		public string Target { get; }
	}
}
