/*
 * Holds the browser toolbar's current address and favicon and forwards the typing-macro request to
 * its controller. When no favicon has been set, Favicon falls back to the small default web image.
 * ExecuteTypingMacro needs Controller assigned first, because _controller is dereferenced without
 * a check.
 */
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Frames.Embedded;
using Daldevel.RemoteDesktopManager.Managers;
using System.Xml.Serialization;
using CoreImage;
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager
{
    [Register("WebBrowserToolBar")]
    public class WebBrowserToolBar : NSObject
    {
	    private Image _favicon;
        private string _url;
        private IWebBrowserToolbarController _controller;

        public WebBrowserToolBar()
        {
        }

        public IWebBrowserToolbarController Controller
        {
            get { return _controller; }
            set { _controller = value; }
        }

        public Image Favicon
        {
            get { return _favicon ?? ImageResources.DataEntryWebSmall; }
            set { _favicon = value; }
        }

        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        public void ExecuteTypingMacro()
        {
            _controller.ExecuteTypingMacro();
        }

        public void StartProgressRoller()
        {

        }
    }
}
