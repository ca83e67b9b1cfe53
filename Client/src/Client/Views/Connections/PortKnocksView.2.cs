/*
 * Edits an ordered list of port knocks, each a protocol type and a port. orderList holds the
 * authoritative order, and storePortKnocks mirrors it with rows of protocol text, port, protocol
 * type and the PortKnock object. After a move, Reload rebuilds the store from orderList. Adding
 * and editing share one popover, and OnOk tells them apart by the widget the popover was anchored
 * to. Reading PortKnocks stamps each item's SortPriority with its position, and SetControlStates
 * enables buttons from the current selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Client.Helpers;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Button = Gtk.Button;

namespace Client.Views.Connections;

public class PortKnocksView : Grid
{
    /// <summary>
    /// Store column holding the PortKnock object itself; GetSelectedPortKnock reads the same column
    /// through the literal 3.
    /// </summary>
    private const int MODEL_VALUE_COLUMN_ID = 3;
    
    [Builder.ObjectAttribute] private readonly TreeView tvPortKnocks;
    [Builder.ObjectAttribute] private readonly ListStore storePortKnocks;
    [Builder.ObjectAttribute] private readonly Button butEdit;
    [Builder.ObjectAttribute] private readonly Button butDelete;
    [Builder.ObjectAttribute] private readonly Button butMoveUp;
    [Builder.ObjectAttribute] private readonly Button butMoveDown;
    [Builder.ObjectAttribute] private readonly Popover popAddEdit;
    [Builder.ObjectAttribute] private readonly ComboBox cbProtocolType;
    [Builder.ObjectAttribute] private readonly SpinButton sbPort;

    /// <summary>
    /// Source of order for moves and SortPriority; every add or remove must also update
    /// storePortKnocks, or Reload and the view drift apart.
    /// </summary>
    private readonly ObservableCollection<PortKnock> orderList = new();

    public PortKnocksView() : this(BuilderHelper.CreateBuilder())
    {
    }

    private PortKnocksView(Builder builder) : base(builder.GetRawOwnedObject("PortKnocksView"))
    {
        builder.Autoconnect(this);
        
        this.Translate();
        popAddEdit.Translate();
    }

    /// <summary>
    /// Sets each item's SortPriority to its zero-based index before returning it, so with three
    /// knocks the priorities become 0, 1 and 2. The returned list is new but holds the same
    /// objects.
    /// </summary>
    public List<PortKnock> PortKnocks
    {
        get
        {
            List<PortKnock> list = [];
            
            foreach (PortKnock portKnock in orderList)
            {
                portKnock.SortPriority = orderList.IndexOf(portKnock);
                list.Add(portKnock);
            }

            return list;
        }
    }

    /// <summary>
    /// Appends to both the store and orderList without clearing either, then selects the first row
    /// and refreshes button states.
    /// </summary>
    public void LoadSettings(PortKnock[] portKnocks)
    {
        foreach (PortKnock portKnock in portKnocks)
        {
            storePortKnocks.AppendValues(portKnock.ProtocolType.ToString(), portKnock.Port, portKnock.ProtocolType, portKnock);
            orderList.Add(portKnock);
        }

        SelectFirstPortKnock();
        SetControlStates();
    }

    /// <summary>
    /// Clearing the store drops the selection, so callers reselect afterwards.
    /// </summary>
    private void Reload()
    {
        storePortKnocks.Clear();
        
        foreach (PortKnock portKnock in orderList)
        {
            storePortKnocks.AppendValues(portKnock.ProtocolType.ToString(), portKnock.Port, portKnock.ProtocolType, portKnock);
        }
    }

    private void SelectFirstPortKnock()
    {
        if (tvPortKnocks.Model.GetIterFirst(out TreeIter iter))
        {
            tvPortKnocks.Selection.SelectIter(iter);
        }
    }

    /// <summary>
    /// Scans rows comparing the stored object with == and selects and scrolls to the first match; a
    /// null or absent knock leaves the selection as it was.
    /// </summary>
    private void SelectPortKnock(PortKnock portKnock)
    {
        if (portKnock is null)
        {
            return;
        }
            
        if (tvPortKnocks.Model.GetIterFirst(out TreeIter iter))
        {
            do
            {
                if (((PortKnock)tvPortKnocks.Model.GetValue(iter, MODEL_VALUE_COLUMN_ID)) == portKnock)
                {
                    tvPortKnocks.Selection.SelectIter(iter);
                    tvPortKnocks.ScrollToCell(tvPortKnocks.Model.GetPath(iter), null, true, 0f, 0f);
                    break;
                }
            } while (tvPortKnocks.Model.IterNext(ref iter));
        }
    }

    /// <summary>
    /// Falls back to Udp when no combo row is active; the value comes from combo column 1.
    /// </summary>
    private PortKnockProtocolType GetProtocolType()
    {
        if (!cbProtocolType.GetActiveIter(out TreeIter iter))
        {
            return PortKnockProtocolType.Udp;
        }

        return (PortKnockProtocolType)cbProtocolType.Model.GetValue(iter, 1);
    }
    
    /// <summary>
    /// selectedIter is TreeIter.Zero when nothing is selected.
    /// </summary>
    private PortKnock GetSelectedPortKnock(out TreeIter selectedIter)
    {
        selectedIter = TreeIter.Zero;

        if (tvPortKnocks.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
        {
            selectedIter = iter;
            return (PortKnock)model.GetValue(iter, 3);
        }

        return null;
    }

    private bool HasSelectedPortKnock()
    {
        return GetSelectedPortKnock(out _) is not null;
    }

    /// <summary>
    /// Resets the form to Udp and port 0. Anchoring the popover to the sender matters, because OnOk
    /// treats any anchor other than butEdit as an add.
    /// </summary>
    private void OnAdd(object sender, EventArgs args)
    {
        (cbProtocolType.Model as ListStore)?.Clear();
        cbProtocolType.PopulateLocalized<PortKnockProtocolType>(value => value == PortKnockProtocolType.Udp);

        sbPort.Value = 0;
            
        popAddEdit.RelativeTo = sender as Widget;
        popAddEdit.Show();
    }

    /// <summary>
    /// Asks for confirmation, then removes the row and the list item together, and moves the
    /// selection back to the first row.
    /// </summary>
    private void OnRemove(object sender, EventArgs args)
    {
        PortKnock portKnock = GetSelectedPortKnock(out TreeIter selectedIter);

        if (portKnock is null)
        {
            return;
        }

        if (UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedPortKnock) != System.Windows.Forms.DialogResult.Yes)
        {
            return;
        }

        // ListStore automatically changes the selected index
        storePortKnocks.Remove(ref selectedIter);
        orderList.Remove(portKnock);
        SelectFirstPortKnock();
        SetControlStates();
    }

    /// <summary>
    /// Prefills the popover with the selected knock's protocol and port; anchoring to butEdit makes
    /// OnOk update it in place.
    /// </summary>
    private void OnEdit(object sender, EventArgs args)
    {
        PortKnock portKnock = GetSelectedPortKnock(out TreeIter selectedIter);

        if (portKnock is null)
        {
            return;
        }

        (cbProtocolType.Model as ListStore)?.Clear();
        cbProtocolType.PopulateLocalized<PortKnockProtocolType>(value => value == portKnock.ProtocolType);
        sbPort.Value = portKnock.Port;
        
        popAddEdit.RelativeTo = sender as Widget;
        popAddEdit.Show();
    }

    /// <summary>
    /// Needs the selected index above 0, which SetControlStates ensures by disabling the button on
    /// the first item; index 2, for example, moves to 1.
    /// </summary>
    private void OnMoveUp(object sender, EventArgs args)
    {
        PortKnock portKnock = GetSelectedPortKnock(out _);
        
        if (portKnock is null)
        {
            return;
        }

        int index = orderList.IndexOf(portKnock);
        orderList.Move(index, index - 1);
        
        Reload();
        SelectPortKnock(portKnock);
        SetControlStates();
    }

    /// <summary>
    /// Needs the selected index below the last one, which SetControlStates ensures; index 0 of
    /// three moves to 1.
    /// </summary>
    private void OnMoveDown(object sender, EventArgs args)
    {
        PortKnock portKnock = GetSelectedPortKnock(out _);
        
        if (portKnock is null)
        {
            return;
        }

        int index = orderList.IndexOf(portKnock);
        orderList.Move(index, index + 1);
        
        Reload();
        SelectPortKnock(portKnock);
        SetControlStates();
    }

    private void OnCancel(object sender, EventArgs args)
    {
        popAddEdit.Hide();
    }

    /// <summary>
    /// The edit path changes the selected object in place and rewrites its row. With no selection
    /// it returns and leaves the popover open. The add path appends a new knock to both the store
    /// and orderList.
    /// </summary>
    private void OnOk(object sender, EventArgs args)
    {
        if (popAddEdit.RelativeTo == butEdit)
        {
            PortKnock portKnock = GetSelectedPortKnock(out TreeIter selectedIter);
            
            if (portKnock is null)
            {
                return;
            }
            
            portKnock.ProtocolType = GetProtocolType();
            portKnock.Port = sbPort.ValueAsInt;

            storePortKnocks.SetValues(selectedIter, portKnock.ProtocolType.ToString(), portKnock.Port, portKnock.ProtocolType, portKnock);
            SelectPortKnock(portKnock);
        }
        else
        {
            PortKnock portKnock = new()
            {
                ProtocolType = GetProtocolType(),
                Port = sbPort.ValueAsInt,
            };
            
            storePortKnocks.AppendValues(portKnock.ProtocolType.ToString(), portKnock.Port, portKnock.ProtocolType, portKnock);
            orderList.Add(portKnock);
            SelectPortKnock(portKnock);
        }
        
        popAddEdit.Hide();
        SetControlStates();
    }
    
    private void OnSelectionChanged(object sender, EventArgs args)
    {
        SetControlStates();
    }
    
    /// <summary>
    /// With three knocks and index 0 selected, Move Up is disabled and Move Down enabled; at index
    /// 2 the reverse holds. Without a selection, all four buttons are disabled.
    /// </summary>
    private void SetControlStates()
    {
        if (HasSelectedPortKnock())
        {
            PortKnock portKnock = GetSelectedPortKnock(out _);
            butMoveUp.Sensitive = orderList.IndexOf(portKnock) > 0;
            butMoveDown.Sensitive = orderList.IndexOf(portKnock) < orderList.Count - 1;
            butEdit.Sensitive = butDelete.Sensitive = true;
        }
        else
        {
            butEdit.Sensitive = butDelete.Sensitive = butMoveUp.Sensitive = butMoveDown.Sensitive = false;
        }
    }
}
