/*
 * Holds one clickable action for a dashboard or overview row: the action, the link it opens, an
 * optional caption and raw SVG icon markup.
 */
using System;
using System.Security;
using System.Text.Encodings.Web;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ActionButton
    {
        public ProtocolHandlerExecuteAction Action { get; set; }
        public string LinkMessage { get; set; }
        public string SVGData { get; set; }
        public string Url { get; set; }
    }
}
