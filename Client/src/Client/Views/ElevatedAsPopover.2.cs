/*
 * Shows a check list of groups, loaded either from Active Directory domain groups or from Azure AD
 * groups, each labelled by its Name. The selected-values properties cast every checked item, so
 * the caller must use the one that matches the type last loaded; the other throws an
 * InvalidCastException when any item is selected.
 */
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.Server.Models.Shared.Pam.Dto.Active_Directory;
using Daldevel.Utils;
using Gtk;

namespace Client.Views
{
    public class ElevatedAsPopover : Popover
    {
        private readonly CheckButtonList checkButtonList;

        [UI] private readonly Viewport viewPort;

        public ElevatedAsPopover() : this(Helpers.BuilderHelper.CreateBuilder())
        {
        }

        ElevatedAsPopover(Builder builder) : base(builder.GetRawOwnedObject("ElevatedAsPopover"))
        {
            builder.Autoconnect(this);
            checkButtonList = new CheckButtonList(true);
            // The check list is created in code and placed inside the viewport taken from the
            // builder; the load methods size that viewport's parent.
            viewPort.Child = checkButtonList;
        }

        public PamAdDomainGroup[] SelectedAdDomainValues => checkButtonList.SelectedValues.Cast<PamAdDomainGroup>().ToArray();

        public PamAzureAdGroup[] SelectedAzureValues => checkButtonList.SelectedValues.Cast<PamAzureAdGroup>().ToArray();

        public string SelectedValuesString => checkButtonList.GetSelectedValuesToString(",");

        /// <summary>
        /// Because the groups become dictionary keys, passing the same group object twice makes
        /// Dictionary.Add throw an ArgumentException.
        /// </summary>
        public void LoadPamGroups(PamAdDomainGroup[] groups)
        {
            checkButtonList.Clear();
            var dict = new Dictionary<object, string>();
            groups.ForEach(g => dict.Add(g, g.Name));
            checkButtonList.LoadValues(dict);

            // The height grows 27 per row from 0 and is capped at six rows (162), so a later load
            // does not start from the height left by the previous one.
            var controlHeight = 27;
            var viewportMaxHeight = controlHeight * 6;
            viewPort.Parent.HeightRequest = 0;

            foreach (var w in checkButtonList.Children)
            {
                if (viewPort.Parent.HeightRequest < viewportMaxHeight)
                {
                    viewPort.Parent.HeightRequest += controlHeight;
                }
                else
                {
                    viewPort.Parent.HeightRequest = viewportMaxHeight;
                }
            }
        }

        public void LoadPamGroups(PamAzureAdGroup[] groups)
        {
            checkButtonList.Clear();
            var dict = new Dictionary<object, string>();
            groups.ForEach(g => dict.Add(g, g.Name));
            checkButtonList.LoadValues(dict);

            // Same sizing as the other overload: three groups give a height of 81, while eight
            // groups reach 162 after six rows and stay there.
            var controlHeight = 27;
            var viewportMaxHeight = controlHeight * 6;
            viewPort.Parent.HeightRequest = 0;

            foreach (var w in checkButtonList.Children)
            {
                if (viewPort.Parent.HeightRequest < viewportMaxHeight)
                {
                    viewPort.Parent.HeightRequest += controlHeight;
                }
                else
                {
                    viewPort.Parent.HeightRequest = viewportMaxHeight;
                }
            }
        }

        /// <summary>
        /// Checks every loaded group.
        /// </summary>
        public void SelectAll()
        {
            checkButtonList.SelectAll();
        }
    }
}
