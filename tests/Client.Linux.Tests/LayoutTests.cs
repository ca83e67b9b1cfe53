using System.Reflection;
using System.Xml.Linq;
using Client.Helpers;
using Gtk.Extras.Tests;

// The program's views share one GTK thread: a job that holds it (the Azure storage client's retries) would time out
// another class's calls on it, so the classes take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Linux.Tests;

/// <summary>
/// Every view of the Linux program opens from its layout: for each class that binds [UI] fields, its .glade (by its
/// file's name, as BuilderHelper.CreateBuilder finds it) loads, holds the root object the class takes and an object
/// of the field's type under each field's id, and names only handlers the class has. The views whose layout isn't
/// written yet are listed in LayoutsNotWrittenYet.txt; the list only shrinks.
/// </summary>
public class LayoutTests(GtkDisplay gtk)
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    [Fact]
    public void EveryViewOpensFromItsLayout()
    {
        var program = typeof(LinuxClient).Assembly;
        var resources = program.GetManifestResourceNames().Where(n => n.EndsWith(".glade")).ToArray();
        var notYet = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "LayoutsNotWrittenYet.txt")).Where(l => l.Length > 0).ToHashSet();
        var failures = new List<string>();
        var views = program.GetTypes().Where(t => !t.IsAbstract && !t.ContainsGenericParameters && Fields(t).Any()).ToArray();

        foreach (var view in views)
        {
            var layouts = resources.Where(r => r == view.Name + ".glade" || r.StartsWith(view.Name + ".") && r.Count(c => c == '.') == 2).ToArray();
            var problems = layouts.Length == 0 ? ["no layout"] : layouts.Select(l => gtk.Run(() => Check(view, l))).ToArray();
            if (problems.All(p => p != null) && !notYet.Contains(view.FullName))
            {
                failures.Add(view.FullName + ": " + string.Join("; ", problems));
            }
            else if (problems.Any(p => p == null) && notYet.Contains(view.FullName))
            {
                failures.Add(view.FullName + ": opens from its layout, take it off LayoutsNotWrittenYet.txt");
            }
        }

        Assert.True(failures.Count == 0, string.Join("\n", failures));
    }

    static IEnumerable<(FieldInfo Field, string Id)> Fields(Type view) =>
        view.GetFields(All).Select(f => (f, f.GetCustomAttribute<Gtk.Builder.ObjectAttribute>()))
            .Where(a => a.Item2 != null).Select(a => (a.f, a.Item2.Name ?? a.f.Name));

    /// <summary>Null when the view opens from the layout, else what is wrong with it.</summary>
    static string Check(Type view, string layout)
    {
        try
        {
            var builder = BuilderHelper.CreateBuilder("/" + Path.ChangeExtension(layout, ".cs"));
            var fileName = Path.GetFileNameWithoutExtension(layout);
            var problems = new List<string>();
            // The root is the id the constructor asks for (GetRawOwnedObject("X")), else the class's or the file's name.
            string[] roots = RootIds(view).ToArray() is { Length: > 0 } asked ? asked : [view.Name, fileName];
            if (roots.All(r => builder.GetObject(r) == null))
            {
                problems.Add("no root " + roots[0]);
            }

            foreach (var (field, id) in Fields(view))
            {
                var bound = builder.GetObject(id);
                if (bound == null || !field.FieldType.IsInstanceOfType(bound))
                {
                    problems.Add(id + (bound == null ? " missing" : " is " + bound.GetType().Name));
                }
            }

            using var stream = typeof(LinuxClient).Assembly.GetManifestResourceStream(layout)!;
            foreach (var handler in XDocument.Load(stream).Descendants("signal").Select(s => (string)s.Attribute("handler")))
            {
                if (!Hierarchy(view).Any(t => t.GetMethods(All).Any(m => m.Name == handler)))
                {
                    problems.Add("handler " + handler + " missing");
                }
            }

            return problems.Count == 0 ? null : string.Join(", ", problems);
        }
        catch (Exception e)
        {
            return e.GetType().Name + " " + e.Message;
        }
    }

    /// <summary>The string constants the view's constructors hand to BuilderHelper.GetRawOwnedObject (ldstr, then call).</summary>
    static IEnumerable<string> RootIds(Type view)
    {
        foreach (var constructor in view.GetConstructors(All & ~BindingFlags.Static))
        {
            var il = constructor.GetMethodBody()?.GetILAsByteArray() ?? [];
            for (var i = 0; i + 10 <= il.Length; i++)
            {
                if (il[i] == 0x72 && il[i + 5] is 0x28 or 0x6F && Resolve(() => constructor.Module.ResolveMethod(BitConverter.ToInt32(il, i + 6)))?.Name == "GetRawOwnedObject")
                {
                    yield return constructor.Module.ResolveString(BitConverter.ToInt32(il, i + 1));
                }
            }
        }
    }

    static T Resolve<T>(Func<T> token) where T : class
    {
        try
        {
            return token();
        }
        catch (ArgumentException)
        {
            return null;
        }
    }

    static IEnumerable<Type> Hierarchy(Type type)
    {
        for (; type != null; type = type.BaseType)
        {
            yield return type;
        }
    }
}
