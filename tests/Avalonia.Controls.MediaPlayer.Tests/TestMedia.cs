using System.Text;

namespace Avalonia.Controls.MediaPlayer.Tests;

/// <summary>
/// Writes a short uncompressed video (YUV4MPEG2, 4:2:0) of one solid colour into a temporary file.
/// </summary>
internal static class TestMedia
{
    /// <summary>Pure green in full-range YCbCr.</summary>
    public const byte Y = 150, U = 44, V = 21;

    public static string WriteGreenVideo(int width = 32, int height = 24, int frames = 75, int fps = 25)
    {
        var path = Path.Combine(Path.GetTempPath(), $"mediaplayer-{Guid.NewGuid():N}.y4m");
        using var file = File.Create(path);
        file.Write(Encoding.ASCII.GetBytes($"YUV4MPEG2 W{width} H{height} F{fps}:1 Ip A1:1 C420jpeg\n"));
        var frame = new byte[width * height * 3 / 2];
        Array.Fill(frame, Y, 0, width * height);
        Array.Fill(frame, U, width * height, width * height / 4);
        Array.Fill(frame, V, width * height * 5 / 4, width * height / 4);
        for (var i = 0; i < frames; i++)
        {
            file.Write("FRAME\n"u8);
            file.Write(frame);
        }

        return path;
    }
}
