using System.Runtime.InteropServices;

namespace Gtk.Extras.Tests;

public class AdditionTests(GtkDisplay display)
{
    [Fact]
    public void TextBufferInsertsMarkupAsTaggedText()
    {
        var (text, end, bold) = display.Run(() =>
        {
            var buffer = new TextBuffer(new TextTagTable());
            var iter = buffer.StartIter;
            buffer.InsertMarkup(ref iter, "<b>bold</b> plain");
            return (buffer.Text, iter.Offset, buffer.GetIterAtOffset(1).Tags.Select(t => t.Weight).ToArray());
        });
        Assert.Equal(("bold plain", 10), (text, end));
        Assert.Equal([Pango.Weight.Bold], bold);
    }

    [Fact]
    public void NotebookDetachesATabThatLivesOn()
    {
        var (pages, parent, page) = display.Run(() =>
        {
            var notebook = new Notebook();
            var keep = new Label("session");
            notebook.AppendPage(keep, new Label("tab"));
            notebook.AppendPage(new Label("other"), new Label("tab 2"));
            display.Show(notebook);
            notebook.DetachTab(keep);
            return (notebook.NPages, keep.Parent, keep.Text);
        });
        Assert.Equal((1, null, "session"), (pages, parent, page));
    }

    [Fact]
    public void ContainerChildPropertiesAreReadThroughGtkSharpsGlue()
    {
        var (left, position) = display.Run(() =>
        {
            var grid = new Grid();
            var cell = new Label("cell");
            grid.Attach(cell, 2, 1, 1, 1);
            var box = new Box(Orientation.Horizontal, 0);
            var second = new Label("second");
            box.Add(new Label("first"));
            box.Add(second);
            return (((Grid.GridChild)grid[cell]).LeftAttach, ((Box.BoxChild)box[second]).Position);
        });
        Assert.Equal((2, 1), (left, position));
    }

    [Fact]
    public void GLibMenuHoldsItemsWithTheirAttributes()
    {
        var (count, sensitive) = display.Run(() =>
        {
            var menu = new GLib.Menu();
            var item = new GLib.MenuItem("Copy", null);
            item.SetAttributeValue("sensitive", new GLib.Variant(false));
            menu.AppendItem(item);
            var value = g_menu_model_get_item_attribute_value(menu.Handle, 0, "sensitive", IntPtr.Zero);
            return (g_menu_model_get_n_items(menu.Handle), value != IntPtr.Zero && g_variant_get_boolean(value));
        });
        Assert.Equal((1, false), (count, sensitive));
    }

    [DllImport("libgio-2.0.so.0")] private static extern int g_menu_model_get_n_items(IntPtr model);
    [DllImport("libgio-2.0.so.0")] private static extern IntPtr g_menu_model_get_item_attribute_value(IntPtr model, int index, string attribute, IntPtr type);
    [DllImport("libglib-2.0.so.0")] private static extern bool g_variant_get_boolean(IntPtr value);
}
