using System;
using System.Collections.Generic;

namespace Client
{
	/// <summary>
	/// The factories that give a model its wrapped object when the Objective-C runtime creates the model from a native
	/// handle: one per wrapped type (often an abstract one), keyed by that type.
	/// </summary>
	public static class FactoryResolver
	{
		public static Dictionary<Type, Func<object>> Classes { get; } = new Dictionary<Type, Func<object>>();
	}
}
