using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using ObjCRuntime;

namespace Client.Controls;

/// <summary>
/// Private key picker of the SSH settings pages. The page initializes it with the key paths of its
/// own properties that hold the key settings, or with a copy of the key to edit; the key being edited
/// is PrivateKey, which the page reads back once OnBeforeOKClick passes.
/// </summary>
[Register("PrivateKeyView")]
public class PrivateKeyView : NSView
{
    private NSObject owner;

    private string[] ownerKeyPaths = [];

    public PrivateKeyView(NativeHandle handle) : base(handle)
    {
    }
    [Export("initWithCoder:")]
    public PrivateKeyView(NSCoder coder) : base(coder)
    {
    }
    public PrivateKeyView(CGRect frame) : base(frame)
    {
    }

    /// <summary>
    /// The key being edited. Empty until Initialize is given a key.
    /// </summary>
    public PrivateKeyModel PrivateKey { get; private set; } = new PrivateKeyModel(new DataPrivateKey());

    /// <summary>
    /// Whether the view offers to override the user name with the key's (the gateway's key view does not).
    /// </summary>
    public bool CanOverrideUsername { get; set; } = true;

    /// <summary>
    /// Ties the view to the owner's properties that hold the key settings, by their key paths.
    /// </summary>
    public void Initialize(NSObject owner, params string[] ownerKeyPaths)
    {
        this.owner = owner;
        this.ownerKeyPaths = ownerKeyPaths ?? [];
    }

    /// <summary>
    /// Edits the given key (the page passes a copy); privateKeyConnectionIdKeyPath is the owner's
    /// property that holds the linked key entry.
    /// </summary>
    public void Initialize(DataPrivateKey privateKey, NSObject owner, string privateKeyConnectionIdKeyPath)
    {
        PrivateKey = new PrivateKeyModel(privateKey ?? new DataPrivateKey());
        Initialize(owner, privateKeyConnectionIdKeyPath);
    }

    /// <summary>
    /// The ID of the key entry the view links to (a key kept as an entry of the vault): the owner's value at the
    /// first key path it was initialized with.
    /// </summary>
    public string RepositoryID => ownerKeyPaths.Length == 0 ? null : owner?.ValueForKeyPath(new NSString(ownerKeyPaths[0]))?.ToString();

    /// <summary>
    /// The ID of the key entry the view links to in the user's private vault: the same linked entry.
    /// </summary>
    public string PrivateVaultRepositoryID => RepositoryID;

    /// <summary>
    /// Nothing here refuses the page's OK: the page itself writes the key back.
    /// </summary>
    public bool OnBeforeOKClick() => true;

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            owner = null;
            ownerKeyPaths = [];
        }

        base.Dispose(disposing);
    }
}
