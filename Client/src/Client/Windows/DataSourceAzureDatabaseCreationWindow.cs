/*
 * Dialog for choosing an edition, service objective and maximum size for a new Azure database,
 * with each choice exposed as a string. The edition combo box drives the other two lists. Whenever
 * the edition changes, SetControlStates clears the objective and size lists and refills them from
 * their enum types, passing a predicate and, for Basic and Standard, one of the tier arrays
 * declared below. Callers read Edition, ServiceObjective and MaxSize, which map the active row's
 * enum value to text and give an empty string when no row is active.
 */
using System;
using System.Diagnostics;

using Gtk;

using Daldevel.RemoteDesktopManager;

using Client.Utils;
using Client.Helpers;

namespace Client.Windows
{
	public partial class DataSourceAzureDatabaseCreationWindow : BaseModalDialog
	{
		/// <summary>
		/// Index of the model column that holds the enum value; every getter and SetControlStates
		/// reads this column and casts it back to the enum type.
		/// </summary>
		private const int COMBOBOX_COLUMN_VALUE = 1;

		[Builder.Object] private readonly ComboBox cbEdition;
		[Builder.Object] private readonly ComboBox cbServiceObjective;
		[Builder.Object] private readonly ComboBox cbMaxSize;

		/// <summary>
		/// Passed for the Basic tier. Its 16 entries, plus MaxSize100MB, make up every size the
		/// MaxSize getter maps, so MaxSize100MB is the one size it does not name.
		/// </summary>
		private readonly AzureDatabaseMaxSize[] basicMaxSizeExclusion = new AzureDatabaseMaxSize[]
		{
			AzureDatabaseMaxSize.MaxSize500MB,
			AzureDatabaseMaxSize.MaxSize1GB,
			AzureDatabaseMaxSize.MaxSize2GB,
			AzureDatabaseMaxSize.MaxSize5GB,
			AzureDatabaseMaxSize.MaxSize10GB,
			AzureDatabaseMaxSize.MaxSize20GB,
			AzureDatabaseMaxSize.MaxSize30GB,
			AzureDatabaseMaxSize.MaxSize40GB,
			AzureDatabaseMaxSize.MaxSize50GB,
			AzureDatabaseMaxSize.MaxSize100GB,
			AzureDatabaseMaxSize.MaxSize150GB,
			AzureDatabaseMaxSize.MaxSize200GB,
			AzureDatabaseMaxSize.MaxSize250GB,
			AzureDatabaseMaxSize.MaxSize300GB,
			AzureDatabaseMaxSize.MaxSize400GB,
			AzureDatabaseMaxSize.MaxSize500GB,
		};

		/// <summary>
		/// Passed for the Basic tier; names every objective in the ServiceObjective switch except
		/// Basic itself.
		/// </summary>
		private readonly AzureDatabaseServiceObjective[] basicServiceObjectiveExclusion = new AzureDatabaseServiceObjective[]
		{
			AzureDatabaseServiceObjective.S0,
			AzureDatabaseServiceObjective.S1,
			AzureDatabaseServiceObjective.S2,
			AzureDatabaseServiceObjective.S3,
			AzureDatabaseServiceObjective.P1,
			AzureDatabaseServiceObjective.P2,
			AzureDatabaseServiceObjective.P3
		};

		/// <summary>
		/// Passed for Premium; names Basic and the four S levels, so P1 to P3 are the only
		/// objectives in the getter's switch that it leaves unnamed.
		/// </summary>
		private readonly AzureDatabaseServiceObjective[] premiumServiceObjectiveExclusion = new AzureDatabaseServiceObjective[]
		{
			AzureDatabaseServiceObjective.Basic,
			AzureDatabaseServiceObjective.S0,
			AzureDatabaseServiceObjective.S1,
			AzureDatabaseServiceObjective.S2,
			AzureDatabaseServiceObjective.S3,
		};

		/// <summary>
		/// Standard names only MaxSize100MB, the smallest size in the getter's switch.
		/// </summary>
		private readonly AzureDatabaseMaxSize[] standardMaxSizeExclusion = new AzureDatabaseMaxSize[]
		{
			AzureDatabaseMaxSize.MaxSize100MB,
		};

		/// <summary>
		/// Names Basic and the three P levels, so within the getter's cases only S0 to S3 stay
		/// unnamed.
		/// </summary>
		private readonly AzureDatabaseServiceObjective[] standardServiceObjectiveExclusion = new AzureDatabaseServiceObjective[]
		{
			AzureDatabaseServiceObjective.Basic,
			AzureDatabaseServiceObjective.P1,
			AzureDatabaseServiceObjective.P2,
			AzureDatabaseServiceObjective.P3
		};

		#region Construction

		/// <summary>
		/// Loads the layout through BuilderHelper and hands the builder to the private constructor,
		/// which takes its top-level object by the class name.
		/// </summary>
		public DataSourceAzureDatabaseCreationWindow() : this(BuilderHelper.CreateBuilder(@"/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/DataSourceAzureDatabaseCreationWindow.cs")) { }

		/// <summary>
		/// Binds the builder's widgets and handlers, then lists the tiers; the first one starts
		/// selected and fills the objective and size lists.
		/// </summary>
		private DataSourceAzureDatabaseCreationWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(DataSourceAzureDatabaseCreationWindow)))
		{
			builder.Autoconnect(this);
			this.Translate();

			// The edition list must be filled before SetControlStates, which reads the active
			// edition; with none active it returns early and leaves the other two lists untouched.
			WidgetUtils.PopulateLocalized<AzureDatabaseEdition>(this.cbEdition);
			this.SetControlStates();
		}
		#endregion
		#region Properties

		public string Edition
		{
			get
			{
				// No active row gives an empty string rather than an exception, so callers should
				// treat an empty result as no choice.
				if (!this.cbEdition.GetActiveIter(out var iter))
				{
					return string.Empty;
				}

				var stringValue = (AzureDatabaseEdition)this.cbEdition.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				// Edition text is lower case; a value outside these three cases also falls through
				// to the empty string.
				switch (stringValue)
				{
					case AzureDatabaseEdition.Basic:
						return "basic";
					case AzureDatabaseEdition.Standard:
						return "standard";
					case AzureDatabaseEdition.Premium:
						return "premium";
				}

				return string.Empty;
			}
		}

		public string MaxSize
		{
			get
			{
				if (!this.cbMaxSize.GetActiveIter(out var iter))
				{
					return string.Empty;
				}

				var stringValue = (AzureDatabaseMaxSize)this.cbMaxSize.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				// Each size becomes a number, a space and MB or GB; for example MaxSize1GB gives
				// "1 GB".
				switch (stringValue)
				{
					case AzureDatabaseMaxSize.MaxSize100MB:
						return "100 MB";
					case AzureDatabaseMaxSize.MaxSize500MB:
						return "500 MB";
					case AzureDatabaseMaxSize.MaxSize1GB:
						return "1 GB";
					case AzureDatabaseMaxSize.MaxSize2GB:
						return "2 GB";
					case AzureDatabaseMaxSize.MaxSize5GB:
						return "5 GB";
					case AzureDatabaseMaxSize.MaxSize10GB:
						return "10 GB";
					case AzureDatabaseMaxSize.MaxSize20GB:
						return "20 GB";
					case AzureDatabaseMaxSize.MaxSize30GB:
						return "30 GB";
					case AzureDatabaseMaxSize.MaxSize40GB:
						return "40 GB";
					case AzureDatabaseMaxSize.MaxSize50GB:
						return "50 GB";
					case AzureDatabaseMaxSize.MaxSize100GB:
						return "100 GB";
					case AzureDatabaseMaxSize.MaxSize150GB:
						return "150 GB";
					case AzureDatabaseMaxSize.MaxSize200GB:
						return "200 GB";
					case AzureDatabaseMaxSize.MaxSize250GB:
						return "250 GB";
					case AzureDatabaseMaxSize.MaxSize300GB:
						return "300 GB";
					case AzureDatabaseMaxSize.MaxSize400GB:
						return "400 GB";
					case AzureDatabaseMaxSize.MaxSize500GB:
						return "500 GB";
				}

				return string.Empty;
			}
		}

		public string ServiceObjective
		{
			get
			{
				if (!this.cbServiceObjective.GetActiveIter(out var iter))
				{
					return string.Empty;
				}

				var stringValue = (AzureDatabaseServiceObjective)this.cbServiceObjective.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				// Basic comes back in lower case, while every other objective keeps its upper-case
				// code, so S0 reads "S0".
				switch (stringValue)
				{
					case AzureDatabaseServiceObjective.Basic:
						return "basic";
					case AzureDatabaseServiceObjective.S0:
						return "S0";
					case AzureDatabaseServiceObjective.S1:
						return "S1";
					case AzureDatabaseServiceObjective.S2:
						return "S2";
					case AzureDatabaseServiceObjective.S3:
						return "S3";
					case AzureDatabaseServiceObjective.P1:
						return "P1";
					case AzureDatabaseServiceObjective.P2:
						return "P2";
					case AzureDatabaseServiceObjective.P3:
						return "P3";
				}

				return string.Empty;
			}
		}
		#endregion

		/// <summary>
		/// Rebuilds the objective and size lists for the active edition; the constructor runs it,
		/// and OnEditionChanged runs it again.
		/// </summary>
		private void SetControlStates()
		{
			if (!this.cbEdition.GetActiveIter(out var iter))
			{
				return;
			}

			// The edition is read before the lists are emptied. The casts with ?. skip clearing
			// when a model is not a ListStore.
			var systemType = (AzureDatabaseEdition)this.cbEdition.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

			(this.cbServiceObjective.Model as ListStore)?.Clear();
			(this.cbMaxSize.Model as ListStore)?.Clear();

			switch (systemType)
			{
				case AzureDatabaseEdition.Basic:
					// Each call gets a predicate that matches one value of the list's enum; for
					// Basic that is the Basic objective and MaxSize100MB.
					WidgetUtils.PopulateLocalized(
						this.cbServiceObjective,
						value => value == AzureDatabaseServiceObjective.Basic,
						this.basicServiceObjectiveExclusion
					);

					WidgetUtils.PopulateLocalized(
						this.cbMaxSize,
						value => value == AzureDatabaseMaxSize.MaxSize100MB,
						this.basicMaxSizeExclusion
					);
					break;

				case AzureDatabaseEdition.Standard:
					WidgetUtils.PopulateLocalized(
						this.cbServiceObjective,
						value => value == AzureDatabaseServiceObjective.S0,
						this.standardServiceObjectiveExclusion
					);

					WidgetUtils.PopulateLocalized(
						this.cbMaxSize,
						value => value == AzureDatabaseMaxSize.MaxSize500MB,
						this.standardMaxSizeExclusion
					);
					break;

				case AzureDatabaseEdition.Premium:
					WidgetUtils.PopulateLocalized(
						this.cbServiceObjective,
						value => value == AzureDatabaseServiceObjective.P1,
						this.premiumServiceObjectiveExclusion
					);

					// No array is passed here, so the enum type must be written out, because C#
					// cannot infer the type argument from the lambda alone.
					WidgetUtils.PopulateLocalized<AzureDatabaseMaxSize>(
						this.cbMaxSize,
						value => value == AzureDatabaseMaxSize.MaxSize100MB
					);
					break;
			}
		}


		/// <summary>
		/// The lists are rebuilt here, so any objective or size picked under the previous edition
		/// is replaced.
		/// </summary>
		private void OnEditionChanged(object sender, EventArgs args)
		{
			this.SetControlStates();
		}

		private void OnAzurePricingInformation(object sender, EventArgs args)
		{
			// Starts xdg-open on the pricing page without waiting for it or checking whether a
			// handler is installed.
			Process.Start("xdg-open", "https://azure.microsoft.com/en-us/pricing/details/sql-database/");
		}
	}
}
