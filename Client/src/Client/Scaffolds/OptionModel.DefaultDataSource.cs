using Foundation;

namespace Client.Scaffolds
{
	public partial class OptionModel
	{
		/// <summary>
		/// The data source picked in the start-up popup; the data source options apply it as the
		/// default when the dialog is accepted.
		/// </summary>
		[Export ("DefaultDataSource")]
		public DataSourceWrapper DefaultDataSource
		{
			get => _defaultDataSource;
			set
			{
				WillChangeValue ("DefaultDataSource");
				_defaultDataSource = value;
				DidChangeValue ("DefaultDataSource");
				OnPropertyChanged ("DefaultDataSource");
			}
		}
	}
}
