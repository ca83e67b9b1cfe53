/*
 * Imports a CSV whose group can be split across a "Password Groups" column and a "Group Tree"
 * column. GetMapping records where those columns sit in instance fields and names the group
 * column. TransformCsvFormat then uses those positions on each row to merge both parts into one
 * group path. GetMapping must therefore see the header before rows are transformed; until then
 * both positions are -1 and rows pass through unchanged.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public sealed class KeePassCsvImporter : CsvPasswordImporter
    {
        /// <summary>
        /// Column positions found by GetMapping; -1 means the column is absent.
        /// </summary>
        private int idxGroupTree = -1;
        private int idxPasswordGroups = -1;

        public KeePassCsvImporter(ICsvPasswordImporterExecutionContext context): base(context)
        {
        }

        public override char EscapeCharacter
        {
            get { return '\\'; }
        }

        public override CsvRow TransformCsvFormat(CsvRow row)
        {
            string group = null;
            // The merged group is written back into Password Groups when that column exists, else
            // into Group Tree, matching the column GetMapping names as the group.
            var index = idxPasswordGroups == -1 ? idxGroupTree : idxPasswordGroups;

            if (idxPasswordGroups != -1 && idxGroupTree != -1)
            {
                var groupTree = row.Values[idxGroupTree];
                var passwordGroups = row.Values[idxPasswordGroups];
                if (string.IsNullOrEmpty(groupTree))
                {
                    group = passwordGroups;
                }
                else if (string.IsNullOrEmpty(passwordGroups))
                {
                    group = groupTree;
                }
                else
                {
                    // Both non-empty: tree first, so "Root" and "Web" give "Root\Web".
                    group = groupTree + "\\" + passwordGroups;
                }
            }
            else
            {
                if(idxPasswordGroups != -1)
                {
                    group = row.Values[idxPasswordGroups];
                }
                else if (idxGroupTree != -1)
                {
                    group = row.Values[idxGroupTree];
                }
            }

            if (!string.IsNullOrEmpty(group) && index != -1)
            {
                // Doubled backslashes collapse to one, so "A\\B" becomes "A\B"; an empty group or
                // no group column leaves the row unchanged.
                row.SetValue(index, group.Replace("\\\\", "\\"));
            }            
            return row;
        }

        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            if (csvHeader != null)
            {
                for (int i = 0; i < csvHeader.Length; i++)
                {
                    // Headers compare case-insensitively; if a name repeats, the last position
                    // wins.
                    switch (csvHeader[i].ToUpper())
                    {
                        case "PASSWORD GROUPS":
                            this.idxPasswordGroups = i;
                            break;
                        case "GROUP TREE":
                            this.idxGroupTree = i;
                            break;
                    }
                }                
            }

            return new CsvImportMapping(this.idxPasswordGroups != -1 ? "Password Groups" : "Group Tree", "Account", "Web Site", "Login Name", "Domain", "Password", "Comments");
        }
    }
}
