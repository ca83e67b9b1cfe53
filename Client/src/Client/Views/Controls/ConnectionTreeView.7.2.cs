/*
 * Declares, in one part of the ConnectionTreeView tree view class, an enum that names columns by
 * fixed integer values. The members run without gaps from Image at 0 to IsAvailable at 49, fifty
 * values in all.
 */
using System;
using Client.Core;
using Client.Core.Controls;
using Client.Core.Models.Data;
using Client.Dialogs;
using Client.Interfaces;
using Client.Managers;
using Client.Tools.Composers;
using Client.Tools.Composers.ConnectionHistory;
using Client.Tools.Composers.Connections;
using Client.Tools.Composers.DataEntries;
using Client.Tools.Composers.Documents;
using Client.Tools.Composers.MacroScripts;
using Client.Tools.Composers.Other;
using Client.Tools.Dialogs;
using Client.Tools.Dialogs.Connections;
using Client.Tools.TreeView;
using Client.Tools.Win32;
using Daldevel.Cultures;
using Daldevel.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Managers;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters.UI;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils.Platform;
using Gtk;
using HtmlAgilityPack;
using Claims = NativeSessions.Claims;
using Type = System.Type;

namespace Client.Views.Controls
{
    public partial class ConnectionTreeView : TreeView, ITreeConnectionSource
    {
        /// <summary>
        /// Every member after Image has an explicit value, so reordering or inserting a member in
        /// the source does not shift existing numbers. A new member needs its own unused value, and
        /// 50 is the next free one.
        /// </summary>
        public enum ConnectionTreeViewColumnID
        {
            /// <summary>
            /// Image has no explicit value and takes 0 because it is the first member.
            /// </summary>
            Image, // firstColumn
            Name = 1, //second column
            Value = 2,
            Visible = 3,
            Editable = 4,
            Color = 5,
            SelectedVisible = 6,
            Selected = 7,
            Parameter = 8,
            Description = 9,
            Host = 10,
            Username = 11,
            AlternateHosts = 12,
            AttachmentCount = 13,
            HandbookCount = 14,
            TaskCount = 15,
            Company = 16,
            ConnectionType = 17,
            /// <summary>
            /// The five custom fields take the consecutive values 18 through 22, so CustomFieldN
            /// equals 17 plus N; for example, CustomField3 is 20.
            /// </summary>
            CustomField1 = 18,
            CustomField2 = 19,
            CustomField3 = 20,
            CustomField4 = 21,
            CustomField5 = 22,
            IsVirtualMachine = 23,
            Details = 24,
            Domain = 25,
            DynamicCredential = 26,
            Expiration = 27,
            IPAddress = 28,
            LastInventoryLoad = 29,
            MAC = 30,
            Manufacturer = 31,
            ModelInformation = 32,
            CustomerNumber = 33,
            OS = 34,
            Permission = 35,
            Rack = 36,
            Serial = 37,
            Site = 38,
            SpecificSettings = 39,
            Status = 40,
            StatusMessage = 41,
            Tag = 42,
            URL = 43,
            Version = 44,
            Repository = 45,
            ServerFeatureRoles = 46,
            CreationDateTime = 47,
            UpdateDateTime = 48,
            IsAvailable = 49

        };
    }
}
