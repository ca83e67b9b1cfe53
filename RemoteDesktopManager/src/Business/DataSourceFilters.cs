/*
 * Holds the department filters for connections: a saved list plus a list taken from the command
 * line that XmlSerializer skips. The private DepartmentsFull merges both lists, and HasDepartments
 * and Validate read only that merged result. Clone gives a shallow copy, so the copy shares both
 * arrays with the original.
 */
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]	
    public class DataSourceFilters
    {
        public DataSourceFilters()
        {
            this.Departments = new string[] { };
            this.DepartmentCommandLine = new string[] { };
        }

        /// <summary>
        /// XmlSerializer never writes this property, so only Departments is saved and restored.
        /// </summary>
        [XmlIgnore()]
        public string[] DepartmentCommandLine { get; set; }

        public string[] Departments { get; set; }
		
		public bool HasDepartments
		{
			get
			{
                var filters = DepartmentsFull;
                // An array holding only null or empty strings counts as having no departments.
                return !ArrayUtils.IsNullOrEmpty(filters) && filters.Any(x => !string.IsNullOrEmpty(x));
			}
		}
		
		public bool HasFilters
		{
			get
			{
				return this.HasDepartments;
			}
		}

        private string[] DepartmentsFull
        {
			get
			{
                // When one list is empty, the other array is returned as is, without copying.
                if (ArrayUtils.IsNullOrEmpty(this.DepartmentCommandLine))
                {
                    return this.Departments;
                }
                else
                {
                    if (ArrayUtils.IsNullOrEmpty(this.Departments))
                    {
                        return this.DepartmentCommandLine;
                    }
                    else
                    {
                        // Saved departments come first, then command-line ones; duplicates are
                        // kept.
                        var fullFilter = this.Departments.ToList();
                        fullFilter.AddRange(this.DepartmentCommandLine);
                        return fullFilter.ToArray();
                    }
                }
            }
        }

        public DataSourceFilters Clone()
        {
            // Both arrays are shared with the original, so changing their elements affects both
            // objects; assigning a new array to a property does not.
            var cl = this.MemberwiseClone() as DataSourceFilters;
            return cl;
        }

        public bool Validate(Connection connection)
        { 
            var filters = DepartmentsFull;
            // No filters lets every connection pass; otherwise filter "Sales" matches GroupMain
            // "Sales" and "Sales\East" but not "SalesEast".
            return ArrayUtils.IsNullOrEmpty(filters) || filters.Any(x => connection.GroupMain == x || connection.GroupMain.StartsWith(x + "\\"));
        }
    }
}
