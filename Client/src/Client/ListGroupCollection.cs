/*
 * Keeps an ordered list of ListGroup objects, keyed by group name, and exposes it to Cocoa
 * bindings under the key groups. Add and Insert create a group, and Find looks one up by name.
 * SendChangeNotification tells observers to read the array again after changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Foundation;
using ObjCRuntime;

namespace Client
{
	public class ListGroupCollection : NSObject, IListGroupCollection, IEnumerable
	{
		private const string NSStringGroups = "groups";

		private readonly MyKeyedCollection groups = new MyKeyedCollection();

		public ListGroupCollection()
		{
		}

		#region IListGroupCollection Members

		public int Count
		{
			get { return groups.Count; }
		}

		[Export(NSStringGroups)]
		public NSArray Groups
		{
			// Builds a new NSArray from the groups on each read.
			get { return NSArray.FromNSObjects(groups.ToArray()); }
		}

		public IListGroup[] Nodes
		{
			get { return groups.ToArray(); }
		}

		public IListGroup Add(string key, string headerText)
		{
			var group = new ListGroup(key, headerText);
			// The keyed collection uses the group's Name as its key, so adding a second group with
			// the same name throws ArgumentException.
			groups.Add(group);
			return group;
		}

		public IListGroup Insert(int index, string key, string headerText)
		{
			var group = new ListGroup(key, headerText);
			groups.Insert(index, group);
			return group;
		}

		public void Clear()
		{
			groups.Clear();
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			// Enumerates a copied array, so changing the collection during a loop does not alter
			// what the loop sees.
			return Nodes.GetEnumerator();
		}

		#endregion

		#region Public Methods
		public IListGroup Find(string name)
		{
			ListGroup group;
			return groups.TryGetValue(name, out group) ? group : null;
		}

		public void SendChangeNotification()
		{
			// Add, Insert and Clear send no notices of their own, so bound views refresh only
			// after this empty will/did pair makes observers reload groups.
			WillChangeValue(NSStringGroups);
			DidChangeValue(NSStringGroups);
		}
		#endregion

		#region Nested type: MyKeyedCollection

		private class MyKeyedCollection : KeyedCollection<string, ListGroup>
		{
			protected override string GetKeyForItem(ListGroup item)
			{
				return item.Name;
			}
		}

		#endregion
	}
}
