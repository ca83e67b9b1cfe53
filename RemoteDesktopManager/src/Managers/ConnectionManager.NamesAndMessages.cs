/*
 * Static helpers of the connection manager that build display strings for entries and decide when
 * to ask the user for a log comment. Copy names come from checking the destination group for a
 * clash and changing the candidate until none is left, either with the suffix from the options or
 * by raising the entry's number. The message methods look up an entry's open or view log options.
 * When a comment prompt is wanted, they show it and turn a cancel into a
 * UserCancelConnectionException or a cancel flag. Other members count entries, list group tabs,
 * build a vault path, pick type descriptors, log off and open an entry as another type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
  public static partial class ConnectionManager
  {
    /// <summary>
    /// Returns connectionName unchanged when no entry of the same type and name is in
    /// destinationGroup; otherwise it keeps changing the candidate until it is free. In simple mode
    /// with a suffix option of " - Copy", "Web" gives "Web - Copy", then "Web - Copy (2)", "Web -
    /// Copy (3)" and so on.
    /// </summary>
    public static string FormatCopyName(string connectionName, ConnectionType connectionType, string destinationGroup, ConnectionEngine engine = null)
    {
      // A null engine falls back to the current UI engine.
      if (engine == null)
        engine = EngineCurrencyManager.CurrentUIEngine;

      string name = connectionName;
      int i = 1;
      // VPN entries are matched on their parent group name and every other type on Group. The
      // group's entries are collected once, so candidates are checked only against entries that
      // existed when the call began.
      var connection = engine.Connections.Where(x => (connectionType == ConnectionType.VPNEntry ? x.ParentGroupName : x.Group) == destinationGroup).ToArray();

      // Both name and type must match for a clash, so a copy may share its name with an entry of
      // another type in the same group.
      while (connection.Count(x => x.Name == name && x.ConnectionType == connectionType) > 0)
      {
        if (OptionManager.Options.DuplicateEntrySuffixMethod == DuplicateEntrySuffixMethod.Advanced)
        {
          // Advanced mode feeds the previous candidate back in, so each pass adds one to the
          // number it produced: "Srv1" becomes "Srv2", then "Srv3".
          name = NextIncrementalName(name, OptionManager.Options.CustomRegex);
        }
        else
        {
          // The first retry uses the suffix with no number; i then starts the bracketed count at
          // 2.
          if (i == 1)
          {
            // The suffix is expanded for environment variables on each use and is appended to the
            // original name, not to the previous candidate.
            name = string.Format("{0}{1}", connectionName, VariableManager.ExpandEnvironmentVariables(OptionManager.Options.DuplicateEntrySuffix));
            i++;
          }
          else
          {
            // i++ supplies the current count and then raises it for the next pass.
            name = string.Format("{0}{1} ({2})", connectionName, VariableManager.ExpandEnvironmentVariables(OptionManager.Options.DuplicateEntrySuffix), i++);
          }
        }
      }

      return name;
    }

    /// <summary>
    /// The advanced copy name: the name with its number raised by one, keeping its width ("Server09"
    /// gives "Server10"). The number is the first group of customRegex when that matches, else the last
    /// run of digits; a name without one is the first of its kind, so the copy gets " 2".
    /// </summary>
    private static string NextIncrementalName(string name, string customRegex)
    {
      // A null or empty customRegex skips the custom match entirely.
      var match = string.IsNullOrEmpty(customRegex) ? null : System.Text.RegularExpressions.Regex.Match(name, customRegex);
      // Only a successful first capture group counts. A pattern without a group, or one whose
      // group did not take part, falls through to the digit search.
      var number = match is { Success: true } && match.Groups.Count > 1 && match.Groups[1].Success ? match.Groups[1] : null;
      // A captured group that is not a whole long, such as "v1a", also falls back to the digit
      // search.
      if (number == null || !long.TryParse(number.Value, out _))
      {
        // The negative lookahead keeps only the digit run with no digit after it, so
        // "Rack2-Unit07" yields "07".
        var digits = System.Text.RegularExpressions.Regex.Match(name, @"\d+(?!.*\d)");
        if (!digits.Success)
          return name + " 2";
        number = digits;
      }

      // A digit run too long for a long fails to parse, and long.MaxValue would overflow on +1;
      // both are handled like a name with no number.
      if (!long.TryParse(number.Value, out var value) || value == long.MaxValue)
        return name + " 2";

      // PadLeft keeps leading zeros up to the old width, and a number that grows past that width
      // is not cut, so "Srv99" becomes "Srv100".
      var next = (value + 1).ToString().PadLeft(number.Length, '0');
      // Only the matched span is replaced; text before and after it, including text the custom
      // pattern matched outside its group, is kept as is.
      return name.Substring(0, number.Index) + next + name.Substring(number.Index + number.Length);
    }

    /// <summary>
    /// Takes the name and type from the entry itself.
    /// </summary>
    public static string FormatCopyName(Connection connection, string destinationGroup, ConnectionEngine engine = null)
    {
      return FormatCopyName(connection.Name, connection.ConnectionType, destinationGroup, engine);
    }

    /// <summary>
    /// Unlike FormatCopyName, this checks for no clash and never adds a count; it appends the
    /// expanded suffix once.
    /// </summary>
    public static string FormatDuplicateConnectionLabel(string connectionName)
    {
      return string.Format("{0}{1}", connectionName, VariableManager.ExpandEnvironmentVariables(OptionManager.Options.DuplicateEntrySuffix));
    }

    /// <summary>
    /// Builds a breadcrumb from the vault or data source name and then each level of GroupMain,
    /// joined by " ▸ ".
    /// </summary>
    public static string GetConnectionPath(Connection connection)
    {
      List<string> routeBranches = new List<string>();

      // Private is tested first, so it wins when an entry is also marked global.
      if (connection.IsPrivate)
      {
        routeBranches.Add(UIResources.lblPrivateVault);
      }
      else if (connection.IsGlobal)
      {
        routeBranches.Add(UIResources.gbSystemVault);
      }
      else
      {
        string rootConnectionName = EngineCurrencyManager.EngineOrDefault(connection).RootConnection.Name;

        // A root that still has the default name, compared without regard to case, or that has no
        // name is shown under the name of the static DataSource instead, not the engine's.
        if (string.Equals(rootConnectionName, RootConnectionManager.DEFAULT_ROOT_NAME, StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(rootConnectionName))
        {
          rootConnectionName = ConnectionManager.DataSource.Name;
        }

        routeBranches.Add(rootConnectionName);
      }

      // Entries with no GroupMain get a path made of the first part alone.
      if (!string.IsNullOrEmpty(connection.GroupMain))
      {
        routeBranches.AddRange(GroupConnectionManager.SplitGroup(connection.GroupMain, false));
      }

      return string.Join(" ▸ ", routeBranches);
    }

    /// <summary>
    /// Maps an item kind to the descriptors of its type manager. Each call returns a new array, and
    /// a kind not listed gives an empty array rather than null.
    /// </summary>
    public static IConnectionTypeDescriptor[] GetDescriptors(ItemTypeEnum itemTypeEnum)
    {
      switch (itemTypeEnum)
      {
        case ItemTypeEnum.ConnectionItemType:
          return ConnectionTypeManager.Descriptors.ToArray();
        case ItemTypeEnum.ContactItemType:
          return ContactTypeManager.Descriptors.ToArray();
        case ItemTypeEnum.CredentialItemType:
          return CredentialTypeManager.Descriptors.ToArray();
        case ItemTypeEnum.DocumentItemType:
          return DocumentTypeManager.Descriptors.ToArray();
        case ItemTypeEnum.GroupItemType:
          return GroupConnectionTypeManager.Descriptors.ToArray();
        case ItemTypeEnum.DataEntryItemType:
          return DataEntryConnectionTypeManager.Descriptors.ToArray();
        case ItemTypeEnum.SessionToolItemType:
          return SessionToolTypeManager.Descriptors.ToArray();
        case ItemTypeEnum.SyncType:
          return SyncTypeManager.Descriptors.ToArray();
        case ItemTypeEnum.VPNEntry:
          return VPNManager.Descriptors.ToArray();
        default:
          return new IConnectionTypeDescriptor[0];
      }
    }

    /// <summary>
    /// Counts entries that are sessions, data entries or credentials; entries of any other kind are
    /// not counted. Null or empty input gives 0.
    /// </summary>
    public static int GetEntryCount(Connection[] connectionItems)
    {
      if (ArrayUtils.IsNullOrEmpty(connectionItems))
      {
        return 0;
      }

      // Count tests each entry once, so an entry that passes more than one check is still counted
      // once.
      return connectionItems.Count(connection => ConnectionDefinitionManager.IsSessionType(connection, true) || ConnectionDefinitionManager.IsDataEntryType(connection, true) || ConnectionDefinitionManager.IsCredentialType(connection, true));
    }

    /// <summary>
    /// Any selection that is not a Connection, including null, gives null.
    /// </summary>
    public static string GetGroupName(object selectedItem)
    {
      Connection connection = selectedItem as Connection;
      if (connection == null)
      {
        return null;
      }

      return connection.GroupMain;
    }

    /// <summary>
    /// Collects the distinct non-empty GroupTab values in the order they first appear among the
    /// engine's entries; a null engine means the current UI engine.
    /// </summary>
    public static string[] GetGroupTabs(ConnectionEngine engine)
    {
      if (engine == null)
        engine = EngineCurrencyManager.CurrentUIEngine;

      List<string> tabs = new List<string>();

      foreach (Connection connection in engine.Connections)
      {
        if (!string.IsNullOrEmpty(connection.GroupTab))
        {
          // IndexOf uses ordinary case-sensitive string equality, so tabs that differ only in case
          // are both kept.
          if (tabs.IndexOf(connection.GroupTab) < 0)
          {
            tabs.Add(connection.GroupTab);
          }
        }
      }

      return tabs.ToArray();
    }

    /// <summary>
    /// Any selection that is not a Connection, including null, gives null.
    /// </summary>
    public static string GetId(object selectedItem)
    {
      Connection connection = selectedItem as Connection;
      
      if (connection == null)
      {
        return null;
      }
      
      return connection.IDString;
    }

    /// <summary>
    /// Returns the comment typed before opening, or null when there is no entry, no open-log
    /// options or no prompt is asked for. Cancelling the prompt throws
    /// UserCancelConnectionException, so a null result never means the user cancelled.
    /// </summary>
    public static OpenSessionComment GetMessageOpenSession(Connection connection, string message = null, string ticketNumber = null)
    {
      if (connection == null)
      {
        return null;
      }

      ConnectionLogOptions logOption = LogManager.GetOpenLogOptions(connection);

      if (logOption == null)
      {
        return null;
      }

      if (logOption.PromptComment)
      {
        OpenSessionComment openSessionComment;
        if (TryPromptConnectionLogOpenConnectionComment(out openSessionComment, logOption, connection.GetNameLabel(), message, ticketNumber))
        {
          return openSessionComment;
        }

        throw new UserCancelConnectionException();
      }

      return null;
    }

    /// <summary>
    /// Runs the whole check through ThreadManager.Invoke and passes results out through captured
    /// locals, since a lambda cannot assign out parameters. Unlike GetMessageOpenSession, it does
    /// not consult PromptComment and reports a cancel through the cancel flag instead of throwing.
    /// </summary>
    public static OpenSessionComment GetMessageOpenSessionFormBrowserExtension(Connection connection, out bool cancel, ConnectionEngine engine = null)
    {
      bool cancelResult= false;
      OpenSessionComment prompt = null;

      ThreadManager.Invoke(() =>
      {
        if (connection == null)
        {
          return;
        }

        // The prompt is shown only when the entry's events ask for it on browser extension links;
        // otherwise the result is no comment and no cancel.
        if (!connection.Events.OpenCommentPromptOnBrowserExtensionLink)
        {
          return;
        }

        // A null engine falls back to the engine of the entry or the default one.
        if(engine == null)
          engine = EngineCurrencyManager.EngineOrDefault(connection);

        ConnectionLogOptions logOption = LogManager.GetOpenLogOptions(connection, engine);

        if (logOption == null)
        {
          return;
        }

        OpenSessionComment openSessionComment;
        if (TryPromptConnectionLogOpenConnectionComment(out openSessionComment, logOption, connection.GetNameFormatted()))
        {
          prompt = openSessionComment;
          return;
        }
        else
        {
          cancelResult = true;
        }
      });

      // cancel ends up true only when a prompt was shown and declined.
      cancel = cancelResult;
      return prompt;
    }

    /// <summary>
    /// Follows the same flow as GetMessageOpenSession, but with the view-log options and the
    /// entry's CredentialViewedPrompt text passed to the prompt.
    /// </summary>
    public static OpenSessionComment GetMessagePasswordRevealed(Connection connection)
    {
      if (connection == null)
      {
        return null;
      }

      ConnectionLogOptions logOption = LogManager.GetViewLogOptions(connection);

      if (logOption == null)
      {
        return null;
      }

      if (logOption.PromptComment)
      {
        OpenSessionComment openSessionComment;
        if (TryPromptConnectionLogOpenConnectionComment(out openSessionComment, logOption, connection.GetNameLabel(), null, null, connection.Events.CredentialViewedPrompt))
        {
          return openSessionComment;
        }

        throw new UserCancelConnectionException();        
      }

      return null;
    }

    /// <summary>
    /// Decides on a comment prompt when a password is viewed, taking into account the credential
    /// entry the password comes from.
    /// </summary>
    public static OpenSessionComment GetMessagePasswordViewed(Connection connection, ConnectionEngine engine = null)
    {
      if (connection == null)
      {
        return null;
      }

      if (engine == null)
        engine = EngineCurrencyManager.EngineOrDefault(connection);

      // With a hub data source while the main data source is offline, no prompt is shown at all.
      if (engine.DataSource.IsHub && ConnectionManager.DataSource.IsOffline)
      {
        return null;
      }

      var credentialConnectionID = connection.CredentialConnectionID;
      Connection credentialConnection = null;

      // A data entry holding a credential takes the linked ID from its data entry, and failing
      // that, one with a send-key part uses the send-key credential. Other entries keep their own
      // CredentialConnectionID.
      if (connection.ConnectionType == ConnectionType.DataEntry)
      {
        if (connection.DataEntry.ConnectionTypeInfos.Any(c => c.DataEntryConnectionType == DataEntryConnectionType.Credential))
        {
          credentialConnectionID = connection.DataEntry.CredentialConnectionID;
        }
        else if (connection.DataEntry.ConnectionTypeInfos.Any(c => c.DataEntryConnectionType == DataEntryConnectionType.SendKey))
        {
          credentialConnectionID = connection.DataEntry.SendKeyCredentialConnectionID;
        }
      }

      if (!string.IsNullOrEmpty(credentialConnectionID))
      {
        // The lookup goes through the default engine of the given engine.
        credentialConnection = engine.DefaultEngine.FindConnection(credentialConnectionID);
      }

      // A private vault search string takes precedence: its result replaces any credential found
      // above.
      if (!string.IsNullOrEmpty(connection.CredentialPrivateVaultSearchString))
      {
        PrivateVaultSearchParameter parameters = new PrivateVaultSearchParameter
        {
          SearchString = connection.CredentialPrivateVaultSearchString,
          ConnectionTypes = new ConnectionType[] { ConnectionType.Credential }
        };

        PrivateSearchStringResult connectionID = PrivateConnectionManager.FindConnectionIDByName(parameters);

        credentialConnection = EngineCurrencyManager.PrivateVaultEngine.FindConnection(connectionID?.GetConnectionID(false,false,false));
      }

      ConnectionLogOptions logOption = LogManager.GetViewLogOptions(connection);
      if (logOption == null)
      {
        return null;
      }

      // With a linked credential, a prompt is shown when either the entry's or the credential's
      // view options ask for one. A credential without view options counts as not asking.
      if (credentialConnection != null)
      {
        if (!logOption.PromptComment && !(LogManager.GetViewLogOptions(credentialConnection)?.PromptComment ?? false))
          return null;

        OpenSessionComment openSessionComment;
        // This branch labels the prompt with the formatted name, while the branch below uses the
        // name label.
        if (TryPromptConnectionLogOpenConnectionComment(out openSessionComment, logOption, connection.GetNameFormatted(), null, null, connection.Events.CredentialViewedPrompt))
        {
          return openSessionComment;
        }

        throw new UserCancelConnectionException();        
      }

      // With no linked credential, only the entry's own options decide.
      if (logOption.PromptComment)
      {
        OpenSessionComment openSessionComment;
        if (TryPromptConnectionLogOpenConnectionComment(out openSessionComment, logOption, connection.GetNameLabel(), null, null, connection.Events.CredentialViewedPrompt))
        {
          return openSessionComment;
        }

        throw new UserCancelConnectionException();
      }

      return null;
    }

    /// <summary>
    /// Raises CurrentConnectionChanged only when it has subscribers, so an event with no handlers
    /// is never invoked.
    /// </summary>
    public static void InvokeConnectionChanged()
    {
      if (CurrentConnectionChanged != null)
      {
        CurrentConnectionChanged();
      }
    }

    /// <summary>
    /// Returns true as soon as one entry uses external display mode; null or empty input gives
    /// false.
    /// </summary>
    public static bool IsDisplayExternal(Connection[] currentConnections)
    {
      if (currentConnections == null)
      {
        return false;
      }

      foreach (Connection connection in currentConnections)
      {
        if (connection.DisplayMode == ConnectionDisplayMode.External)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Forwards to ItemTypeManager, passing a null engine on as is.
    /// </summary>
    public static bool IsExcludedType(string typeID, ConnectionEngine engine = null)
    {
      return ItemTypeManager.IsExcludedType(typeID, engine);
    }

    /// <summary>
    /// Forwards to ItemTypeManager, passing a null engine on as is.
    /// </summary>
    public static bool IsExcludedType(IConnectionTypeDescriptor descriptor, ConnectionEngine engine = null)
    {
      return ItemTypeManager.IsExcludedType(descriptor, engine);
    }

    /// <summary>
    /// The trailing ';' lets a prefix test match only whole segments: with bad group "A", "AB"
    /// becomes "AB;" and matches neither "A\" nor "A;", so it is allowed.
    /// </summary>
    public static bool IsGroupAllowed(string group, List<Connection> badGroups)
    {
      string groupPlus = group + @";";

      // With bad group "A", "A\B" gives "A\B;" and is refused here, as is any deeper level.
      if (badGroups.Any(g => groupPlus.StartsWith(g.Group + @"\", StringComparison.Ordinal))) //we exclude the whole group and subgroup
      {
        return false;
      }

      // Here "A" itself, as "A;", is refused. Both tests are ordinal, so case must match.
      if (badGroups.Any(g => groupPlus.StartsWith(g.Group + @";", StringComparison.Ordinal))) //we exclude one group and keep the subgroup
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Determines whether the specified connection item is ready to open based on connection type and other criteria.
    /// </summary>
    /// <param name="connection">The connection item to check.</param>
    /// <returns><c>true</c> if the connection item is complete and ready to open; otherwise, <c>false</c>.</returns>
    public static bool IsReadyToOpen(Connection connection)
    {
      // A null entry counts as ready, and only Azure Storage entries are checked further.
      if (connection == null)
      {
        return true;
      }

      if (connection.ConnectionType == ConnectionType.AzureStorage)
      {
        if (connection.AzureStorage.UseDevelopmentStorage) // DevelopmentStorage is not supported with this method and have an explicit warning message
        {
          // The error is shown to the user here, so callers need only stop on false.
          UIManager.ShowErrorMessage(MsgResources.DevelopmentStorageIsNoLongerSupported);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Answers by membership of the type in supportedByGateway.
    /// </summary>
    public static bool IsSupportedByDaldevelGateway(this ConnectionType connectionType)
    {
      return supportedByGateway.Contains(connectionType);
    }

    /// <summary>
    /// Looks the ID up in the data source engine and lets ConnectionDefinitionManager decide on the
    /// entry it finds.
    /// </summary>
    public static bool IsVPNType(string connectionID, bool checkForTemplate = true)
    {
      return ConnectionDefinitionManager.IsVPNType(EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID));
    }

    /// <summary>
    /// Fills the engine's data source settings from the offline store only when they are not loaded
    /// yet; a null engine does nothing.
    /// </summary>
    public static void LoadDataSourceSettingsFromOfflineIfNotYetLoaded(ConnectionEngine engine)
    {
      if (engine == null)
      {
        return;
      }

      if (engine.Context.IsDataSourceSettingsLoaded)
      {
        return;
      }

      engine.Context.DataSourceSettings = OfflineManager.GetDataSourceSettings(engine);
    }

    /// <summary>
    /// Runs through ThreadManager.Invoke and saves states before logging off, using the given
    /// engine's data source when it has one and the static DataSource otherwise.
    /// </summary>
    public static void Logoff(bool clearAuthContext = true, bool skipRefreshView = false, ConnectionEngine engine = null)
    {
      ThreadManager.Invoke(() =>
      {
        SaveStates(true);
        if(engine?.DataSource != null)
          engine.DataSource.Logoff(true, clearAuthContext);
        else
          DataSource.Logoff(true, clearAuthContext);
        IsReady = false;
        // A newly generated Guid is very unlikely to equal the ID of any real data source, so
        // LoadedDataSourceID no longer names one after logoff.
        LoadedDataSourceID = Guid.NewGuid();
        if (!skipRefreshView)
        {
          // IsInLogOffState is set only around the refresh, and the finally clears it even when
          // RefreshView throws.
          IsInLogOffState = true;
          try
          {
            UIManager.RefreshView();
          }
          finally
          {
            IsInLogOffState = false;
          }
        }
      });
    }

    /// <summary>
    /// Clones the entry into the target type, carries over SSH key settings where needed and opens
    /// the clone.
    /// </summary>
    public static void OpenAsConnectionType(Connection currentConnection, ConnectionType connectionType, DefaultBoolean forceAllowMultipleConnections = DefaultBoolean.Unspecified)
    {
      Connection newConnection = currentConnection.CloneToOtherType(true, false, connectionType);

      // For SSH, Telnet/RLogin and raw TCP shells opened as SFTP or SCP, the terminal's private
      // key and agent choice are copied onto the clone's Ftp or Scp settings. Every other
      // combination relies on the clone alone.
      switch (currentConnection.ConnectionType)
      {
        case ConnectionType.SSHShell:
        case ConnectionType.TelnetRLoginShell:
        case ConnectionType.RAWTCPShell:
          {
            if (connectionType == ConnectionType.SFTP)
            {
              newConnection.Ftp.SetPrivateKey(currentConnection.Terminal.ToPrivateKey());
              newConnection.Ftp.UseSshAuthenticationAgent = currentConnection.Terminal.TryAgent;
            }
            else if (connectionType == ConnectionType.SCP)
            {
              newConnection.Scp.SetPrivateKey(currentConnection.Terminal.ToPrivateKey());
              newConnection.Scp.UseSshAuthenticationAgent = currentConnection.Terminal.TryAgent;
            }
          }
          break;
      }

      // This is always assigned, so Unspecified also replaces whatever value the clone carried.
      newConnection.MetaInformation.AllowMultipleConnections = forceAllowMultipleConnections;
      ActionManager.OpenConnection(newConnection, new OpenConnectionParameter(OpenConnectionMode.Default));
    }

    /// <summary>
    /// Opens with Default mode.
    /// </summary>
    public static ConnectionResult OpenConnection(Connection connection)
    {
      return OpenConnection(connection, OpenConnectionMode.Default);
    }

    /// <summary>
    /// Wraps the mode in an OpenConnectionParameter and passes null for the last argument of the
    /// full overload.
    /// </summary>
    public static ConnectionResult OpenConnection(Connection connection, OpenConnectionMode mode)
    {
      return OpenConnection(connection, new OpenConnectionParameter(mode), null);
    }
  }
}
