/*
 * Describes one grid column: the data property it shows, its header text and name, whether it can
 * be edited, and a width that is left unset when null.
 */
using System;
using System.Data;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Action = System.Action;
using DataTable = System.Data.DataTable;
using DateTime = System.DateTime;
using Daldevel.Rpc;

namespace Daldevel.RemoteDesktopManager;

public class ColumnBinding
{
    public string DataPropertyName { get; set; }
    public bool Editable { get; set; }
    public string HeaderText { get; set; }
    public string Name { get; set; }
    public float? Width { get; set; }
}
