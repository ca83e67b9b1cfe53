/*
 * Wraps a System.DirectoryServices DirectoryEntry and copies common attributes into settable
 * properties during construction. The object owns the entry, and Dispose releases it. ContainersOU
 * walks the parent chain up to the first DC= entry and joins the container names, outermost first,
 * into a backslash-separated path, which it then caches. Subclasses run this base initialisation
 * first and then fill their own fields from the same entry.
 */
using System.ComponentModel;
using System.DirectoryServices;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteDesktopManager.Business;

public class ActiveDirectoryObject : IDisposable
{
    /// <summary>
    /// Owned by this object and released by Dispose.
    /// </summary>
    public readonly DirectoryEntry Entry;
    private readonly Action<Exception>? errorLogger;
    /// <summary>
    /// Cache for ContainersOU; it holds nothing until the property is first read.
    /// </summary>
    private string containersOU;

    public ActiveDirectoryObject(DirectoryEntry directoryEntry, Action<Exception>? errorLogger)
    {
        this.errorLogger = errorLogger;
        Entry = directoryEntry;
        InitializeObject();
    }

    public string AccountName { get; set; }

    /// <summary>The icon lists show for the object; a kind replaces the default one.</summary>
    public Daldevel.Drawing.Image ObjectImage { get; set; } = Managers.ImageResources.GetSvgSmallImage(Managers.SvgNames.AddOn, Managers.ImagePaletteType.BiColor);
    public ActiveDirectoryObject[] Children { get; set; }

    public string CommonName { get; set; } = string.Empty;

    /// <summary>
    /// Computed on first read and then cached; an empty or whitespace result is recomputed on every
    /// read. Example: for an entry under OU=Servers,OU=Paris,DC=corp,DC=local, GetRDMGroup collects
    /// "Servers" and then "Paris", and CreateRDMGroup reverses them into "Paris\Servers".
    /// </summary>
    public string ContainersOU
    {
        get
        {
            if (string.IsNullOrWhiteSpace(containersOU))
            {
                containersOU = CreateRDMGroup(GetRDMGroup(Entry.Parent, []).ToArray());
            }

            return containersOU;
        }
    }

    public string Description { get; set; }
    public bool Disabled { get; set; }

    public string DisplayName { get; set; }
    public string DistinguishedName { get; set; }

    public string Email { get; set; }
    public bool IsLocked { get; set; }
    public DateTime? LastLogon { get; set; }
    public bool MustChangePasswordAtNextLogon { get; set; }

    public string ObjectType => Entry.SchemaClassName;
    public string Path => Entry.Path;
    public string SAMAccountName { get; set; }
    public DateTime? WhenChanged { get; set; }
    public DateTime? WhenCreated { get; set; }

    /// <summary>
    /// Reverses the list so the outermost container comes first and joins the names with
    /// backslashes; an empty list gives an empty string.
    /// </summary>
    private static string CreateRDMGroup(IEnumerable<string> groups)
    {
        var group = string.Empty;

        foreach (var s in groups.Reverse())
        {
            if (group != string.Empty)
            {
                group += "\\";
            }

            group += s;
        }

        return group;
    }

    /// <summary>
    /// Recursively appends each entry's name without its three-character prefix, such as "OU=" or
    /// "CN=", and stops at a null parent or an entry named DC=. A COMException is logged and the
    /// names collected so far are returned. Every visited entry is disposed in finally, including
    /// the DC= entry where the walk stops.
    /// </summary>
    private List<string> GetRDMGroup(DirectoryEntry? de, List<string> group)
    {
        try
        {
            if (de == null)
            {
                return group;
            }

            if (!de.Name.StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
            {
                group.Add(de.Name.Substring(3));
                return GetRDMGroup(de.Parent, group);
            }

            return group;
        }
        catch (COMException ex)
        {
            errorLogger?.Invoke(ex);
            return group;
        }
        finally
        {
            de?.Dispose();
        }
    }

    #region Implementation of IDisposable

    public void Dispose()
    {
        Entry.Dispose();
    }

    #endregion

    /// <summary>
    /// Returns the attribute's first value, or null when the attribute has no values.
    /// </summary>
    public object? GetProperty(string name)
    {
        if (Entry.Properties[name].Count > 0)
        {
            return Entry.Properties[name][0];
        }
        return null;
    }

    /// <summary>
    /// Called from the constructor, so Entry must already be assigned, which is why the constructor
    /// sets it first. CommonName falls back from cn to ou to the entry's relative name.
    /// </summary>
    protected void InitializeObject()
    {
        CommonName = GetProperty("cn")?.ToString() ?? (GetProperty("ou")?.ToString() ?? Entry.Name);
        DistinguishedName = (string)GetProperty("distinguishedName");
        WhenCreated = (DateTime?)GetProperty("whenCreated");
        WhenChanged = (DateTime?)GetProperty("whenChanged");
        // Becomes empty when the attribute is absent; SAM-account subclasses later overwrite it
        // with the attribute they choose.
        Description = GetProperty("description") == null ? string.Empty : GetProperty("description").ToString();
    }
}
