using Daldevel.RemoteDesktopManager.Business.Entities;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// Wraps one user's SecurityGroupAssignment for the group assignment table. Setters write through to the
	/// assignment, so the array the dialog saves holds the edits, and notify key-value observers under the bound key.
	/// </summary>
	public class SecurityGroupAssignmentModel : NSObject
	{
		private readonly SecurityGroupAssignment _assignment;

		public SecurityGroupAssignmentModel(SecurityGroupAssignment assignment)
		{
			_assignment = assignment;
		}

		[Export("name")]
		public string Name => _assignment.Name;

		[Export("isAdministrator")]
		public bool IsAdministrator => _assignment.IsAdministrator;

		[Export("view")]
		public bool View
		{
			get => _assignment.View;
			set => Set("view", _assignment.View, value, v => _assignment.View = v);
		}

		[Export("add")]
		public bool Add
		{
			get => _assignment.Add;
			set => Set("add", _assignment.Add, value, v => _assignment.Add = v);
		}

		[Export("edit")]
		public bool Edit
		{
			get => _assignment.Edit;
			set => Set("edit", _assignment.Edit, value, v => _assignment.Edit = v);
		}

		[Export("delete")]
		public bool Delete
		{
			get => _assignment.Delete;
			set => Set("delete", _assignment.Delete, value, v => _assignment.Delete = v);
		}

		private void Set(string key, bool current, bool value, System.Action<bool> assign)
		{
			if (current == value)
				return;

			WillChangeValue(key);
			assign(value);
			DidChangeValue(key);
		}
	}
}
