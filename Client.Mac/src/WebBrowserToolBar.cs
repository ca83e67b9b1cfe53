/*
 * Holds the state of a web browser toolbar: its controller, its favicon and its URL. The favicon
 * falls back to a default web icon whenever none has been set, so setting it to null brings back
 * the default.
 */
using Core.Graphics;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("WebBrowserToolBar")]
    public class WebBrowserToolBar : NSObject
    {
        private IImage _favicon;
        private string _url;
        private IWebBrowserToolbarController _controller;

        public IWebBrowserToolbarController Controller
        {
            get => _controller;
            set => _controller = value;
        }

        public IImage Favicon
        {
            get => _favicon == null ? ImageResources.DataEntryWebSmall : _favicon;
            set => _favicon = value;
        }

        public string Url
        {
            get => _url;
            set => _url = value;
        }

        public void ExecuteTypingMacro()
        {
            // Controller must be set before this is called; otherwise the call throws a
            // NullReferenceException.
            Controller.ExecuteTypingMacro();
        }

        public void StartProgressRoller()
        {

        }
    }
}
