using System.Text;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Entries;
using Daldevel.Hub.Interoperability.Entities.Entries.Property;

namespace Daldevel.Hub.Interoperability.Tests
{
    /// <summary>
    /// Entries read back from the assets the server returns, and saved again.
    /// </summary>
    public class HubEntryReadBackFaultTests
    {
        private static AssetEntry WithPropertyFirst(AssetEntry asset, string key)
        {
            asset.Properties = asset.Properties.Prepend(new AssetProperty(key, AssetPropertyType.String, "other")).ToArray();
            return asset;
        }

        [Fact]
        public void RdpEntry_KeepsNetworkLevelAuthentication()
        {
            var rdp = new RDPEntry { Name = "srv", HostName = "srv", EnableNetworkLevelAuthentication = true };

            Assert.True(new RDPEntry(rdp.ToAsset()).EnableNetworkLevelAuthentication);
        }

        [Fact]
        public void Entries_ReadTheirValues_WhenAnotherPropertyComesFirst()
        {
            var computer = new ComputerEntry(WithPropertyFirst(new ComputerEntry { Computer = "pc1" }.ToAsset(), "!Other"));
            var sin = new SINEntry(WithPropertyFirst(new SINEntry { SIN = "123456789" }.ToAsset(), "!Other"));
            var commandLine = new CommandLineEntry(WithPropertyFirst(new CommandLineEntry { Host = "box", Run = "ls", EmbeddedWaitTime = 5 }.ToAsset(), "!Other"));
            var embedded = new PropPortForward { Mode = 1, Source = "localhost", SourcePort = 8080, Destination = "db", DestinationPort = 5432 }.ToEmbeddedEntry();
            embedded.Properties = embedded.Properties.Prepend(new AssetProperty("!Other", AssetPropertyType.String, "other")).ToArray();
            var portForward = new PropPortForward(new AssetEmbeddedOrReferencedEntry { EmbeddedEntry = embedded });

            Assert.Equal(("pc1", "123456789", "box", "ls", 5L), (computer.Computer, sin.SIN, commandLine.Host, commandLine.Run, commandLine.EmbeddedWaitTime));
            Assert.Equal(("localhost", 8080L, "db", 5432L), (portForward.Source, portForward.SourcePort, portForward.Destination, portForward.DestinationPort));
        }

        [Fact]
        public void DocumentEntry_LoadedFromOldFormatContent_IsSavedAgain()
        {
            var asset = new AssetEntry
            {
                Name = "notes", EntryDefinitionKey = "!Document",
                DocumentWithContent = new AssetDocumentWithContent { Filename = "notes.txt", MediaType = "text/plain", Content = Encoding.UTF8.GetBytes("hello") }
            };
            var document = new DocumentEntry(asset) { ServerInformation = new AssetServerInformation { Version = "1.0.0.0" } };

            var saved = document.ToAsset();

            Assert.Equal(("notes.txt", "hello"), (saved.DocumentWithContent.Filename, Encoding.UTF8.GetString(saved.DocumentWithContent.Content)));
        }
    }
}
