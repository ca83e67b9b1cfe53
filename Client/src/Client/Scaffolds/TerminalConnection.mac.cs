/*
 * Exposes connection settings to Cocoa key-value coding and observing by forwarding each exported
 * property to the object held in cd6640f1485045441103803d73dbb1d19, which is where the values are
 * actually stored. Getters fall back to a default when that object is null. Setters write through
 * only when the value differs. Around each write, a setter first raises the Cocoa will-change
 * notification under the exported key, then the did-change notification, and then calls
 * OnPropertyChanged with the C# property name. Each property below repeats this same shape, so a
 * change to the pattern has to be made in all of them.
 */
using Foundation;

namespace Client.Scaffolds
{
    public partial class TerminalConnectionMacModel : NSObject
    {
        /// <summary>
        /// The Export key is the name that Cocoa bindings and observers use. It has to match the
        /// strings passed to WillChangeValue and DidChangeValue exactly, or observers of this key
        /// are not notified. OnPropertyChanged takes the PascalCase C# name instead, so renaming
        /// the property means updating all three strings.
        /// </summary>
        [Export("gssApiCredentialDelegation")]
        public bool GssApiCredentialDelegation
        {
          // With no backing object the getter reports false rather than throwing, so a binding
          // that reads before the object is assigned gets false.
          get => this.cd6640f1485045441103803d73dbb1d19?.GssApiCredentialDelegation ?? false;
          set
          {
            // The setter reads the backing object directly, with no null fallback as in the
            // getter, so the backing object has to be assigned before any value is set. The
            // comparison means that setting the current value again sends no notifications.
            if (this.cd6640f1485045441103803d73dbb1d19.GssApiCredentialDelegation != value)
            {
              // The will-change call comes before the assignment so that observers asking for the
              // old value still see it. The did-change call follows the assignment so that they
              // then read the new one. Swapping the order would give observers the wrong values.
              WillChangeValue("gssApiCredentialDelegation");
              this.cd6640f1485045441103803d73dbb1d19.GssApiCredentialDelegation = value;
              DidChangeValue("gssApiCredentialDelegation");
              // This is called only after the Cocoa notifications, so any listener on the C# name
              // sees the value already stored.
              OnPropertyChanged("GssApiCredentialDelegation");
            }
          }
        }

    [Export("hideOnConnect")]
    public bool HideOnConnect
    {
      get => this.cd6640f1485045441103803d73dbb1d19?.HideOnConnect ?? false;
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.HideOnConnect != value)
        {
          WillChangeValue("hideOnConnect");
          this.cd6640f1485045441103803d73dbb1d19.HideOnConnect = value;
          DidChangeValue("hideOnConnect");
          OnPropertyChanged("HideOnConnect");
        }
      }
    }

    [Export("host")]
    public string Host
    {
      // String getters have three outcomes: null when there is no backing object, the empty string
      // when the backing object holds null, and otherwise the stored text. A reader therefore
      // cannot tell a stored null from a stored empty string.
      get => this.cd6640f1485045441103803d73dbb1d19 == null ? null : (this.cd6640f1485045441103803d73dbb1d19.Host ?? string.Empty);
      set
      {
        // The comparison is against the stored value, not against the getter's result. For
        // example, if Host is stored as null and "" is set, null != "" is true, so "" is stored
        // and notifications fire, even though the getter returned "" both before and after.
        // Setting null over a stored null sends nothing.
        if (this.cd6640f1485045441103803d73dbb1d19.Host != value)
        {
          WillChangeValue("host");
          this.cd6640f1485045441103803d73dbb1d19.Host = value;
          DidChangeValue("host");
          OnPropertyChanged("Host");
        }
      }
    }

    [Export("hostPort")]
    public int HostPort
    {
      // For numeric properties 0 is the fallback, so a reader cannot tell a missing backing object
      // from a stored 0.
      get => this.cd6640f1485045441103803d73dbb1d19?.HostPort ?? 0;
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.HostPort != value)
        {
          WillChangeValue("hostPort");
          this.cd6640f1485045441103803d73dbb1d19.HostPort = value;
          DidChangeValue("hostPort");
          OnPropertyChanged("HostPort");
        }
      }
    }

    /// <summary>
    /// The key keeps the mixed casing "implicitCRinLF". The same spelling must be used in both
    /// notification calls below.
    /// </summary>
    [Export("implicitCRinLF")]
    public bool ImplicitCRinLF
    {
      get => this.cd6640f1485045441103803d73dbb1d19?.ImplicitCRinLF ?? false;
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.ImplicitCRinLF != value)
        {
          WillChangeValue("implicitCRinLF");
          this.cd6640f1485045441103803d73dbb1d19.ImplicitCRinLF = value;
          DidChangeValue("implicitCRinLF");
          OnPropertyChanged("ImplicitCRinLF");
        }
      }
    }

    /// <summary>
    /// The mirror-image key "implicitLFinCR" differs from the one above only in letter order, so
    /// the two are easy to swap by mistake when editing the notification strings.
    /// </summary>
    [Export("implicitLFinCR")]
    public bool ImplicitLFinCR
    {
      get => this.cd6640f1485045441103803d73dbb1d19?.ImplicitLFinCR ?? false;
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.ImplicitLFinCR != value)
        {
          WillChangeValue("implicitLFinCR");
          this.cd6640f1485045441103803d73dbb1d19.ImplicitLFinCR = value;
          DidChangeValue("implicitLFinCR");
          OnPropertyChanged("ImplicitLFinCR");
        }
      }
    }

    /// <summary>
    /// The ID is stored as a plain string. Nothing here checks that it refers to anything.
    /// </summary>
    [Export("linkedProxyID")]
    public string LinkedProxyID
    {
      get => this.cd6640f1485045441103803d73dbb1d19 == null ? null : (this.cd6640f1485045441103803d73dbb1d19.LinkedProxyID ?? string.Empty);
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.LinkedProxyID != value)
        {
          WillChangeValue("linkedProxyID");
          this.cd6640f1485045441103803d73dbb1d19.LinkedProxyID = value;
          DidChangeValue("linkedProxyID");
          OnPropertyChanged("LinkedProxyID");
        }
      }
    }

    [Export("locallyManagedTCPKeepalive")]
    public bool LocallyManagedTCPKeepalive
    {
      get => this.cd6640f1485045441103803d73dbb1d19?.LocallyManagedTCPKeepalive ?? false;
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.LocallyManagedTCPKeepalive != value)
        {
          WillChangeValue("locallyManagedTCPKeepalive");
          this.cd6640f1485045441103803d73dbb1d19.LocallyManagedTCPKeepalive = value;
          DidChangeValue("locallyManagedTCPKeepalive");
          OnPropertyChanged("LocallyManagedTCPKeepalive");
        }
      }
    }

    /// <summary>
    /// LogFilename and LogPath are separate stored strings. This class never combines them.
    /// </summary>
    [Export("logFilename")]
    public string LogFilename
    {
      get => this.cd6640f1485045441103803d73dbb1d19 == null ? null : (this.cd6640f1485045441103803d73dbb1d19.LogFilename ?? string.Empty);
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.LogFilename != value)
        {
          WillChangeValue("logFilename");
          this.cd6640f1485045441103803d73dbb1d19.LogFilename = value;
          DidChangeValue("logFilename");
          OnPropertyChanged("LogFilename");
        }
      }
    }

    [Export("logPath")]
    public string LogPath
    {
      get => this.cd6640f1485045441103803d73dbb1d19 == null ? null : (this.cd6640f1485045441103803d73dbb1d19.LogPath ?? string.Empty);
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.LogPath != value)
        {
          WillChangeValue("logPath");
          this.cd6640f1485045441103803d73dbb1d19.LogPath = value;
          DidChangeValue("logPath");
          OnPropertyChanged("LogPath");
        }
      }
    }

    [Export("logPathSFTP")]
    public string LogPathSFTP
    {
      get => this.cd6640f1485045441103803d73dbb1d19 == null ? null : (this.cd6640f1485045441103803d73dbb1d19.LogPathSFTP ?? string.Empty);
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.LogPathSFTP != value)
        {
          WillChangeValue("logPathSFTP");
          this.cd6640f1485045441103803d73dbb1d19.LogPathSFTP = value;
          DidChangeValue("logPathSFTP");
          OnPropertyChanged("LogPathSFTP");
        }
      }
    }

    [Export("logToFileSFTP")]
    public bool LogToFileSFTP
    {
      get => this.cd6640f1485045441103803d73dbb1d19?.LogToFileSFTP ?? false;
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.LogToFileSFTP != value)
        {
          WillChangeValue("logToFileSFTP");
          this.cd6640f1485045441103803d73dbb1d19.LogToFileSFTP = value;
          DidChangeValue("logToFileSFTP");
          OnPropertyChanged("LogToFileSFTP");
        }
      }
    }

    /// <summary>
    /// The value is passed straight through with no range check, so a negative or zero count
    /// reaches the backing object as given.
    /// </summary>
    [Export("maxScrollbackLines")]
    public int MaxScrollbackLines
    {
      get => this.cd6640f1485045441103803d73dbb1d19?.MaxScrollbackLines ?? 0;
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.MaxScrollbackLines != value)
        {
          WillChangeValue("maxScrollbackLines");
          this.cd6640f1485045441103803d73dbb1d19.MaxScrollbackLines = value;
          DidChangeValue("maxScrollbackLines");
          OnPropertyChanged("MaxScrollbackLines");
        }
      }
    }

    /// <summary>
    /// Like the other numeric settings, this is stored as given with no lower bound applied here.
    /// </summary>
    [Export("minimumDiffieHellmanKeySizeValue")]
    public int MinimumDiffieHellmanKeySizeValue
    {
      get => this.cd6640f1485045441103803d73dbb1d19?.MinimumDiffieHellmanKeySizeValue ?? 0;
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.MinimumDiffieHellmanKeySizeValue != value)
        {
          WillChangeValue("minimumDiffieHellmanKeySizeValue");
          this.cd6640f1485045441103803d73dbb1d19.MinimumDiffieHellmanKeySizeValue = value;
          DidChangeValue("minimumDiffieHellmanKeySizeValue");
          OnPropertyChanged("MinimumDiffieHellmanKeySizeValue");
        }
      }
    }

    [Export("noShell")]
    public bool NoShell
    {
      get => this.cd6640f1485045441103803d73dbb1d19?.NoShell ?? false;
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.NoShell != value)
        {
          WillChangeValue("noShell");
          this.cd6640f1485045441103803d73dbb1d19.NoShell = value;
          DidChangeValue("noShell");
          OnPropertyChanged("NoShell");
        }
      }
    }

    [Export("overrideTerminalName")]
    public string OverrideTerminalName
    {
      get => this.cd6640f1485045441103803d73dbb1d19 == null ? null : (this.cd6640f1485045441103803d73dbb1d19.OverrideTerminalName ?? string.Empty);
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.OverrideTerminalName != value)
        {
          WillChangeValue("overrideTerminalName");
          this.cd6640f1485045441103803d73dbb1d19.OverrideTerminalName = value;
          DidChangeValue("overrideTerminalName");
          OnPropertyChanged("OverrideTerminalName");
        }
      }
    }

    /// <summary>
    /// The stored string is returned by this getter without change to any caller that reads the
    /// "password" key through key-value coding.
    /// </summary>
    [Export("password")]
    public string Password
    {
      get => this.cd6640f1485045441103803d73dbb1d19 == null ? null : (this.cd6640f1485045441103803d73dbb1d19.Password ?? string.Empty);
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.Password != value)
        {
          WillChangeValue("password");
          this.cd6640f1485045441103803d73dbb1d19.Password = value;
          DidChangeValue("password");
          OnPropertyChanged("Password");
        }
      }
    }

    /// <summary>
    /// The integer goes through unchanged. No unit conversion or clamping happens in this class.
    /// </summary>
    [Export("passwordDelay")]
    public int PasswordDelay
    {
      get => this.cd6640f1485045441103803d73dbb1d19?.PasswordDelay ?? 0;
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.PasswordDelay != value)
        {
          WillChangeValue("passwordDelay");
          this.cd6640f1485045441103803d73dbb1d19.PasswordDelay = value;
          DidChangeValue("passwordDelay");
          OnPropertyChanged("PasswordDelay");
        }
      }
    }

    /// <summary>
    /// As with PasswordDelay, the value is stored as given and a change is announced only when it
    /// differs.
    /// </summary>
    [Export("pasteDelay")]
    public int PasteDelay
    {
      get => this.cd6640f1485045441103803d73dbb1d19?.PasteDelay ?? 0;
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.PasteDelay != value)
        {
          WillChangeValue("pasteDelay");
          this.cd6640f1485045441103803d73dbb1d19.PasteDelay = value;
          DidChangeValue("pasteDelay");
          OnPropertyChanged("PasteDelay");
        }
      }
    }

    /// <summary>
    /// No length check is made, so a string of any length, including empty, is accepted as the ping
    /// character.
    /// </summary>
    [Export("pingCharacter")]
    public string PingCharacter
    {
      get => this.cd6640f1485045441103803d73dbb1d19 == null ? null : (this.cd6640f1485045441103803d73dbb1d19.PingCharacter ?? string.Empty);
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.PingCharacter != value)
        {
          WillChangeValue("pingCharacter");
          this.cd6640f1485045441103803d73dbb1d19.PingCharacter = value;
          DidChangeValue("pingCharacter");
          OnPropertyChanged("PingCharacter");
        }
      }
    }

    [Export("privateKeyConnectionID")]
    public string PrivateKeyConnectionID
    {
      get => this.cd6640f1485045441103803d73dbb1d19 == null ? null : (this.cd6640f1485045441103803d73dbb1d19.PrivateKeyConnectionID ?? string.Empty);
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.PrivateKeyConnectionID != value)
        {
          WillChangeValue("privateKeyConnectionID");
          this.cd6640f1485045441103803d73dbb1d19.PrivateKeyConnectionID = value;
          DidChangeValue("privateKeyConnectionID");
          OnPropertyChanged("PrivateKeyConnectionID");
        }
      }
    }

    /// <summary>
    /// The key data is kept as a string on the backing object and compared by value, so setting the
    /// same text again sends no notifications.
    /// </summary>
    [Export("privateKeyData")]
    public string PrivateKeyData
    {
      get => this.cd6640f1485045441103803d73dbb1d19 == null ? null : (this.cd6640f1485045441103803d73dbb1d19.PrivateKeyData ?? string.Empty);
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.PrivateKeyData != value)
        {
          WillChangeValue("privateKeyData");
          this.cd6640f1485045441103803d73dbb1d19.PrivateKeyData = value;
          DidChangeValue("privateKeyData");
          OnPropertyChanged("PrivateKeyData");
        }
      }
    }

    [Export("privateKeyFileName")]
    public string PrivateKeyFileName
    {
      get => this.cd6640f1485045441103803d73dbb1d19 == null ? null : (this.cd6640f1485045441103803d73dbb1d19.PrivateKeyFileName ?? string.Empty);
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.PrivateKeyFileName != value)
        {
          WillChangeValue("privateKeyFileName");
          this.cd6640f1485045441103803d73dbb1d19.PrivateKeyFileName = value;
          DidChangeValue("privateKeyFileName");
          OnPropertyChanged("PrivateKeyFileName");
        }
      }
    }

    [Export("privateKeyPassPhrase")]
    public string PrivateKeyPassPhrase
    {
      get => this.cd6640f1485045441103803d73dbb1d19 == null ? null : (this.cd6640f1485045441103803d73dbb1d19.PrivateKeyPassPhrase ?? string.Empty);
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.PrivateKeyPassPhrase != value)
        {
          WillChangeValue("privateKeyPassPhrase");
          this.cd6640f1485045441103803d73dbb1d19.PrivateKeyPassPhrase = value;
          DidChangeValue("privateKeyPassPhrase");
          OnPropertyChanged("PrivateKeyPassPhrase");
        }
      }
    }

    /// <summary>
    /// This is the last property in the same pattern. Its fallback is 0 when the backing object is
    /// null.
    /// </summary>
    [Export("privateKeyPassPhraseDelay")]
    public int PrivateKeyPassPhraseDelay
    {
      get => this.cd6640f1485045441103803d73dbb1d19?.PrivateKeyPassPhraseDelay ?? 0;
      set
      {
        if (this.cd6640f1485045441103803d73dbb1d19.PrivateKeyPassPhraseDelay != value)
        {
          WillChangeValue("privateKeyPassPhraseDelay");
          this.cd6640f1485045441103803d73dbb1d19.PrivateKeyPassPhraseDelay = value;
          DidChangeValue("privateKeyPassPhraseDelay");
          OnPropertyChanged("PrivateKeyPassPhraseDelay");
        }
      }
    }
  }
}
