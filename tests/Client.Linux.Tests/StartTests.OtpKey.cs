using System.Security.Cryptography;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A key typed on a new entry's OTP page (source Specify) and saved: View OTP on that entry shows the key's current
    /// code, as RFC 6238 gives it (HMAC-SHA1, 30 s, six digits); View OTP on an entry without OTP says it can't resolve one and shows no code.
    /// </summary>
    [Fact]
    public void ViewOtpShowsTheCodeOfTheKeyTypedOnTheEntrysOtpPage()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.SSHShell };
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
            entry.IsPrivate = EngineCurrencyManager.CurrentUIEngine.IsPrivate;
            ActionManager.PrepareAddConnection(window, entry);
            ActionManager.AddConnection(entry, true, true, false);
            return false;
        }));
        var editor = NextDialog<BaseConnectionSettingsWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.ConnectionGeneralSettingsView>().Single(), "bpd").Text = "OTP server";
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings.SshShellConnectionSettingsGeneralView>().Single(), "txtHost").Text = "127.0.0.1";
            var page = Descendants(editor).OfType<Client.Views.Connections.ConnectionOTPSettingsView>().Single();
            var sources = Field<Gtk.ListStore>(page, "storeSource");
            sources.Foreach((model, _, iter) =>
            {
                if ((CredentialSourceMode)model.GetValue(iter, 1) == CredentialSourceMode.Specify)
                {
                    Field<Gtk.ComboBox>(page, "cbSource").SetActiveIter(iter);
                }

                return false;
            });
            Field<Client.Views.Controls.PasswordEntry>(page, "txtKey").Password = "JBSWY3DPEHPK3PXP";
            Field<Gtk.Button>(editor, "butSave").Click();
        });
        Connection saved = null;
        Assert.True(SpinWait.SpinUntil(() => (saved = gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.FirstOrDefault(c => c.ID == entry.ID && c.Name == "OTP server"))) != null, TimeSpan.FromSeconds(30)));
        var warning = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
        Assert.Equal(CredentialSourceMode.Specify, saved.OTP.SourceMode);

        gtk.Run(() => GLib.Idle.Add(() => { ActionManager.ViewOTPPassword(saved, EngineCurrencyManager.CurrentUIEngine); return false; }));
        var before = Totp("JBSWY3DPEHPK3PXP");
        var otp = NextDialog<Client.Windows.ViewOTPWindow>();
        var code = gtk.Run(() => Field<Gtk.Label>(otp, "lblCode").Text);
        Assert.Contains(code, new[] { before, Totp("JBSWY3DPEHPK3PXP") });
        gtk.Run(() => otp.Respond(Gtk.ResponseType.Close));

        var none = new Connection { Name = "No OTP", ConnectionType = ConnectionType.SSHShell };
        gtk.Run(() => GLib.Idle.Add(() => { ActionManager.ViewOTPPassword(none, EngineCurrencyManager.CurrentUIEngine); return false; }));
        var message = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        Assert.Contains("UnableToResolveTheOTP", gtk.Run(() => string.Join(" ", Descendants(message).OfType<Gtk.Label>().Select(l => l.Text))));
        gtk.Run(() => message.Respond(Gtk.ResponseType.Ok));
        Assert.DoesNotContain(gtk.Run(() => Gtk.Window.ListToplevels().Where(w => w.Visible).ToArray()), w => w is Client.Windows.ViewOTPWindow);
    }

    /// <summary>The RFC 6238 code of a Base32 key now: HMAC-SHA1 over the 30-second step, six digits (RFC 4226's truncation).</summary>
    static string Totp(string base32Key)
    {
        var bits = string.Concat(base32Key.Select(c => Convert.ToString("ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".IndexOf(c), 2).PadLeft(5, '0')));
        var key = Enumerable.Range(0, bits.Length / 8).Select(i => Convert.ToByte(bits.Substring(i * 8, 8), 2)).ToArray();
        var counter = BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(counter);
        }

        var hash = HMACSHA1.HashData(key, counter);
        var offset = hash[^1] & 0x0F;
        var value = ((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
        return (value % 1_000_000).ToString("D6");
    }
}
