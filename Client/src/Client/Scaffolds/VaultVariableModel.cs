/*
 * Wraps a vault variable for Cocoa bindings and exposes its description, name and value as string
 * keys. Each setter writes to the wrapped VaultVariable only when the value changes, sends manual
 * will/did KVO notifications and then raises PropertyChanged. Automatic KVO notification is turned
 * off for those three keys to match.
 */
using System;
using System.Linq;

using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Scaffolds;

public class VaultVariableModel : NSObject
{
    private readonly ConnectionEngine engine;

    /// <summary>
    /// Left null, so only the switch in AutomaticallyNotifiesObserversForKey affects the result.
    /// </summary>
    private static readonly string[] KeysIgnoringAutoNotification = null;

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string name)
    {
        System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;

        if (handler != null)
        {
            handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }

    public VaultVariableModel(ObjCRuntime.NativeHandle handle)
        : base(handle)
    {
        // A model created from a native handle wraps a fresh VaultVariable and has no engine.
        this.vaultVariable = new VaultVariable();
    }

    protected VaultVariable vaultVariable { get; set; }
    
    public VaultVariableModel(ConnectionEngine engine, VaultVariable vaultVariable)
    {
        this.vaultVariable = vaultVariable;
        this.engine = engine;
    }

    protected VaultVariableModel()
    {
    }

    /// <summary>
    /// The Objective-C key is description, while PropertyChanged reports the name Description.
    /// </summary>
    [Export("description")]
    public string VaultVariableDescription
    {
        get
        {
            // Null means there is no wrapped variable; a variable with a null description reads as
            // an empty string, and Name and Value follow the same pattern.
            if (this.vaultVariable == null) return null;
            if (this.vaultVariable.Description == null) return string.Empty;
            return this.vaultVariable.Description;
        }
        set
        {
            if (this.vaultVariable.Description != value)
            {
                // WillChangeValue comes before the write and DidChangeValue after it, so observers
                // can capture both the old and the new value.
                this.WillChangeValue("description");
                this.vaultVariable.Description = value;
                this.DidChangeValue("description");
                this.OnPropertyChanged("Description");
            }
        }
    }

    [Export("name")]
    public string Name
    {
        get
        {
            if (this.vaultVariable == null) return null;
            if (this.vaultVariable.Name == null) return string.Empty;
            return this.vaultVariable.Name;
        }
        set
        {
            if (this.vaultVariable.Name != value)
            {
                this.WillChangeValue("name");
                this.vaultVariable.Name = value;
                this.DidChangeValue("name");
                this.OnPropertyChanged("Name");
            }
        }
    }

    [Export("value")]
    public string Value
    {
        get
        {
            if (this.vaultVariable == null) return null;
            if (this.vaultVariable.Value == null) return string.Empty;
            return this.vaultVariable.Value;
        }
        set
        {
            if (this.vaultVariable.Value != value)
            {
                this.WillChangeValue("value");
                this.vaultVariable.Value = value;
                this.DidChangeValue("value");
                this.OnPropertyChanged("Value");
            }
        }
    }

    [Export("automaticallyNotifiesObserversForKey:")]
    public static new bool AutomaticallyNotifiesObserversForKey(string key)
    {
        if (KeysIgnoringAutoNotification?.Contains(key) ?? false)
        {
            return false;
        }

        // These three keys are notified by their own setters; returning true here would make KVO
        // report each change twice.
        switch (key)
        {
            case "description": return false;
            case "name": return false;
            case "value": return false;
        }

        return true;
    }

    /// <summary>
    /// Read-only; it returns the same instance the setters modify.
    /// </summary>
    public VaultVariable VaultVariable
    {
        get
        {
            return vaultVariable;
        }
    }
}
