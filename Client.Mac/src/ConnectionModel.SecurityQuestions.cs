using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// The answers to a data entry's five security questions, as the security-questions dialog edits them: each is the
	/// entry's stored answer of that question.
	/// </summary>
	public partial class ConnectionModel
	{
		[Export("SecurityQuestion1Value")]
		public string SecurityQuestion1Value
		{
			get { return DataEntry.SecurityAnswer1; }
			set { DataEntry.SecurityAnswer1 = value; }
		}

		[Export("SecurityQuestion2Value")]
		public string SecurityQuestion2Value
		{
			get { return DataEntry.SecurityAnswer2; }
			set { DataEntry.SecurityAnswer2 = value; }
		}

		[Export("SecurityQuestion3Value")]
		public string SecurityQuestion3Value
		{
			get { return DataEntry.SecurityAnswer3; }
			set { DataEntry.SecurityAnswer3 = value; }
		}

		[Export("SecurityQuestion4Value")]
		public string SecurityQuestion4Value
		{
			get { return DataEntry.SecurityAnswer4; }
			set { DataEntry.SecurityAnswer4 = value; }
		}

		[Export("SecurityQuestion5Value")]
		public string SecurityQuestion5Value
		{
			get { return DataEntry.SecurityAnswer5; }
			set { DataEntry.SecurityAnswer5 = value; }
		}
	}
}
