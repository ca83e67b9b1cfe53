// The namespace VncKeyboard imports. Nothing in it is named by any caller, so it holds no type.
namespace PririLix.IronVnc.Core.Rfb
{
}
