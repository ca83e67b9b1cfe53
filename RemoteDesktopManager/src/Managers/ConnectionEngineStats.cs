using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Counts of an engine's entries by kind, for the data source's diagnostic report. SetCounts is cheap;
    /// GenerateExtendedStats also scans every entry for the $VARIABLE$ names it uses.
    /// </summary>
    public class ConnectionEngineStats
    {
        private static readonly Regex VariablePattern = new Regex(@"\$[A-Z][A-Z0-9_]*\$", RegexOptions.Compiled);

        private readonly ConnectionEngine engine;

        public ConnectionEngineStats(ConnectionEngine engine)
        {
            this.engine = engine;
        }

        public int ItemCount { get; private set; }

        /// <summary>Every entry but folders.</summary>
        public int EntryCount => this.ItemCount - this.GroupCount;

        /// <summary>VPN entries (counted among the sessions too).</summary>
        public int VPNCount { get; private set; }

        /// <summary>Synchronizer entries (counted among the sessions too).</summary>
        public int SynchronizerCount { get; private set; }

        public int PamCount { get; private set; }

        /// <summary>Credential entries holding a private (SSH) key.</summary>
        public int SSHKeyCount { get; private set; }

        public int CertificateCount { get; private set; }

        public int SessionCount { get; private set; }

        public int DataEntryCount { get; private set; }

        public int CredentialCount { get; private set; }

        public int SubConnectionCount { get; private set; }

        public int DocumentCount { get; private set; }

        public int ContactCount { get; private set; }

        public int SessionScriptToolCount { get; private set; }

        public int GroupCount { get; private set; }

        public int VirtualGroupCount { get; private set; }

        public int EntryWithVariableCount { get; private set; }

        /// <summary>Each variable name used by the entries, with the number of entries using it.</summary>
        public VariableStat[] Variables { get; private set; } = Array.Empty<VariableStat>();

        public void SetCounts()
        {
            var list = this.engine.InternalConnectionList.List.ToArray();
            this.ItemCount = list.Length;
            this.SessionCount = list.Count(c => ConnectionDefinitionManager.IsSessionType(c));
            this.DataEntryCount = list.Count(c => ConnectionDefinitionManager.IsDataEntryType(c));
            this.CredentialCount = list.Count(c => ConnectionDefinitionManager.IsCredentialType(c));
            this.SubConnectionCount = list.Count(c => c.IsSubConnection);
            this.DocumentCount = list.Count(c => ConnectionDefinitionManager.IsDocumentType(c));
            this.ContactCount = list.Count(c => ConnectionDefinitionManager.IsContactType(c));
            this.SessionScriptToolCount = list.Count(c => ConnectionDefinitionManager.IsSessionScriptToolType(c));
            this.GroupCount = list.Count(c => ConnectionDefinitionManager.IsGroupType(c));
            this.VirtualGroupCount = list.Count(c => c.IsVirtualFolder());
            this.VPNCount = list.Count(c => ConnectionDefinitionManager.IsVPNType(c, false));
            this.SynchronizerCount = list.Count(c => ConnectionDefinitionManager.IsSyncType(c));
            this.PamCount = list.Count(c => c.ConnectionType is ConnectionType.PAM or ConnectionType.PamAccount or ConnectionType.PamCertificate);
            this.SSHKeyCount = list.Count(c => ConnectionDefinitionManager.IsCredentialType(c) && c.Credentials?.CredentialType == CredentialResolverConnectionType.PrivateKey);
            this.CertificateCount = list.Count(c => c.ConnectionType == ConnectionType.PamCertificate || ConnectionDefinitionManager.IsPamCertificateType(c));
        }

        public void GenerateExtendedStats()
        {
            var counts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            var withVariables = 0;
            foreach (var connection in this.engine.InternalConnectionList.List.ToArray())
            {
                var names = VariablePattern.Matches(SerializationManager.SaveObjectToString(connection) ?? string.Empty)
                    .Select(m => m.Value.Trim('$')).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
                if (names.Length > 0)
                    withVariables++;
                foreach (var name in names)
                    counts[name] = counts.TryGetValue(name, out var count) ? count + 1 : 1;
            }

            this.EntryWithVariableCount = withVariables;
            this.Variables = counts.OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase).Select(p => new VariableStat(p.Key, p.Value)).ToArray();
        }

        public class VariableStat
        {
            public VariableStat(string name, int count)
            {
                this.Name = name;
                this.Count = count;
            }

            public string Name { get; }

            public int Count { get; }
        }
    }
}
