using Client.Scaffolds;
using Foundation;
using System.CodeDom.Compiler;

namespace Client
{
	partial class ConnectionHomePageView
	{
	}
}
