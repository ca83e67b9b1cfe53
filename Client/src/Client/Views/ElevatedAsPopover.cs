/*
 * Popover with a scrollable check-button list of PAM groups placed inside a builder-created
 * viewport. Each public LoadPamGroups overload maps its groups to a dictionary from group object
 * to display name and hands it to the private overload. That overload clears and refills the list
 * and sizes the viewport's parent. The Selected properties read the checked group objects back,
 * either cast to one group type or joined into a comma-separated string.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Server.Models.Shared.Pam.Dto.Active_Directory;
using Viewport = Gtk.Viewport;
using Builder = Gtk.Builder;

namespace Client.Views;

public class ElevatedAsPopover : Gtk.Popover
{
    [UI] private readonly Viewport viewPort;
    private readonly CheckButtonList checkButtonList;

    public ElevatedAsPopover() : this(BuilderHelper.CreateBuilder())
    {
    }

    private ElevatedAsPopover(Builder builder) : base(builder.GetRawOwnedObject(nameof(ElevatedAsPopover)))
    {
        builder.Autoconnect(this);

        checkButtonList = new CheckButtonList(enableScrolling: true);
        // The list is created in code and placed into the builder's viewport.
        viewPort.Child = checkButtonList;
    }

    /// <summary>
    /// Cast throws if a checked value is of another group type, so use the property that matches
    /// the overload that loaded the list.
    /// </summary>
    public PamAdDomainGroup[] SelectedAdDomainValues => checkButtonList.SelectedValues.Cast<PamAdDomainGroup>().ToArray();
    public PamAzureAdGroup[] SelectedAzureValues => checkButtonList.SelectedValues.Cast<PamAzureAdGroup>().ToArray();
    public string SelectedValuesString => checkButtonList.GetSelectedValuesToString(",");

    public void LoadPamGroups(PamJitGroup[] groups)
    {
        // ToDictionary throws on duplicate keys, so each group object may appear only once.
        LoadPamGroups(groups.ToDictionary(g => (object)g, g => g.Name));
    }

    public void LoadPamGroups(PamAdDomainGroup[] groups)
    {
        LoadPamGroups(groups.ToDictionary(g => (object)g, g => g.Name));
    }

    public void LoadPamGroups(PamAzureAdGroup[] groups)
    {
        LoadPamGroups(groups.ToDictionary(g => (object)g, g => g.Name));
    }

    /// <summary>
    /// Accepts ready-made (value, label) pairs; a duplicate value throws.
    /// </summary>
    public void LoadPamGroups(IEnumerable<(object, string)> groups)
    {
        LoadPamGroups(groups.ToDictionary(g => g.Item1, g => g.Item2));
    }

    private void LoadPamGroups(Dictionary<object, string> mappedPamGroups)
    {
        checkButtonList.Clear();
        checkButtonList.LoadValues(mappedPamGroups);
        // Each row adds 27 to the parent's height request, starting from 0, up to
        // a cap of 6 rows = 162. Starting from 0, four rows give 108, and eight rows stop at 162.
        int nSize = 27;
        int height = nSize * 6;
        // Reset to 0 so that a reload with fewer rows shrinks the popover.
        viewPort.Parent.HeightRequest = 0;
        foreach (var _ in checkButtonList.Children)
        {
            if (viewPort.Parent.HeightRequest < height)
                viewPort.Parent.HeightRequest += nSize;
            else
                viewPort.Parent.HeightRequest = height;
        }
    }

    public void SelectAll()
    {
        checkButtonList.SelectAll();
    }
}
