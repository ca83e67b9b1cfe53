/*
 * Wraps a role's DataRow using UserInfoRow's behavior.
 */
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class RoleInfoRow : UserInfoRow
	{
		public RoleInfoRow(DataRow dataRow) : base(dataRow)
		{
		}

		public RoleInfoRow(): base()
		{
		}

		public static RoleInfoRow FromDataRowView(DataRowView dataRowView)
		{
			// A null view yields null instead of throwing.
			return dataRowView == null ? null : new RoleInfoRow(dataRowView.Row);
		}
	}
}
