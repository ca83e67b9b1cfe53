using System.IO.Compression;
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.Tests;

public class ZipHelperTests
{
    private sealed class ForwardOnlyStream(Stream inner) : Stream
    {
        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() => inner.Flush();
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => inner.Write(buffer, offset, count);
    }

    [Fact]
    public void AStreamedZipIsExtracted()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        var zipPath = Path.Combine(directory, "streamed.zip");
        using (var file = File.Create(zipPath))
        using (var archive = new ZipArchive(new ForwardOnlyStream(file), ZipArchiveMode.Create))
        using (var writer = new StreamWriter(archive.CreateEntry("notes.txt").Open()))
        {
            writer.Write("hello");
        }

        Assert.True(ZipHelper.UnzipFile(zipPath, Path.Combine(directory, "out"), false));
        Assert.Equal("hello", File.ReadAllText(Path.Combine(directory, "out", "notes.txt")));
    }

    [Fact]
    public void AnEntryMissingFromTheArchiveReadsAsNull()
    {
        var zip = ZipHelper.CreateZipBytesFromBytes("notes.txt", "hello"u8.ToArray(), null);

        Assert.Null(ZipHelper.GetFileInZipStream(new MemoryStream(zip), "other.txt"));
    }
}
