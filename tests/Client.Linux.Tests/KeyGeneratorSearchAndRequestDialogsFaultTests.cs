using System.Reflection;
using Client.Windows;
using Client.Windows.RDMO;
using Client.Windows.RepositoryAccess;
using Client.Windows.Result;
using Client.Windows.Search;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A batch result with two failures of saved entries around one whose entry isn't found: both failure lines are
    /// written and each is highlighted.
    /// </summary>
    [Fact]
    public void TheBatchResultHighlightsEveryFailedLine()
    {
        Start();
        var first = Saved("Batch first");
        var second = Saved("Batch second");
        var results = new BatchActionResults();
        results.Add(new BatchActionResult { ConnectionId = first.ID, Message = "refused", Status = BatchActionResultStatus.Failed });
        results.Add(new BatchActionResult { ConnectionId = Guid.NewGuid(), Message = "gone", Status = BatchActionResultStatus.Failed });
        results.Add(new BatchActionResult { ConnectionId = second.ID, Message = "timed out", Status = BatchActionResultStatus.Failed });

        var lines = gtk.Run(() =>
        {
            var dialog = new BatchActionResultWindow(results);
            var buffer = Field<Gtk.TextView>(dialog, "txtMessage").Buffer;
            var read = Enumerable.Range(0, 2).Select(i =>
            {
                var start = buffer.GetIterAtLine(i);
                var end = start;
                end.ForwardToLineEnd();
                return (buffer.GetText(start, end, false), start.Tags.Any(t => t.Name == "batchActionFailed"));
            }).ToArray();
            dialog.Destroy();
            return read;
        });

        Assert.Equal([("Batch first: refused", true), ("Batch second: timed out", true)], lines);
    }

    /// <summary>
    /// The schema message dialog opened for a new user (a saved email and name, no company yet) and a message already
    /// written shows them, so its Ok sends them rather than blanks.
    /// </summary>
    [Fact]
    public void TheSchemaMessageDialogShowsTheStoredContact()
    {
        Start();
        var info = new EmailInfo { Email = "jo@example.com", CompanyName = null, Name = "Jo", Message = "Written before" };

        var shown = gtk.Run(() =>
        {
            var dialog = new RDMOSendSchemaMessageWindow(info, null, null);
            var read = (Field<Gtk.Entry>(dialog, "txtEmail").Text, Field<Gtk.Entry>(dialog, "txtName").Text, Field<Gtk.TextView>(dialog, "txtViewDetails").Buffer.Text);
            dialog.Destroy();
            return read;
        });

        Assert.Equal(("jo@example.com", "Jo", "Written before"), shown);
    }

    /// <summary>
    /// A saved advanced search with five criteria (one more than the window's rows) and the Or operator loads: a fifth
    /// row is added and the operator is Or.
    /// </summary>
    [Fact]
    public void ASavedSearchWithFiveCriteriaLoadsWithItsOperator()
    {
        Start();
        var saved = new SearchItemParameters
        {
            Name = "Five hosts",
            ExpressionLogicalOperator = SearchItemLogicalOperator.Or,
            Data = Enumerable.Range(0, 5).Select(i => new SearchItemData { SearchItemType = SearchItemType.HostTokenSearch, Value = "host" + i }).ToArray(),
        };

        var loaded = gtk.Run(() =>
        {
            var search = new AdvancedSearchWindow();
            typeof(AdvancedSearchWindow).GetField("currentSearchItemParameters", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(search, saved);
            typeof(AdvancedSearchWindow).GetMethod("LoadOptions", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(search, null);
            var read = (Field<Dictionary<Gtk.ComboBox, Gtk.Box>>(search, "combos").Count,
                (SearchItemLogicalOperator)typeof(AdvancedSearchWindow).GetProperty("CurrentLogicalOperator", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(search));
            search.Destroy();
            return read;
        });

        Assert.Equal((5, SearchItemLogicalOperator.Or), loaded);
    }

    /// <summary>A vault access request sent from the request dialog is recorded with the type it was opened for.</summary>
    [Fact]
    public void TheVaultAccessRequestKeepsItsType()
    {
        Start();
        var vault = new RepositoryEntity { ID = Guid.NewGuid(), Name = "Accounting" };

        var request = gtk.Run(() =>
        {
            var dialog = new RepositoryAccessRequestWindow(vault, RepositoryAccessRequestType.VaultAccess);
            Named(dialog, "butSendRequest").Click();
            var sent = dialog.VaultAccessRequest;
            dialog.Destroy();
            return sent;
        });

        Assert.Equal(RepositoryAccessRequestType.VaultAccess, request.AccessRequestType);
    }

    /// <summary>
    /// The SSH key generator's load of a private key file: the key's settings open and its SHA256 fingerprint shows;
    /// its Clear then turns the save buttons off again.
    /// </summary>
    [Fact]
    public void TheSshKeyGeneratorTakesALoadedKeyUntilCleared()
    {
        Start();
        var file = Path.Combine(Directory.CreateTempSubdirectory("sshkey").FullName, "id_ed25519");
        string sha256;
        using (var key = new Daldevel.Protocols.KeyConverter())
        {
            key.Generate(Daldevel.Protocols.SshKeyType.ED25519, 0);
            key.MakeOpenSshText(null);
            File.WriteAllText(file, key.GetKeyText());
            sha256 = key.GetFingerprintText(Daldevel.Protocols.SshFingerprintType.Sha256);
        }

        Later(() => UIManager.MainMenuManager.MnuSSHKeyGenerator.Execute(null, EventArgs.Empty));
        var generator = NextDialog<SSHKeyGeneratorWindow>();
        try
        {
            Later(() => Field<Gtk.Button>(generator, "butLoadPrivateKey").Click());
            var open = NextDialog<Gtk.FileChooserDialog>();
            gtk.Run(() => open.SetFilename(file));
            Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => open.Filename) == file, TimeSpan.FromSeconds(30)));
            gtk.Run(() => open.Respond(Gtk.ResponseType.Accept));
            var loaded = NextMessage("KeyWasSuccessfulyLoaded");
            gtk.Run(() => loaded.Respond(Gtk.ResponseType.Ok));

            Assert.Equal((true, false, sha256), gtk.Run(() => (Field<Gtk.Frame>(generator, "frmPrivateKey").Sensitive, Field<Gtk.Button>(generator, "butGenerate").Sensitive, Field<Gtk.Entry>(generator, "txtFingerprint3").Text)));
            gtk.Run(() => Field<Gtk.Button>(generator, "butClear").Click());
            Assert.Equal((false, false), gtk.Run(() => (Field<Gtk.Button>(generator, "butSavePrivateKey").Sensitive, Field<Gtk.Button>(generator, "butSavePublicKey").Sensitive)));
        }
        finally
        {
            gtk.Run(() => generator.Respond(Gtk.ResponseType.Close));
        }
    }

    /// <summary>The shared passphrase dialog's Ok, on while both entries match, turns off when both are emptied.</summary>
    [Fact]
    public void TheSharedPassphraseOkIsOffOnceBothEntriesAreEmptied()
    {
        Start();

        var ok = gtk.Run(() =>
        {
            var dialog = new SecurityProviderSharePasswordWindow(new SharedPasswordSecurityProvider());
            var passphrase = Field<Client.Views.Controls.PasswordEntry>(dialog, "txtPassphrase");
            var confirmation = Field<Client.Views.Controls.PasswordEntry>(dialog, "txtConfirmPassphrase");
            passphrase.Password = confirmation.Password = "Tr0ub4dor";
            var matching = Field<Gtk.Button>(dialog, "butOk").Sensitive;
            passphrase.Password = confirmation.Password = "";
            var emptied = Field<Gtk.Button>(dialog, "butOk").Sensitive;
            dialog.Destroy();
            return (matching, emptied);
        });

        Assert.Equal((true, false), ok);
    }
}
