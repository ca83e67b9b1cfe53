// WhatsNewManager.FrmWhatsNewContainer, moved whole from WhatsNewManager.2.cs: the GTK front end's container of the
// what's-new view (a Linux form container); nothing reads it, and the macOS build, which holds no such container, leaves it out.
using Client.Interfaces;

namespace Client.Managers;

public static partial class WhatsNewManager
{
    public static IFormConnectionContainerLinux FrmWhatsNewContainer { get; set; }
}
