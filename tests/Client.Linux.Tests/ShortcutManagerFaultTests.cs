using System.Reflection;
using Client.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A saved legacy shortcut whose part is no Shift, Ctrl or Alt (Ctrl++, the plus key, splits into an empty part)
    /// fails its parse, so its shortcut keeps the default, instead of throwing out of ShortcutManager's static constructor.
    /// </summary>
    [Fact]
    public void ALegacyShortcutWithAnUnknownPartIsNotApplied()
    {
        Start();
        var parse = typeof(ShortcutManager).GetMethod("ShortcutToKeys", BindingFlags.Static | BindingFlags.NonPublic);
        Assert.False(gtk.Run(() => (bool)parse.Invoke(null, ["Ctrl++", null, null])));
    }
}
