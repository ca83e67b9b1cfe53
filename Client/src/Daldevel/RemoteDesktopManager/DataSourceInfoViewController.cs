/*
 * Shows information about one connection data source inside an embedded view and passes on the
 * change notifications from the data source service. Initialize subscribes to
 * Kernel.DataSourceService.DataSourceChanged. Each notification runs the overridable
 * OnDataSourceChanged hook and then raises this controller's own DataSourceChanged event. Release
 * calls Terminate only after the base release succeeds, and Terminate removes the subscription
 * before the base teardown. Setup stores the data source ID that the DataSource property later
 * looks up in the service.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class DataSourceInfoViewController : BaseEmbeddedViewController, IDataSourceInfoViewController
    {
		/// <summary>
		/// Set once Terminate has removed the handler, so a later Terminate call does not try to
		/// remove it again.
		/// </summary>
		bool _cbDataSourceChangedDisposed;
        /// <summary>
        /// Stays Guid.Empty until Setup receives a non-null data source.
        /// </summary>
        Guid _dataSourceId;
        DataSourceInfoModel _dataSourceInfo = new DataSourceInfoModel();

        public DataSourceInfoViewController() { }

        public DataSourceInfoViewController(IntPtr handle) : base(handle) { }

        /// <summary>
        /// Sets only the title; the ID that DataSource reads is stored by Setup, not here.
        /// </summary>
        public DataSourceInfoViewController(BaseConnectionDataSource dataSource)
        {
            if (dataSource != null)
            {
                this.Text = dataSource.Name;
            }
        }

        public DataSourceInfoViewController(BaseConnectionDataSource dataSource, string nibName) : base(nibName)
        {
            if (dataSource != null)
            {
                this.Text = dataSource.Name;
            }
        }

        /// <summary>
        /// Looked up in the service by the stored ID on every read rather than cached.
        /// </summary>
        public BaseConnectionDataSource DataSource => Kernel.DataSourceService.FindDataSource(DataSourceID);

        /// <summary>
        /// Null here; subclasses that have a toolbar override this.
        /// </summary>
        public virtual Client.Controls.ActionBar Toolbar => null;

        protected Guid DataSourceID
        {
            get { return _dataSourceId; }
            set { _dataSourceId = value; }
        }

        [Export("dataSourceInfo")]
        protected DataSourceInfoModel DataSourceInfo
        {
            get { return _dataSourceInfo; }
            // The assignment sits between the will/did change calls so bindings on the
            // "dataSourceInfo" key see the whole model being replaced.
            set { WillChangeValue("dataSourceInfo"); _dataSourceInfo = value; DidChangeValue("dataSourceInfo"); }
        }

        public event EventHandler DataSourceChanged;

        public virtual void RefreshInformation() { }

        /// <summary>
        /// <para>On every time the view is release, we call Terminate() to revoke
        ///  all events and avoid error trying to update a UI control out of a viewController.
        /// </para>
        /// 
        /// Because of this, Terminate and Initialize should be re-implemented to call the base first 
        /// to avoid new data source behaving oddly.
        /// </summary>
        public override bool Release()
        {
            // If the base refuses to release, Terminate is skipped and the subscription stays in
            // place.
            if (!base.Release())
            {
                return false;
            }

            this.Terminate();
            return true;
        }

        public override void Terminate()
        {
			if (!_cbDataSourceChangedDisposed)
			{
				Kernel.DataSourceService.DataSourceChanged -= cbDataSourceChanged;
				_cbDataSourceChangedDisposed = true;
			}

            base.Terminate();
        }

		/// <summary>
		/// Builds the usage label from value and maxValue by display type. Example: 512 of 2048 as
		/// Percent gives 512m / 2048m * 100 = 25.00, so "25.00%". Decimal math keeps the scale and
		/// nothing is rounded. PercentAndUnit appends " (", the unit text and ")".
		/// </summary>
		protected static string GetProgressDisplayText(int value, int maxValue, DataSourceInfoUnitDisplayType unitDisplayType)
		{
			var txt = string.Empty;
			if (unitDisplayType == DataSourceInfoUnitDisplayType.Percent || unitDisplayType == DataSourceInfoUnitDisplayType.PercentAndUnit)
			{
				// A maximum of zero or less shows 0% instead of dividing by zero.
				if (maxValue <= 0)
				{
					txt = string.Format("{0}%", 0);
				}
				else
				{
					txt = string.Format("{0}%", ((decimal)value) / ((decimal)maxValue) * 100);
				}

				if (unitDisplayType == DataSourceInfoUnitDisplayType.PercentAndUnit)
				{
					txt += " (";
				}
			}
			if (unitDisplayType == DataSourceInfoUnitDisplayType.Unit || unitDisplayType == DataSourceInfoUnitDisplayType.PercentAndUnit)
			{
				// A maximum of zero or less shows the unlimited text; the used value is always
				// formatted as kilobytes.
				txt += string.Format("{0} / {1}"
					, StringUtils.FormatKiloByteToString(value)
					, maxValue <= 0 ? Properties.UIResources.UnlimitedV : StringUtils.FormatKiloByteToString(maxValue));
				if (unitDisplayType == DataSourceInfoUnitDisplayType.PercentAndUnit)
				{
					txt += ")";
				}
			}
			// Number and Expiring replace the text outright instead of appending to it.
			if (unitDisplayType == DataSourceInfoUnitDisplayType.Number)
			{
				txt = string.Format("{0} / {1}", value, maxValue);
			}
			if (unitDisplayType == DataSourceInfoUnitDisplayType.Expiring)
			{
				txt = string.Format("{0:d}", value);
			}
			return txt;
		}

		protected override void Initialize()
		{
			base.Initialize();

			// Pairs with the removal in Terminate.
			Kernel.DataSourceService.DataSourceChanged += cbDataSourceChanged;
		}

		protected virtual void OnDataSourceChanged()
		{
		}

		/// <summary>
		/// A null data source leaves the previous ID in place but is still passed to the user info
		/// view's Setup.
		/// </summary>
		protected void Setup(BaseConnectionDataSource dataSource, DataSourceInfoUserInfoView dataSourceInfoUserInfoView)
		{
			if (dataSource != null)
			{
				this.DataSourceID = dataSource.ID;
			}

			dataSourceInfoUserInfoView.Setup(dataSource);
		}

		void cbDataSourceChanged(object sender, EventArgs e)
		{
			// The subclass hook runs before outside listeners are told. The service's sender and
			// args are forwarded unchanged.
			this.OnDataSourceChanged();

			if (DataSourceChanged != null)
			{
				DataSourceChanged(sender, e);
			}
		}
    }
}
