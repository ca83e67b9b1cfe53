/*
 * Wraps a terminal custom key mapping for Cocoa bindings. Exported properties expose its sequence,
 * key and modifier, plus the available keys and modifiers as lists of enumeration value models.
 * Setters write straight into the wrapped TerminalCustomKeyMap and send manual KVO notifications,
 * and the sequence setter also raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds;

public class TerminalCustomKeyMapModel : NSObject
{
    private readonly ConnectionEngine engine;

    /// <summary>
    /// Null, so the key-list check in AutomaticallyNotifiesObserversForKey never matches and only
    /// the switch decides.
    /// </summary>
    private static readonly string[] KeysIgnoringAutoNotification = null;

    private NSArray availableCustomKeyMaps;
    private NSArray availableCustomKeyModifiers;

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string name)
    {
        PropertyChangedEventHandler handler = this.PropertyChanged;

        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(name));
        }
    }

    public TerminalCustomKeyMapModel(ObjCRuntime.NativeHandle handle)
        : base(handle)
    {
        // The native-handle constructor starts with an empty mapping so the getters have something
        // to read; the engine stays null.
        this.terminalCustomKeyMap = new TerminalCustomKeyMap();
    }

    protected TerminalCustomKeyMap terminalCustomKeyMap { get; set; }

    public TerminalCustomKeyMapModel(ConnectionEngine engine, TerminalCustomKeyMap terminalCustomKeyMap)
    {
        this.terminalCustomKeyMap = terminalCustomKeyMap;
        this.engine = engine;
    }

    protected TerminalCustomKeyMapModel()
    {
    }

    [Export("sequence")]
    public string Sequence
    {
        get
        {
            // Null only when there is no wrapped mapping; a mapping without a sequence reads as an
            // empty string.
            if (this.terminalCustomKeyMap == null) return null;
            if (this.terminalCustomKeyMap.Sequence == null) return string.Empty;
            return this.terminalCustomKeyMap.Sequence;
        }
        set
        {
            // Nothing is sent when the value is unchanged.
            if (this.terminalCustomKeyMap.Sequence != value)
            {
                this.WillChangeValue("sequence");
                this.terminalCustomKeyMap.Sequence = value;
                this.DidChangeValue("sequence");
                this.OnPropertyChanged("Sequence");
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

        switch (key)
        {
            // The sequence setter posts its own will/did notifications, so automatic notification
            // is turned off to avoid a second change event.
            case "sequence": return false;
        }

        return true;
    }

    [Export("availableCustomKeyMaps")]
    public NSArray AvailableCustomKeyMaps
    {
        get
        {
            // Both lists are built on first read and cached for the life of the model.
            if (availableCustomKeyMaps == null)
            {
                availableCustomKeyMaps = UIHelper.GetEnumValues<TerminalCustomKeyMapKey>(null);
            }

            return availableCustomKeyMaps;
        }
    }

    [Export("availableCustomKeyModifiers")]
    public NSArray AvailableCustomKeyModifiers
    {
        get
        {
            if (availableCustomKeyModifiers == null)
            {
                availableCustomKeyModifiers = UIHelper.GetEnumValues<TerminalCustomKeyMapModifier>(null);
            }

            return availableCustomKeyModifiers;
        }
    }

    /// <summary>
    /// The chosen key, as one of AvailableCustomKeyMaps.
    /// </summary>
    [Export("customKeyMap")]
    public EnumValueModel CustomKeyMap
    {
        // Returns the model whose integer value equals the mapping's key, or null if no listed
        // value matches; the cached array is converted again on each read.
        get => terminalCustomKeyMap == null ? null : AvailableCustomKeyMaps.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)terminalCustomKeyMap.Key);
        set
        {
            this.WillChangeValue("customKeyMap");
            // Null or a value outside the enumeration resets the key to 0; only KVO observers are
            // told, and PropertyChanged is not raised.
            if (value == null || !Enum.IsDefined(typeof(TerminalCustomKeyMapKey), value.Value))
            {
                terminalCustomKeyMap.Key = 0;
            }
            else
            {
                terminalCustomKeyMap.Key = (TerminalCustomKeyMapKey)value.Value;
            }
            this.DidChangeValue("customKeyMap");
        }
    }

    [Export("customKeyModifier")]
    public EnumValueModel CustomKeyModifier
    {
        get => terminalCustomKeyMap == null ? null : AvailableCustomKeyModifiers.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)terminalCustomKeyMap.Modifier);
        set
        {
            this.WillChangeValue("customKeyModifier");
            if (value == null || !Enum.IsDefined(typeof(TerminalCustomKeyMapModifier), value.Value))
            {
                // Invalid input falls back to modifier value 1 rather than 0.
                terminalCustomKeyMap.Modifier = (TerminalCustomKeyMapModifier)1;
            }
            else
            {
                terminalCustomKeyMap.Modifier = (TerminalCustomKeyMapModifier)value.Value;
            }
            this.DidChangeValue("customKeyModifier");
        }
    }

    /// <summary>
    /// Replacing the mapping here sends no notifications, so bound controls keep their old values
    /// until they read again.
    /// </summary>
    public TerminalCustomKeyMap TerminalCustomKeyMap
    {
        get { return terminalCustomKeyMap; }
        set { terminalCustomKeyMap = value; }
    }
}
