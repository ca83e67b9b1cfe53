/*
 * A window contract that combines IDisposable and IFormMac with loading a file by name.
 */
using Daldevel.RemoteDesktopManager.Forms;
using System;

namespace Client
{
    public interface ITRPPlayerWindow : IDisposable, IFormMac
    {
        void LoadFile(string fileName);
    }
}
