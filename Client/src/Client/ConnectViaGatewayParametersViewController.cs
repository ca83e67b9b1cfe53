/*
 * Shows a two-row form for choosing a gateway and an application protocol, wired to NSPopUpButtons
 * through Cocoa bindings. The pop-ups reach the exported properties by key-value coding: gateways
 * are wrapped once in NSObject models that expose "name", and protocols come as an NSArray of enum
 * value models that expose "text". The selection setters raise Will/DidChangeValue so the bindings
 * see changes made in code, and the choice is read back through the public Gateway and Protocol
 * properties. Gateway stays null until LoadView selects the first gateway.
 */
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Client
{
	public class ConnectViaGatewayParametersViewController : BaseViewController
	{
		public ConnectViaGatewayParametersViewController(ConnectionEngine engine, DaldevelGateway[] gateways) : base(engine)
		{
			loadedGateways = gateways;
		}

		private readonly DaldevelGateway[] loadedGateways;

		/// <summary>
		/// Lazily built cache of wrapped gateways; null until AvailableGateways is first read.
		/// </summary>
		private PopUpGatewayModel[] availableGateways;

		private NSArray availableProtocols;

		private PopUpGatewayModel selectedGateway;
		
		private BRAROVANApplicationProtocol selectedProtocol;

		public DaldevelGateway Gateway => SelectedGateway?.Gateway;

		public BRAROVANApplicationProtocol Protocol => selectedProtocol;

		[Export("availableGateways")]
		private PopUpGatewayModel[] AvailableGateways
		{
			get
			{
				// Built only on the first read, so every later read returns the same model
				// instances; the selectedObject binding has to find the selected model among these
				// content objects.
				if (this.availableGateways == null)
				{
					var availableGateways = new List<PopUpGatewayModel>();

					foreach (var gateway in loadedGateways)
					{
						availableGateways.Add(new PopUpGatewayModel(gateway));
					}
					this.availableGateways = availableGateways.ToArray();
				}
				return this.availableGateways;
			}
		}

		[Export("availableProtocols")]
		private NSArray AvailableProtocols
		{
			get
			{
				if (availableProtocols == null)
					availableProtocols = UIHelper.GetEnumValues<BRAROVANApplicationProtocol>();
				return availableProtocols;
			}
		}

		[Export("selectedGateway")]
		private PopUpGatewayModel SelectedGateway
		{
			get
			{
				return selectedGateway;
			}
			set
			{
				// The Will/Did pair notifies KVO observers, so the pop-up's selectedObject binding
				// refreshes when code assigns this property, as LoadView does.
				WillChangeValue("selectedGateway");
				selectedGateway = value;
				DidChangeValue("selectedGateway");
			}
		}

		/// <summary>
		/// Read and written by the pop-up's selection binding; null or a value outside
		/// BRAROVANApplicationProtocol falls back to the enum default.
		/// </summary>
		[Export("selectedProtocol")]
		private EnumValueModel SelectedProtocol
		{
			get
			{
				// Maps the stored enum back to its model by comparing integer values; if no item
				// matches, it returns null and the pop-up shows no selection.
				for (nuint i = 0; i < AvailableProtocols.Count; i++)
				{
					var item = AvailableProtocols.GetItem<EnumValueModel>(i);
					if (item != null && IsSelectedProtocol(item))
						return item;
				}
				return null;
			}
			set
			{
				WillChangeValue("selectedProtocol");
				if(value == null || !Enum.IsDefined(typeof(BRAROVANApplicationProtocol), value.Value))
				{
					selectedProtocol = default(BRAROVANApplicationProtocol);
				}
				else
				{
					selectedProtocol = (BRAROVANApplicationProtocol)value.Value;
				}
				DidChangeValue("selectedProtocol");
			}
		}
		
		public override void LoadView()
		{
			base.LoadView();

			var header = new HeaderView()
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Title = UIResources.gbConnectViaGatewayParameters,
				Image = ImageResources.RibbonDaldevelGatewayLarge
			};

			header.EmbedUnder(View);

			var grid = new Daldevel.UIGrid.UIGrid(Class.Name);

			var box = grid.CreateBox();

			var gatewayValueCell = new UIPopUpButtonCell(250f);
			gatewayValueCell.NativeButton.Bind("content", this, "availableGateways", null);
			// Pop-up titles come from the "name" key path of each PopUpGatewayModel in the content
			// array.
			gatewayValueCell.NativeButton.Bind("contentValues", this, "availableGateways.name", null);
			gatewayValueCell.NativeButton.Bind("selectedObject", this, "selectedGateway", null);

			box.CreateStandardRow(new UILabelCell(UIResources.lblGateway, 200, true), gatewayValueCell);

			// Needs at least one gateway: with an empty array this indexing throws
			// IndexOutOfRangeException.
			SelectedGateway = AvailableGateways[0];

			var protocolValueCell = new UIPopUpButtonCell(250f);
			protocolValueCell.NativeButton.Bind("content", this, "availableProtocols", null);
			protocolValueCell.NativeButton.Bind("contentValues", this, "availableProtocols.text", null);
			protocolValueCell.NativeButton.Bind("selectedObject", this, "selectedProtocol", null);

			box.CreateStandardRow(new UILabelCell(UIResources.lblProtocol, 200, true), protocolValueCell);


			grid.EmbedUnder(View, header);

			var size = grid.GetMinimumSize();

			// Pads the grid's minimum size, e.g. a 470×120 grid gives a preferred size of 490×195.
			View.PreferredSize = new CoreGraphics.CGSize(size.Width + 20, size.Height + 75);
		}

		private bool IsSelectedProtocol(EnumValueModel value)
		{
			// EnumValueModel carries the integer form of the enum, so the selected enum is cast to
			// int for the comparison.
			return value.Value == (int)selectedProtocol;
		}
		
		/// <summary>
		/// Derives from NSObject so it can sit in the bound content array and expose "name" to
		/// key-value coding through Export.
		/// </summary>
		private class PopUpGatewayModel : NSObject
		{
			public PopUpGatewayModel(DaldevelGateway gateway)
			{
				this.Gateway = gateway;
			}

			public DaldevelGateway Gateway { get; private set; }
			
			[Export("name")]
			private string Name => Gateway.Name;
		}
	}
}
