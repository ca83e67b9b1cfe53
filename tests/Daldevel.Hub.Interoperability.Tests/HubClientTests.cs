using System.Text;
using Daldevel.Hub.Interoperability.Api;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities;
using Daldevel.Hub.Interoperability.Entities.Entries;
using Daldevel.Hub.Interoperability.Entities.Instances;
using Daldevel.Hub.Interoperability.Exceptions;
using Daldevel.Hub.Interoperability.Handler;
using Daldevel.Hub.Interoperability.Manager;

namespace Daldevel.Hub.Interoperability.Tests
{
    /// <summary>
    /// The client's jobs against the Hub stand-in.
    /// </summary>
    public class HubClientTests(HubServers hub) : IClassFixture<HubServers>
    {
        private static HubVault AddVault(HubInstance instance, string name) => Importer.AddVault(instance, new HubVault { Name = name }).Data;

        [Fact]
        public void Connect_SignsInWithTheMasterKey_AndRestoreConnectionReusesTheSavedSession()
        {
            var instance = hub.Connect(1);
            Assert.IsType<HubV1Instance>(instance);
            var entry = new CredentialEntry { Name = "db", VaultID = AddVault(instance, "Restore").ID, Credential = { Username = "sa", Password = "pw" } };
            Assert.True(Importer.AddEntry(instance, entry).Success);

            var restored = HubManager.RestoreConnection(hub.Url(1), instance.restClient.TokenID.ToString(), instance.restClient.SessionKey, hub.Context(1));

            Assert.Equal("pw", ((CredentialEntry)Exporter.GetEntry(restored, entry.ID, getPassword: true).Data).Credential.Password);
        }

        [Theory]
        [InlineData(1)] // the server checks the master key
        [InlineData(2)] // the client fails to decrypt the company key with it
        public void Connect_WithAWrongMasterKey_IsRefused(int version)
        {
            Assert.Throws<InvalidMasterKeyHubException>(() => hub.Connect(version, "wrong"));
        }

        [Fact]
        public void Connect_WithAnUnknownRefreshToken_ThrowsLucidTokensIsInvalid()
        {
            Assert.Throws<LucidTokensIsInvalidHubException>(() => HubManager.Connect(hub.Url(2), HubServers.MasterKey, hub.Context(2, "unknown")));
        }

        [Fact]
        public void Exporter_ReadsAddsAndDeletesVaults_AndReadsEntriesWithoutPasswordsByDefault()
        {
            var instance = hub.Connect(2);
            var vault = Exporter.AddVault(instance, new HubVault { Name = "Export", Description = "d" }).Data;
            var entry = new CredentialEntry { Name = "db", VaultID = vault.ID, Credential = { Username = "sa", Password = "pw" } };
            Importer.AddEntry(instance, entry);

            Assert.Contains(Exporter.GetVaults(instance).Data, v => v.ID == vault.ID && v.Name == "Export");
            Assert.Equal("d", Exporter.GetVault(instance, vault.ID).Data.Description);
            var read = (CredentialEntry)Exporter.GetEntry(instance, entry.ID).Data;
            Assert.Equal(("db", "sa", ""), (read.Name, read.Credential.Username, read.Credential.Password));

            Assert.True(Exporter.DeleteVault(instance, vault.ID).Data);
            Assert.Equal(SaveResult.NotFound, Exporter.GetVault(instance, vault.ID).Result);
            Assert.False(Exporter.GetEntry(instance, entry.ID).Success);
        }

        [Fact]
        public void Importer_AddsAndUpdatesEntriesAndVaults()
        {
            var instance = hub.Connect(2);
            var vault = AddVault(instance, "Import");
            var rdp = new RDPEntry { Name = "srv", HostName = "srv", Port = 3390, VaultID = vault.ID, Credential = { Username = "admin", Password = "s3cret!" } };
            Assert.True(Importer.AddEntry(instance, rdp).Success);
            Assert.Equal("s3cret!", rdp.Credential.Password);

            rdp.HostName = "srv2";
            Assert.True(Importer.UpdateEntry(instance, rdp, rdp.ToAsset()).Success);
            vault.Name = "Renamed";
            Assert.Equal("Renamed", Importer.UpdateVault(instance, vault, vault.ToAssetRepository()).Data.Name);

            var read = (RDPEntry)Exporter.GetEntry(instance, rdp.ID, getPassword: true).Data;
            Assert.Equal(("srv2", 3390L, "srv2:3390", "admin", "s3cret!"), (read.HostName, read.Port, read.Description, read.Credential.Username, read.Credential.Password));
        }

        [Theory]
        [InlineData("1.0.0.0")] // the bytes go in a multipart form
        [InlineData("2.0.0.0")] // the bytes go in the entry as Base64
        public void Importer_GetDocument_ReturnsTheDecryptedFile(string documentVersion)
        {
            var version = documentVersion[0] - '0';
            var instance = hub.Connect(version);
            var document = new DocumentEntry
            {
                Name = "notes", Extension = ".txt", File = Encoding.UTF8.GetBytes("hello"), VaultID = AddVault(instance, "Documents").ID,
                ServerInformation = new AssetServerInformation { Version = documentVersion }
            };
            Assert.True(Importer.AddEntry(instance, document).Success);

            var read = Importer.GetDocument(instance, document.ID).Data;

            Assert.Equal(("hello", "notes.txt", "text/plain"), (Encoding.UTF8.GetString(read.File), read.Filename, read.MediaType));
        }

        [Theory]
        [InlineData(1)] // wrapped whole in SafeProperty with the session key
        [InlineData(2)] // values encrypted with the company key
        public void SensitiveProperties_ReachTheServerEncrypted_AndComeBackOnlyWithPasswords(int version)
        {
            var instance = hub.Connect(version);
            var card = new CreditCardEntry { Name = "Visa", CardOwner = "Ann", CardNumber = "4111222233334444", PIN = "12#34", VaultID = AddVault(instance, "Cards").ID };
            Importer.AddEntry(instance, card);

            var stored = new InteroperabilityApi(instance.restClient).Entry.Get(card.ID).Data;
            Assert.Contains(stored.Properties, p => p.StringValues?.Contains("Ann") == true);
            Assert.DoesNotContain(stored.Properties, p => p.StringValues?.Contains("12#34") == true || p.SafeProperty.Contains("12#34"));

            var read = (CreditCardEntry)Exporter.GetEntry(instance, card.ID, getPassword: true).Data;
            Assert.Equal(("Ann", "4111222233334444", "12#34"), (read.CardOwner, read.CardNumber, read.PIN));
            Assert.Null(((CreditCardEntry)Exporter.GetEntry(instance, card.ID).Data).PIN);
        }
    }
}
