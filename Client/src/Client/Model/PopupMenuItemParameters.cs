/*
 * Describes one popup menu entry: title, the Action to run, visibility and optional ID, order,
 * group order and icon. Only title and action are required by the constructor, visible defaults to
 * true, and the nullable ints stay null when not given.
 */
using System;
using Daldevel.Drawing;

namespace Client.Model
{
    public class PopupMenuItemParameters
    {
        #region Properties

        public Action Action { get; set; }
        public int? GroupOrder{ get; set; }
        public int? ID { get; set; }
        public int? Order { get; set; }
        public string Title{ get; set; }
        public bool Visible { get; set; }
        public Image Icon { get; set; }

        #endregion

        #region Ctor

        public PopupMenuItemParameters(string title, Action action, bool visible = true, int? id = null, int? order = null, int? groupOrder = null,
                                       Image icon = null)
        {
            Title = title;
            Action = action;
            Visible = visible;
            ID = id;
            Order = order;
            GroupOrder = groupOrder;
            Icon = icon;
        }

        #endregion
    }
}
