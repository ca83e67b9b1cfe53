using Daldevel.RemoteDesktopManager.Business.Entities;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// One row of a role's member list: a user's assignment, whose membership is written back to the assignment the
	/// role's users are saved from.
	/// </summary>
	public class RoleAssignmentModel : NSObject
	{
		public RoleAssignmentModel(RoleAssignment assignment)
		{
			this.Assignment = assignment;
		}

		public RoleAssignment Assignment { get; }

		[Export("FullDisplayName")]
		public string FullDisplayName => string.IsNullOrEmpty(this.Assignment.FullName) ? this.Assignment.Name : $"{this.Assignment.FullName} ({this.Assignment.Name})";

		[Export("IsAdministrator")]
		public bool IsAdministrator => this.Assignment.IsAdministrator;

		[Export("IsMember")]
		public bool IsMember
		{
			get => this.Assignment.IsMember;
			set
			{
				this.WillChangeValue(nameof(this.IsMember));
				this.Assignment.IsMember = value;
				this.DidChangeValue(nameof(this.IsMember));
			}
		}
	}
}
