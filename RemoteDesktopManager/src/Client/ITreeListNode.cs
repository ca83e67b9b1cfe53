/*
 * Abstracts one tree node: its position (parent, root, level, full path), its children as an
 * ITreeList, its display state, and column values accessed by index.
 */
namespace Client
{
	public interface ITreeListNode : IImageNode, ITagNode
	{
		event RenameNodeEventHandler OnChangedName;

		bool Bold { get; set; }

		string FullPath { get; }
		
		int Level { get; }

		ITreeList Nodes { get; }

		ITreeListNode ParentNode { get; }

		ITreeListNode RootNode { get; }

		int SelectImageIndex { get; set; }

		string ToolTip { get; set; }

		ITreeList TreeList { get; }

		object GetValue(int index);

		void SetValue(int index, object value);
	}
}
