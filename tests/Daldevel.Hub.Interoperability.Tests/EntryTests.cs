using System.Security.Cryptography;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Cryptography;
using Daldevel.Hub.Interoperability.Entities.Entries;

namespace Daldevel.Hub.Interoperability.Tests
{
    /// <summary>
    /// Typed entries, encryption and password quality, without a server.
    /// </summary>
    public class EntryTests
    {
        [Fact]
        public void TypedEntries_TurnIntoAssetsAndBack()
        {
            var ssh = new SSHShellEntry { Name = "box", Host = "box", HostPort = 2222, PrivateKeyPassPhrase = "phrase" };
            var sshAsset = ssh.ToAsset();
            var sshBack = new SSHShellEntry(sshAsset);
            Assert.Equal(("!SshShell", "box:2222", "box", 2222L, "phrase"), (sshAsset.EntryDefinitionKey, sshAsset.Description, sshBack.Host, sshBack.HostPort, sshBack.PrivateKeyPassPhrase));
            Assert.True(sshAsset.Properties.Single(p => p.PropertyDefinitionKey == "!PKPP").IsSensitive);

            var card = new CreditCardEntry { CardNumber = "4111222233334444", ValidUntil = new DateTime(2030, 1, 31) };
            var cardAsset = card.ToAsset();
            var cardBack = new CreditCardEntry(cardAsset);
            Assert.Equal(("411122223333****", "4111222233334444", new DateTime(2030, 1, 31)), (cardAsset.Description, cardBack.CardNumber, cardBack.ValidUntil));
            Assert.DoesNotContain(cardAsset.Properties, p => p.PropertyDefinitionKey == "!ValidFrom");
        }

        [Fact]
        public void DataEncryptionManager_RoundTrips_AndRefusesAnotherKey()
        {
            byte[] key = RandomNumberGenerator.GetBytes(32), other = RandomNumberGenerator.GetBytes(32);

            var v1 = DataEncryptionManager.EncryptPasswordV1("pässword", key);
            Assert.NotEqual(v1, DataEncryptionManager.EncryptPasswordV1("pässword", key));
            Assert.Equal("pässword", DataEncryptionManager.DecryptPasswordV1(v1, key));
            Assert.Equal([1, 2, 3], DataEncryptionManager.DecryptFileV1(DataEncryptionManager.EncryptFileV1([1, 2, 3], key), key));

            var v2 = DataEncryptionManager.EncryptPasswordV2("pässword", key, null);
            Assert.Equal("pässword", DataEncryptionManager.DecryptPasswordV2(v2, key));
            Assert.Equal([1, 2, 3], DataEncryptionManager.DecryptFileV2(DataEncryptionManager.EncryptFileV2([1, 2, 3], key), key));
            Assert.ThrowsAny<CryptographicException>(() => DataEncryptionManager.DecryptPasswordV2(v2, other));

            Assert.Equal(("", null), (DataEncryptionManager.EncryptPasswordV2("", key, null), DataEncryptionManager.DecryptPasswordV1(null, key)));
        }

        [Fact]
        public void PasswordQuality_FollowsTheZxcvbnScore()
        {
            Assert.Equal(PasswordQualityEstimator.VeryWeak, PasswordQualityHelper.GetZxcvbnPasswordStrength("password"));
            Assert.Equal(PasswordQualityEstimator.VeryStrong, PasswordQualityHelper.GetZxcvbnPasswordStrength("vX9#qL2!mR7$wZ4&tB"));
        }
    }
}
