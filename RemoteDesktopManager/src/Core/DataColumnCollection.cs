/*
 * Column list whose name-only Add defaults the type to string, as DataColumn's constructor does.
 */
using System.Collections.Generic;

namespace Core
{
    public class DataColumnCollection : List<DataColumn>
    {
        public DataColumnCollection() : base() { }
        public void Add(string columnName) => this.Add(columnName, typeof(string));

        public void Add(string columnName, System.Type dataType) => base.Add(new DataColumn(columnName, dataType));
    }
}
