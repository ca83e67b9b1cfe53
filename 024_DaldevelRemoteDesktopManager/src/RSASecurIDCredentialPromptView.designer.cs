using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	partial class RSASecurIDCredentialPromptView
	{
	}
}
