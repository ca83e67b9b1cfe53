/*
 * Builds a tree of connection templates for Cocoa bindings. Its exported properties expose name,
 * image, source label, children and counts, and the setters raise change notifications. Each node
 * wraps one template in currentTemplate and keeps its children in a private list. Editing a node
 * rewrites the Group path of its descendants' templates, and GetTemplateGroup flattens a subtree
 * back into a list of templates.
 */
using System.Collections.Generic;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Client
{
	public class TemplateNode : NSObject
	{
		private NSImage image;
		private string name;
		private string source;

		[Export("image")]
		public NSImage Image {
			get { return image; }
			set {
				WillChangeValue("image");
				image = value;
				DidChangeValue("image");
			}
		}

		[Export ("children")]
		public TemplateNode[] Children {
			// Returns a copy, so a loop over it may change the list.
			get { return children.ToArray(); }
		}

		[Export ("leaf")]
		public bool Leaf {
			get { return children.Count == 0; }
		}

		[Export ("name")]
		public string Name {
			get { return name; }
			set {
				WillChangeValue("name");
				name = value;
				DidChangeValue("name");
			}
		}

		[Export ("source")]
		public string Source {
			get { return source; }
			set {
				WillChangeValue("source");
				source = value;
				DidChangeValue("source");
			}
		}

		[Export ("count")]
		public int Count {
			get { return children.Count; } 
		}

		/// <summary>
		/// Set only by the constructor. EditTemplate updates currentTemplate but not this property.
		/// </summary>
		public Connection Connection { get; private set; } 
		public string TemplateID { get; private set; }
		public ConnectionEngine Engine { get; set; }
		public Connection currentTemplate { get; set; }
		
		public TemplateNode rootNode { get; set; }
		public TemplateNode parentTemplate { get; set; }
		
		readonly List<TemplateNode> children = new List<TemplateNode>();

		public TemplateNode (ConnectionEngine engine, Connection template)
		{
			Connection = template;
			Engine = engine;
			Name = TemplateManager.GetTemplateName ( template );
			Image = (NSImage)template.GetSmallImage (engine);
			TemplateID = template.ID.ToString ();
			Source = template.SharedTemplate ? UIResources.lblShared : UIResources.lblLocal;
			currentTemplate = template;
		}

		public void DeleteChildren()
		{
			// Iterates a copy, so removing from children inside the loop is allowed.
			foreach ( var child in this.Children )
			{
				if (!child.Children.IsNullOrEmpty())
				{
					child.DeleteChildren();
				}

				children.Remove ( child );
			}
		}

		public void AddChildren(TemplateNode child)
		{					
			children.Add (child);
		}

		public void DeleteChild(TemplateNode child)
		{
			children.Remove ( child );
		}

		/// <summary>
		/// A template-group child gets its parent's group plus its own name, so Servers and Linux
		/// give Servers\Linux, while other children take the parent's group. The recursion carries
		/// the new paths down the tree.
		/// </summary>
		public void EditChildrenGroup()
		{
			foreach ( var child in this.Children )
			{
				if(child.currentTemplate.ConnectionType == ConnectionType.TemplateGroup)
				{
					child.currentTemplate.Group = currentTemplate.Group + "\\" + child.name;
				}
				else
				{
					child.currentTemplate.Group = currentTemplate.Group;
				}
				if(!child.Children.IsNullOrEmpty())
				{
					child.EditChildrenGroup();
				}
			}
		}

		/// <summary>
		/// Gives every node in the subtree the group of its direct parent, with no name added.
		/// Children is never null, so the recursion stops at nodes whose arrays are empty.
		/// </summary>
		public void EditChildrenGroup(TemplateNode[] children, TemplateNode parent)
		{
			foreach (var child in children)
			{
				child.currentTemplate.Group = parent.currentTemplate.Group;
				if ( child.Children != null )
				{
					EditChildrenGroup(child.Children, child);
				}
			}
		}
		
		public void EditTemplate(Connection template)
		{
			// An empty TemplateName falls back to the connection's Name.
			Name = string.IsNullOrEmpty(template.TemplateName) ? template.Name : template.TemplateName;
			Image = (NSImage)template.GetSmallImage(Engine);
			TemplateID = template.ID.ToString();
			Source = template.SharedTemplate ? UIResources.lblShared : UIResources.lblLocal;
			currentTemplate = template;
			
			EditChildrenGroup();
		}
		
		/// <summary>
		/// Walks the subtree depth-first and lists descendants before their parent, so child A with
		/// children A1 and A2 yields A1, A2, A.
		/// </summary>
		public SortableBindingList<Connection> GetTemplateGroup()
		{
			SortableBindingList<Connection> subChildren = new SortableBindingList<Connection>();
			foreach (var child in this.Children)
			{
				if (!child.Children.IsNullOrEmpty())
				{
					subChildren.AddRange(child.GetTemplateGroup());
				}
				subChildren.Add(child.currentTemplate);
			}

			return subChildren;
		}

		protected override void Dispose ( bool disposing )
		{
			// Detaching from the parent first means the parent no longer lists this node once it
			// is disposed.
			if(this.parentTemplate != null)
			{
				this.parentTemplate.DeleteChild(this);
			}
			this.DeleteChildren();
			base.Dispose ( disposing );
		}
	}
}
