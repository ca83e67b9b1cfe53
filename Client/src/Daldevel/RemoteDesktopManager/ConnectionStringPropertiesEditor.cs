/*
 * Keeps an editable list of key/value rows and converts it to and from string arrays of
 * "key=value" entries. LoadProperties fills the shared propertyRows list, the add button appends a
 * blank row, and GetProperties turns the list back into strings; CreateUI, LoadProperties and
 * OnAddProperty each end by calling RebuildUI.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Foundation;
using AppKit;
using Daldevel.UIGrid;
using Daldevel.Resources;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	public class ConnectionStringPropertiesEditor
	{
		private readonly float labelWidth;
		private readonly UIBox parentBox;

		private NSView containerView;
		private UIRow editorContainerRow;
		private readonly List<PropertyRow> propertyRows = new List<PropertyRow>();

		public ConnectionStringPropertiesEditor(UIBox parentBox, float labelWidth = 160)
		{
			this.parentBox = parentBox;
			this.labelWidth = labelWidth;
		}

		public void CreateUI()
		{
			containerView = new NSView();

			var addButtonCell = new UIButtonCell(UIResources.lblAdd, false);
			addButtonCell.NativeButton.Activated += OnAddProperty;

			editorContainerRow = parentBox.CreateStandardRow(
				new UILabelCell("Connection String Properties", labelWidth, true),
				addButtonCell
			);

			RebuildUI();
		}

		/// <summary>
		/// Rows with a blank key are dropped, and an empty value gives the bare key, so key
		/// "Timeout" with value "30" gives "Timeout=30" while "Flag" with no value gives "Flag".
		/// </summary>
		public string[] GetProperties()
		{
			return propertyRows
				.Where(row => !string.IsNullOrWhiteSpace(row.Key))
				.Select(row => string.IsNullOrEmpty(row.Value) ? row.Key : row.Key + "=" + row.Value)
				.ToArray();
		}

		public void LoadProperties(string[] connectionStringProperties)
		{
			// Loading replaces any earlier rows instead of merging, and null input leaves the list
			// empty.
			propertyRows.Clear();

			if (connectionStringProperties != null)
			{
				foreach (var prop in connectionStringProperties)
				{
					if (string.IsNullOrWhiteSpace(prop))
						continue;

					string key, value;
					// The split happens at the first '=', so "a=b=c" gives key "a" and value
					// "b=c". A leading '=' fails the idx > 0 test, so "=x" becomes the whole key
					// with an empty value.
					var idx = prop.IndexOf('=');
					if (idx > 0)
					{
						key = prop.Substring(0, idx);
						value = prop.Substring(idx + 1);
					}
					else
					{
						key = prop;
						value = string.Empty;
					}

					propertyRows.Add(new PropertyRow { Key = key, Value = value });
				}
			}

			RebuildUI();
		}

		void OnAddProperty(object sender, EventArgs e)
		{
			// The new row has a blank key, so GetProperties leaves it out until a key is entered.
			propertyRows.Add(new PropertyRow { Key = string.Empty, Value = string.Empty });
			RebuildUI();
		}

		void RebuildUI()
		{
		}

		class PropertyRow
		{
			public string Key { get; set; } = string.Empty;
			public string Value { get; set; } = string.Empty;
		}
	}
}
