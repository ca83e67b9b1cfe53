using CoreGraphics;
using Foundation;
using ObjCRuntime;
using SpinnerImages;
using Resources;

namespace Daldevel.RemoteDesktopManager
{
	partial class RSASecurIDCredentialPromptView
	{
	}
}
