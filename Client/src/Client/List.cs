/*
 * A list model, exposed as an NSObject, that owns one group collection and one item collection.
 * Each collection is offered in two ways: through the IList interface properties and through
 * concrete properties exported for Cocoa key-value binding. Both paths return the same instances.
 * Rename notifications and group lookups go straight to the underlying collections.
 */
using System.Collections.Generic;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.ListImplementation;
using System.ComponentModel.Design;

namespace Client
{
    public class List: NSObject, IList
    {
        /// <summary>
        /// Both collections are created once in the constructor and never replaced, so all four
        /// properties return these same objects.
        /// </summary>
        private readonly ListGroupCollection _listGroupCollection;
        private readonly ListItemCollection _listItemCollection;

        /// <summary>
        /// Subscriptions pass straight through to the item collection's event. The handlers are
        /// held there, not in this object.
        /// </summary>
        public event RenameListItemEventHandler ListItemRenamed
        {
            add { Items.ListItemRenamed += value; }
            remove { Items.ListItemRenamed -= value; }
        }

        public List()
        {
            _listGroupCollection = new ListGroupCollection();
            _listItemCollection = new ListItemCollection();
        }

        /// <summary>
        /// Common list groups
        /// </summary>
        public IListGroupCollection Groups
        {
            get { return _listGroupCollection; }
        }

        /// <summary>
        /// Common List Item Collection
        /// </summary>
        public IListItemCollection Items
        {
            get { return _listItemCollection; }
        }

        /// <summary>
        /// Common list groups
        /// </summary>
        [Export("listGroupCollection")]
        public ListGroupCollection ListGroupCollection
        {
            get { return _listGroupCollection; }
        }

        /// <summary>
        /// Common List Item Collection
        /// </summary>
        [Export("listItemCollection")]
        public ListItemCollection ListItemCollection
        {
            get { return _listItemCollection; }
        }


        /// <summary>
        /// Find a list group item
        /// </summary>
        /// <param name="groupName">group name</param>
        /// <returns>ListGroup Item</returns>
        public IListGroup FindListGroup(string groupName)
        {
            // Delegates to the group collection's Find. What an unknown name returns is up to that
            // collection.
            return Groups.Find(groupName);
        }
        
    }
}
