/*
 * Plain data for one help and support list row: title, description, image, an action to run, and
 * flags for header rows and external links.
 */
using System;
using Daldevel.Drawing;

namespace RemoteDesktopManager.Models
{
    public class HelpAndSupportItem
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public Action Action { get; set; }

        public Image Image { get; set; }

        public bool IsExternalLink { get; set; }

        public bool IsHeader { get; set; }
    }
}
