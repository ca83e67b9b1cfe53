/*
 * Edits which connection types are excluded, using five category pages shown in a stack. The
 * ExcludedTypes setter gives each category view a copy of the current exclusions. On Ok,
 * SaveExclusions merges the changes reported by all five views and applies them to the list. The
 * ExcludedTypes getter then returns that list as a new array.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Views.Options.ExcludedTypes;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows.Options.ExcludedTypes;

public class ExcludedSessionOptionsWindow : BaseModalDialog
{
    [Builder.Object] private readonly Stack stack;
    private const string GENERAL = "general";
    private const string REMOTE_CONNECTIONS = "remoteConnections";
    private const string VIRTUALIZATION = "virtualization";
    private const string FILE_BROWSER = "fileBrowser";
    private const string OTHER = "other";
    /// <summary>
    /// Type IDs currently excluded. It seeds every view and also receives their changes.
    /// </summary>
    private readonly List<string> excludedList = new List<string>();

    /// <summary>
    /// One view per ConnectionCategory; the constructor adds each as a titled stack page under the
    /// matching name constant.
    /// </summary>
    private ExcludedSessionOptionsView generalView = new(ConnectionCategory.General);
    private ExcludedSessionOptionsView remoteConnectionsView = new(ConnectionCategory.RemoteConnections);
    private ExcludedSessionOptionsView virtualizationView = new(ConnectionCategory.Virtualization);
    private ExcludedSessionOptionsView fileBrowserView = new(ConnectionCategory.FileBrowser);
    private ExcludedSessionOptionsView otherView = new(ConnectionCategory.Miscellaneous);

    public ExcludedSessionOptionsWindow() : this(BuilderHelper.CreateBuilder())
    {
    }

    private ExcludedSessionOptionsWindow(Builder builder) : base(builder
        .GetRawOwnedObject("ExcludedSessionOptionsWindow"))
    {
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);

        stack.AddTitled(generalView, GENERAL, LocalizationManager.GetEnumText(ConnectionCategory.General));
        stack.AddTitled(remoteConnectionsView, REMOTE_CONNECTIONS,
            LocalizationManager.GetEnumText(ConnectionCategory.RemoteConnections));
        stack.AddTitled(virtualizationView, VIRTUALIZATION,
            LocalizationManager.GetEnumText(ConnectionCategory.Virtualization));
        stack.AddTitled(fileBrowserView, FILE_BROWSER, LocalizationManager.GetEnumText(ConnectionCategory.FileBrowser));
        stack.AddTitled(otherView, OTHER, LocalizationManager.GetEnumText(ConnectionCategory.Miscellaneous));
    }

    public string[] ExcludedTypes
    {
        get => excludedList.ToArray();
        set
        {
            // A null or empty value clears the list and each view's exclusions.
            excludedList.Clear();

            if (!value.IsNullOrEmpty()) excludedList.AddRange(value);
            // Each view gets its own array, so changes a view makes to its array do not reach this
            // list or the other views.
            generalView.ExcludedTypes = excludedList.ToArray();
            remoteConnectionsView.ExcludedTypes = excludedList.ToArray();
            virtualizationView.ExcludedTypes = excludedList.ToArray();
            fileBrowserView.ExcludedTypes = excludedList.ToArray();
            otherView.ExcludedTypes = excludedList.ToArray();
        }
    }

    /// <summary>
    /// Copies every entry into mainDictionary with Dictionary.Add, which throws ArgumentException
    /// if another view already supplied the same type ID.
    /// </summary>
    private void AddToDictionary(Dictionary<string, bool> mainDictionary, Dictionary<string, bool> dictionary)
    {
        foreach (KeyValuePair<string, bool> keyValuePair in dictionary)
        {
            mainDictionary.Add(keyValuePair.Key, keyValuePair.Value);
        }
    }

    private void SaveExclusions()
    {
        Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
        AddToDictionary(dictionary, generalView.ItemsChanged);
        AddToDictionary(dictionary, remoteConnectionsView.ItemsChanged);
        AddToDictionary(dictionary, virtualizationView.ItemsChanged);
        AddToDictionary(dictionary, fileBrowserView.ItemsChanged);
        AddToDictionary(dictionary, otherView.ItemsChanged);

        // A true value removes the type ID from the exclusions, ignoring case, so "abc" also
        // removes "ABC". A false value adds the ID unless List.Contains, which compares
        // case-sensitively, already finds it.
        foreach (KeyValuePair<string, bool> item in dictionary)
        {
            if (item.Value)
                excludedList.RemoveAll(x => string.Equals(x, item.Key, StringComparison.OrdinalIgnoreCase));
            else if (!excludedList.Contains(item.Key)) excludedList.Add(item.Key);
        }
    }

    private void OnOk(object sender, EventArgs args)
    {
        // Exclusions are applied before the Ok response, so ExcludedTypes already reflects the
        // edits when the dialog closes.
        SaveExclusions();

        Respond(ResponseType.Ok);
        Hide();
    }
}
