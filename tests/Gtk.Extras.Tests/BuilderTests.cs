using System.Runtime.InteropServices;

namespace Gtk.Extras.Tests;

/// <summary>A custom widget built from glade the way PasswordStrength is: a TypeName, a template, a bound child.</summary>
[Template("TemplateBox.glade")]
[GLib.TypeName("TemplateBox")]
public class TemplateBox : Bin
{
    [Child] public LevelBar lvlLevel;

    static TemplateBox() => GType = RegisterGType(typeof(TemplateBox));

    public TemplateBox(IntPtr raw) : base(raw)
    {
        gtk_widget_init_template(Handle);
        lvlLevel = (LevelBar)Child;
    }

    public static new GLib.GType GType { get; }

    [DllImport("libgtk-3.so.0")] private static extern void gtk_widget_init_template(IntPtr widget);
}

public class BuilderTests(GtkDisplay display)
{
    [Fact]
    public void BuilderCreatesTheWidgetItsTypeNameNamesWithItsTemplate()
    {
        var level = display.Run(() =>
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TemplateBox).TypeHandle);
            var builder = new Builder();
            builder.AddFromString("""
                <interface><object class="GtkWindow" id="win"><child>
                  <object class="TemplateBox" id="strength"/>
                </child></object></interface>
                """);
            var box = (TemplateBox)builder.GetObject("strength");
            box.lvlLevel.Value = 3;
            return (box.lvlLevel.Name, ((LevelBar)box.Child).Value);
        });
        Assert.Equal(("lvlLevel", 3.0), level);
    }

    [Fact]
    public void RawOwnedObjectKeepsTheWidgetAfterTheBuilderIsGone()
    {
        var (title, missing) = display.Run(() =>
        {
            var builder = new Builder();
            builder.AddFromString("""<interface><object class="GtkHeaderBar" id="bar"><property name="title">Vaults</property></object></interface>""");
            var raw = builder.GetRawOwnedObject("bar");
            var missing = builder.GetRawOwnedObject("nothing");
            builder.Dispose();
            var bar = new HeaderBar(raw);
            return (bar.Title, missing);
        });
        Assert.Equal("Vaults", title);
        Assert.Equal(IntPtr.Zero, missing);
    }

    private sealed class Handlers
    {
        public readonly TaskCompletionSource<string> Search = new(), Child = new(), Row = new(), Selected = new(), Closed = new(), Edge = new(), PoppedUp = new();
        private void OnSearchChanged(object sender, EventArgs args) => Search.TrySetResult(((SearchEntry)sender).Text);
        private void OnChildActivated(object sender, ChildActivatedArgs args) => Child.TrySetResult(((Label)args.Child.Child).Text);
        private void OnRowActivated(object sender, ListRowActivatedArgs args) => Row.TrySetResult(((Label)args.Row.Child).Text);
        private void OnRowSelected(object sender, RowSelectedArgs args) => Selected.TrySetResult(((Label)args.Row?.Child)?.Text);
        private void OnPopClosed(object sender, EventArgs args) => Closed.TrySetResult("closed");
        private void OnEdgeReached(object sender, EdgeReachedArgs args) => Edge.TrySetResult(args.P0.ToString());
        private void OnMenuPoppedUp(object sender, PoppedUpArgs args) => PoppedUp.TrySetResult("popped");
    }

    [Fact]
    public async Task AutoconnectConnectsTheSignalsOfTheNewWidgets()
    {
        var handlers = new Handlers();
        var builder = display.Run(() =>
        {
            var builder = new Builder();
            builder.AddFromString("""
                <interface>
                  <object class="GtkMenu" id="menu"><signal name="popped-up" handler="OnMenuPoppedUp"/>
                    <child><object class="GtkMenuItem"><property name="label">Copy</property><property name="visible">True</property></object></child></object>
                  <object class="GtkWindow" id="win"><property name="default-height">200</property><child><object class="GtkBox"><property name="orientation">vertical</property>
                    <child><object class="GtkSearchEntry" id="search"><signal name="search-changed" handler="OnSearchChanged"/></object></child>
                    <child><object class="GtkFlowBox" id="flow"><signal name="child-activated" handler="OnChildActivated"/>
                      <child><object class="GtkLabel"><property name="label">RDP</property></object></child></object></child>
                    <child><object class="GtkListBox" id="list"><signal name="row-activated" handler="OnRowActivated"/><signal name="row-selected" handler="OnRowSelected"/>
                      <child><object class="GtkLabel"><property name="label">Vault</property></object></child></object></child>
                    <child><object class="GtkScrolledWindow" id="scroll"><property name="min-content-height">50</property><signal name="edge-reached" handler="OnEdgeReached"/>
                      <child><object class="GtkLabel"><property name="label">1&#10;2&#10;3&#10;4&#10;5&#10;6&#10;7&#10;8&#10;9&#10;10&#10;11&#10;12</property></object></child></object></child>
                    <child><object class="GtkLabel" id="anchor"><property name="label">anchor</property></object></child>
                  </object></child></object>
                  <object class="GtkPopover" id="pop"><property name="relative-to">anchor</property><signal name="closed" handler="OnPopClosed"/></object>
                </interface>
                """);
            builder.Autoconnect(handlers);
            ((Window)builder.GetObject("win")).ShowAll();
            return builder;
        });
        display.Settle();
        display.Run(() =>
        {
            ((Entry)builder.GetObject("search")).Text = "ssh";
            ((FlowBox)builder.GetObject("flow")).Children[0].Activate();
            ((ListBox)builder.GetObject("list")).Children[0].Activate();
            var pop = (Popover)builder.GetObject("pop");
            pop.Popup();
            pop.Popdown();
            var adjustment = ((ScrolledWindow)builder.GetObject("scroll")).Vadjustment;
            adjustment.Value = adjustment.Upper - adjustment.PageSize;
            var anchor = (Widget)builder.GetObject("anchor");
            ((Menu)builder.GetObject("menu")).PopupAtRect(anchor.Window, anchor.Allocation, Gdk.Gravity.SouthWest, Gdk.Gravity.NorthWest, null);
        });
        var results = await Task.WhenAll(handlers.Search.Task, handlers.Child.Task, handlers.Row.Task, handlers.Selected.Task, handlers.Closed.Task, handlers.Edge.Task, handlers.PoppedUp.Task)
            .WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(["ssh", "RDP", "Vault", "Vault", "closed", "Bottom", "popped"], results);
    }
}
