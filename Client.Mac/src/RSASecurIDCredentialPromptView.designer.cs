using CoreGraphics;
using Foundation;
using ObjCRuntime;
using SpinnerImages;

namespace Daldevel.RemoteDesktopManager
{
	partial class RSASecurIDCredentialPromptView
	{
	}
}
