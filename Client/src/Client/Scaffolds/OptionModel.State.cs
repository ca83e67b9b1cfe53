namespace Client.Scaffolds
{
	/// <summary>
	/// Whether the wrapped options were changed through this model: every setter that stores a new value calls
	/// DidChangeValue, which marks the model, and the preference screens then raise HasChanges.
	/// </summary>
	public partial class OptionModel
	{
		private bool hasChanges;

		[Foundation.Export("hasChanges")]
		public bool HasChanges
		{
			get => hasChanges;
			set => hasChanges = value;
		}

		public override void DidChangeValue(string forKey)
		{
			base.DidChangeValue(forKey);
			hasChanges = true;
		}
	}
}
