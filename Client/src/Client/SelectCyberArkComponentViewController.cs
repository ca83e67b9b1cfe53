/*
 * Shows a pop-up list of components, each given as an (ID, name) pair, and exposes the ID the user
 * picks. The constructor wraps the pairs as ComponentItem objects and preselects the one whose ID
 * matches the default. LoadView builds a header above a one-row grid. The grid's pop-up button is
 * bound by key-value coding to the components array, to each item's exported text and to
 * selectedComponent. A pick therefore flows back through the SelectedComponent setter, and
 * SelectedComponentID reads it from there.
 */
using AppKit;
using Client.Scaffolds;
using CoreFoundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Client;

public class SelectCyberArkComponentViewController : BaseViewController
{
	private ComponentItem? selectedComponent;

	public SelectCyberArkComponentViewController((string, string)[] components, string? defaultComponentID = null)
	{
		// An empty or null name falls back to the ID, so ("a1", "") is shown as "a1".
		Components = components.Select(c => new ComponentItem { ID = c.Item1, Name = string.IsNullOrEmpty(c.Item2) ? c.Item1 : c.Item2, IsDefault = c.Item1 == defaultComponentID }).ToArray();
		// If no ID matches the default, nothing is preselected and SelectedComponentID stays null
		// until the user picks.
		selectedComponent = Components.FirstOrDefault(c => c.ID == defaultComponentID);
	}

	public string? SelectedComponentID => selectedComponent?.ID;

	// used by outlets
	[Export("components")]
	// ReSharper disable once UnusedMember.Local
	private ComponentItem[] Components { get; }

	// used by outlets
	[Export("selectedComponent")]
	// ReSharper disable once UnusedMember.Local
	private ComponentItem? SelectedComponent
	{
		get => selectedComponent;
		// The will/did notifications let the pop-up's selectedObject binding see changes made from
		// code.
		set {
			WillChangeValue("selectedComponent");
			selectedComponent = value;
			DidChangeValue("selectedComponent");
		}
	}

	public override void LoadView()
	{
		base.LoadView();
		View.TranslatesAutoresizingMaskIntoConstraints = false;

		var headerView = new HeaderView
		{
			TranslatesAutoresizingMaskIntoConstraints = false,
			Title = UIResources.gbCyberArkSelectComponent,
			Image = ImageResources.GetSvgLargeImage("CyberArk", Daldevel.RemoteDesktopManager.Managers.ImagePaletteType.Standard)
		};
		headerView.EmbedUnder(View);

		var grid = new UIGrid(Class.Name);
		var box = grid.CreateBox();

		var componentCell = new UIPopUpButtonCell(250);
		// content supplies the item objects, contentValues shows each item's exported "text", and
		// selectedObject writes the pick back into SelectedComponent.
		componentCell.NativeButton.Bind("content", this, "self.components", null);
		componentCell.NativeButton.Bind("contentValues", this, "self.components.text", null);
		componentCell.NativeButton.Bind("selectedObject", this, "self.selectedComponent", null);

		box.CreateStandardRow(new UILabelCell(UIResources.lblComponent, 120, true), componentCell);

		grid.EmbedUnder(View, headerView);

		var minSize = grid.GetMinimumSize();
		View.PreferredSize = new(minSize.Width, minSize.Height + 75);
	}

	/// <summary>
	/// Derives from NSObject so the bindings can read its exported "text" by key path. Text is the
	/// name, followed by the localized default label in parentheses when IsDefault is set.
	/// </summary>
	private sealed class ComponentItem : NSObject
	{
		required public string ID { get; init; }
		required public string Name { get; init; }
		public bool IsDefault { get; set; }

		// ReSharper disable once UnusedMember.Local
		[Export("text")]
		public string Text => IsDefault ? Name + " (" + UIResources.lblDefault + ")" : Name;
	}
}
