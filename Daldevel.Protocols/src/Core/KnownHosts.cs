/*
 * Keeps an SSH known_hosts file open with exclusive access and edits its lines in memory.
 * CreateAsync resolves the path, creates the directory and opens the file with FileShare.None,
 * retrying while another process holds it, then reads every line. Add, RemoveUnsupportedKeys and
 * Verify then work only on the in-memory list. Nothing reaches the disk until WriteAsync truncates
 * the file and writes the list back. The stream stays open, locking out other openers, until
 * DisposeAsync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    class KnownHosts : IAsyncDisposable
    {
        /// <summary>
        /// Opened once with FileShare.None and used both by the read in CreateAsync and by every
        /// WriteAsync.
        /// </summary>
        private readonly FileStream fileStream;
        private List<string> lines = new();

        private KnownHosts(FileStream fileStream)
        {
            this.fileStream = fileStream;
        }

        public static async Task<KnownHosts> CreateAsync(CancellationToken cancel)
        {
            // A path set in DaldevelProtocols.SshKnownHostsPath takes precedence over the per-user
            // default.
            string path = DaldevelProtocols.SshKnownHostsPath ?? GetKnownHostsPath();
            string dir = Path.GetDirectoryName(path);
            // A bare file name has no directory part, so no directory is created then.
            if (!String.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }

            FileStream fileStream = await CreateFileStreamAsync(path, cancel).ConfigureAwait(false);

            KnownHosts knownHosts = new KnownHosts(fileStream);
            // If reading fails, the stream is disposed before rethrowing, since no KnownHosts
            // object reaches the caller to own it.
            try
            {
                if (fileStream.Length > 0)
                {
                    // leaveOpen is true, so disposing the reader keeps the stream for later
                    // writes; -1 selects the default buffer size.
                    using (StreamReader r = new StreamReader(fileStream, null, true, -1, true))
                    {
                        string? l;
                        while ((l = await r.ReadLineAsync(cancel).ConfigureAwait(false)) != null)
                        {
                            knownHosts.lines.Add(l);
                        }
                    }
                }
            }
            catch
            {
                await fileStream.DisposeAsync().ConfigureAwait(false);
                throw;
            }

            return knownHosts;
        }

        private static async Task<FileStream> CreateFileStreamAsync(string path, CancellationToken cancel)
        {
            // Up to 10 attempts, 50 ms apart, before giving up with an IOException. Only
            // IOException is retried; other exceptions, or cancellation during the delay, end the
            // wait at once.
            int remaining = 10;
            while (remaining > 0)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    await Task.Delay(50, cancel).ConfigureAwait(false);
                }

                remaining--;
            }

            throw new IOException("Unable to get exclusive access to known_hosts file: " + path);
        }

        private static string GetKnownHostsPath()
        {
            // On non-Windows systems a missing HOME variable throws instead of falling back to
            // another directory.
            string home = OperatingSystem.IsWindows()
                ? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)
                : Environment.GetEnvironmentVariable("HOME") ?? throw new InvalidOperationException("HOME environment variable is not set.");
            return Path.Combine(home, ".ssh", "known_hosts");
        }

        public void Add(string host, int port, PublicKey hostPublicKey)
        {
            // Non-default ports use the bracketed form, e.g. host srv on port 2222 becomes
            // [srv]:2222; port 22 keeps the plain name.
            if (port != 22)
            {
                host = $"[{host}]:{port}";
            }

            string b64Key = PublicKey.Base64Blob(hostPublicKey, true);
            string newLine = $"{host} {hostPublicKey.TypeName} {b64Key}";

            if (this.lines.Count == 0)
            {
                lines.Add(newLine);
                return;
            }

            // Find if key is already there
            (int lineIndex, int lineOffset) = LineForKey(b64Key);
            // Only the first line containing the key text is examined. A key found nowhere gets a
            // line of its own.
            if (lineOffset < 0)
            {
                lines.Add(newLine);
                return;
            }

            string line = this.lines[lineIndex];
            if (line.StartsWith("@cert-authority"))
            {
                // It seems this line has the CA bit set, not adding.
                return;
            }

            // Record host names
            Match m = Regex.Match(line.Substring(0, lineOffset), @"^(\S+)\s+\S+");
            // The regex runs on the text before the key and takes its first token as the host
            // list. It requires a second token, the key type, before the key.
            if (!m.Success)
            {
                // Failed to get hostnames from line?
                return;
            }

            string hostnames = m.Groups[1].Value;
            if (hostnames.Split(',').Contains(host))
            {
                // Second line with the same key matching the same hostname
                return;
            }

            int hostnamesIndex = m.Groups[1].Index;
            // Splices the new host after the existing list, e.g. 'a,b ssh-ed25519 KEY' plus host c
            // becomes 'a,b,c ssh-ed25519 KEY'. The change stays in memory until WriteAsync.
            newLine = line.Substring(0, hostnamesIndex) + hostnames + "," + host + line.Substring(hostnamesIndex + hostnames.Length);
            this.lines[lineIndex] = newLine;
        }

        public static string FingerprintFromKey(PublicKey hostPublicKey)
        {
            WorkBuffer blob = new(100);
            hostPublicKey.AppendPublicBlob(blob);

            // The blob is hashed from its fifth byte onward, and the Base64 text has its '='
            // padding removed.
            return Convert.ToBase64String(SHA256.HashData(blob.AsSpan(4)))
                .TrimEnd('=');
        }

        private (int LineIndex, int LineOffset) LineForKey(string key)
        {
            for (int i = 0; i < this.lines.Count; i++)
            {
                // A plain substring search, so the key text may match anywhere in the line.
                int offset = this.lines[i].IndexOf(key);
                if (offset >= 0)
                {
                    return (i, offset);
                }
            }

            return (-1, -1);
        }

        public int RemoveUnsupportedKeys(string hostName, int port, string[] keys)
        {
            bool KeysContains(string key)
            {
                foreach (string k in keys)
                {
                    if (k == key)
                    {
                        return true;
                    }
                }

                return false;
            }

            if (port != 22)
            {
                hostName = $"[{hostName}]:{port}";
            }

            Regex r = new Regex(@"^(\S+)\s+(\S+)\s+([A-Za-z0-9+/=]+)");

            int removedCount = 0;

            // Walks backwards so that RemoveAt does not shift lines still to be visited.
            for (int i = this.lines.Count - 1; i >= 0; i--)
            {
                string line = this.lines[i];

                Match m = r.Match(line);
                if (!m.Success)
                {
                    continue;
                }

                string hostnames = m.Groups[1].Value;
                string key = m.Groups[3].Value;

                // Only exact host entries count here; wildcard patterns that Verify would accept
                // are left alone. Lines for other hosts are kept whatever their key.
                if (!hostnames.Split(',').Contains(hostName))
                {
                    continue;
                }

                // A line survives when its key text equals one of the given keys; otherwise it is
                // removed and counted.
                if (KeysContains(key))
                {
                    continue;
                }

                this.lines.RemoveAt(i);
                removedCount++;
            }

            return removedCount;
        }

        public bool Verify(string hostName, int port, string hostPublicKey, bool isCa)
        {
            if (this.lines.Count == 0)
            {
                return false;
            }

            if (port != 22)
            {
                hostName = $"[{hostName}]:{port}";
            }

            Regex r = new Regex(@"^(\S+)\s+(\S+)\s+([A-Za-z0-9+/=]+)");

            foreach (string line in this.lines)
            {
                string l = line.Trim();
                if (l.StartsWith('#'))
                {
                    // This is a comment line
                    continue;
                }

                // A CA check looks only at @cert-authority lines and a plain check only at
                // unmarked ones, so one entry never serves both.
                if (l.StartsWith("@cert-authority"))
                {
                    // Starts with cert-authority bit
                    if (!isCa)
                    {
                        continue;
                    }

                    // 15 is the length of "@cert-authority". Removing the marker lets the same
                    // regex read the host list, type and key.
                    l = l.Substring(15).Trim();
                }
                else if (isCa)
                {
                    // Is CA cert but entry doesn't authorize CA
                    continue;
                }

                Match m = r.Match(l);
                // The key must equal the third field exactly, including any '=' padding.
                if (!m.Success || m.Groups[3].Value != hostPublicKey)
                {
                    continue;
                }

                string[] hostnames = m.Groups[1].Value.Split(',');

                foreach (string name in hostnames)
                {
                    // Exact names are compared case-sensitively, while the wildcard patterns below
                    // ignore case.
                    if (name == hostName)
                    {
                        return true;
                    }

                    if (name.Contains('*'))
                    {
                        // Simple wildcard
                        string n = "^" + Regex.Escape(name).Replace("\\*", ".*") + "$";
                        // Each '*' becomes '.*' and everything else is escaped, so '*.lan' becomes
                        // ^.*\.lan$ and matches box.lan. No other pattern syntax is recognised.
                        if (Regex.IsMatch(hostName, n, RegexOptions.IgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public async Task WriteAsync()
        {
            // Clear the stream.
            this.fileStream.Seek(0, SeekOrigin.Begin);
            // Truncating first stops bytes from a longer earlier content from trailing the
            // rewritten lines.
            this.fileStream.SetLength(0);

            // leaveOpen is true, so the stream stays usable for later writes and for DisposeAsync.
            using (StreamWriter writer = new StreamWriter(this.fileStream, null, -1, true))
            {
                foreach (string line in this.lines)
                {
                    await writer.WriteLineAsync(line).ConfigureAwait(false);
                }

                await writer.FlushAsync().ConfigureAwait(false);
            }
        }

        public async ValueTask DisposeAsync()
        {
            await this.fileStream.DisposeAsync().ConfigureAwait(false);
        }
    }
}
