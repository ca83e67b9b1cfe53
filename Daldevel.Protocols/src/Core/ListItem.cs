/*
 * Holds one parsed directory-listing entry: name, size, modification time and type flags.
 */
using System;

namespace Daldevel.Protocols.Core;

public class ListItem
{
    public string FileName = string.Empty;
    public long Size;
    public DateTime Modify;
    public bool IsBrokenLink;
    public bool IsDirectory;
    public bool IsLink;
}
