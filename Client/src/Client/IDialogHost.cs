using System;
using System.Windows.Forms;
#if __MAC__
using AppKit;
#endif

namespace Client
{
    public interface IDialogHost
    {
        event Action? DialogWillClose;
        Func<bool>? BeforeCancelClick { set; }
        Func<bool>? BeforeOKClick { set; }
        Func<bool>? BeforeOtherClick { set; }
        NSButton CancelButton { get; }
        NSButton OKButton { get; }
        NSButton OtherButton { get; }
        bool OtherButtonVisible { get; set; }

        void Close();
        void Close(DialogResult result);
    }
}
