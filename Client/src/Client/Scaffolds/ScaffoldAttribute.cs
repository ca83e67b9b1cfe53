using System;

namespace Client.Scaffolds
{
	/// <summary>
	/// Marks a class of ConnectionScaffolds.designer.cs as a scaffold: a subclass of an entry's settings type whose
	/// properties (and, when WithMetadata is set, its ScaffoldModel's Display and Layout attributes) describe the
	/// fields of a generated settings form.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class ScaffoldAttribute : Attribute
	{
		public ScaffoldAttribute() { }

		public ScaffoldAttribute(bool withMetadata)
		{
			WithMetadata = withMetadata;
		}

		public bool WithMetadata { get; }
	}

	/// <summary>
	/// Marks the classes of MetaDataConnectionTypes.cs: subclasses that expose an entry's settings types under
	/// Client.Scaffolds.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class MetaDataAttribute : Attribute
	{
	}
}
