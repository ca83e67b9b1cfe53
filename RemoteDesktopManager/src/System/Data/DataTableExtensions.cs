/*
 * Exposes a DataTable's rows to LINQ by casting its Rows collection to DataRow.
 */
using System.Collections.Generic;
using System.Linq;

namespace System.Data
{
	public static class DataTableExtensions
	{
		public static IEnumerable<System.Data.DataRow> AsEnumerable(this System.Data.DataTable source)
		{
			return source.Rows.Cast<System.Data.DataRow>();
		}
	}
}
