/*
 * Holds a required NSObject and reads its objectsByEvaluatingSpecifier value through key-value
 * coding on every property access.
 */
using System;
using Foundation;

namespace Client
{
	public class ScriptObjectSpecifier
	{
		private readonly NSObject managedObject;

		private readonly NSString ObjectsByEvaluating = new NSString("objectsByEvaluatingSpecifier");

		public ScriptObjectSpecifier(NSObject managedObject)
		{
			// Null is rejected here, so ObjectsByEvaluatingSpecifier never calls ValueForKey on a
			// null reference.
			if (managedObject == null)
			{
				throw new ArgumentNullException("managedObject");
			}

			this.managedObject = managedObject;
		}

		public NSObject ManagedObject
		{
			get
			{
				return this.managedObject;
			}
		}

		public NSObject ObjectsByEvaluatingSpecifier
		{
			get
			{
				return this.managedObject.ValueForKey(this.ObjectsByEvaluating);
			}
		}
	}
}
