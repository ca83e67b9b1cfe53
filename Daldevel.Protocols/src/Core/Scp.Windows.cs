using System;
using System.Text;

namespace Daldevel.Protocols.Core
{
    internal partial class Scp
    {
        /// <summary>
        /// Lists the drives of a Windows server as the directories of "/", from the output of
        /// "wmic logicaldisk get name": a "Name" header, then one drive such as "C:" per line.
        /// </summary>
        private static void GetWindowsRootItems(ReadOnlySpan<byte> reply, TransferList transfer)
        {
            foreach (string line in Encoding.UTF8.GetString(reply).Split('\n'))
            {
                string name = line.Trim();
                if (name.Length == 2 && name[1] == ':' && char.IsLetter(name[0]))
                {
                    transfer.listItems.Add(new ListItem { FileName = name, IsDirectory = true });
                }
            }
        }
    }
}
