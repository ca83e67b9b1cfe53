using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.Hub.Interoperability.Tests
{
    /// <summary>
    /// Account clones, directory copies and stream reads of the common helpers.
    /// </summary>
    public class CommonUtilsTests
    {
        private sealed class ChunkedStream(byte[] data) : MemoryStream(data)
        {
            // A wrapped stream hands out at most three bytes a call.
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 3));
        }

        [Fact]
        public void AssetAccountClone_KeepsEmergencyAccess()
        {
            var account = new AssetAccount { Locale = "en", EmergencyIsEnabled = true };

            Assert.True(account.CloneForSerialization(true).EmergencyIsEnabled);
        }

        [Fact]
        public void CopyFiles_PutsChildrenInsideTheTarget()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            try
            {
                var source = Directory.CreateDirectory(Path.Combine(root, "source")).FullName;
                File.WriteAllText(Path.Combine(source, "a.txt"), "a");
                var target = Path.Combine(root, "target");

                Assert.True(FileUtils.CopyFiles(source, target));
                Assert.Equal("a", File.ReadAllText(Path.Combine(target, "a.txt")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void StreamToArray_ReadsEveryByte()
        {
            Assert.Equal([1, 2, 3, 4, 5, 6, 7], StreamUtils.ToArray(new ChunkedStream([1, 2, 3, 4, 5, 6, 7])));
        }
    }
}
