/*
 * Declares an import add-on with a fixed ID, text labels and document icons. ListItem and Import
 * both return empty arrays, so it lists no items and creates no sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.ResourcesPack;

namespace RemoteDesktopManager.AddOn.OfficeAddOn
{
    public class ImportOfficeAddOn : BaseSessionImportAddOn
    {
        public static string ADDON_ID;

        public override string AddOnDescription
        {
            get { return "Import pdf files"; }
        }

        public override Guid AddOnID
        {
            // A new Guid is parsed from the same string on each get, so every call returns an
            // equal ID.
            get { return new Guid("cba321aa-7540-4e88-8a7c-1342a9c6c1a3"); }
        }

        public override CustomImage LargeImage
        {
            get { return Icons.GetIcon(IconKey.DocumentOfficeLarge); }
        }

        public override string MenuText
        {
            get { return "Import pdf files"; }
        }

        public override string Name
        {
            get { return "Import pdf"; }
        }

        public override CustomImage SmallImage
        {
            get { return Icons.GetIcon(IconKey.DocumentOfficeSmall); }
        }

        /// <summary>
        /// Both arguments are ignored. Callers get an empty array, not null, and can iterate it
        /// directly.
        /// </summary>
        public override ISession[] Import(string currentGroup, ImportItem[] items)
        {
            var retVal = new List<ISession>();

            return retVal.ToArray();
        }
        
        public override ImportItem[] ListItem()
        {
            var items = new List<ImportItem>();

            return items.ToArray();
        }
    }
}
