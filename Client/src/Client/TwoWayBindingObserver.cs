/*
 * Copies property changes from one observed object onto other objects by key-value observing. Each
 * observed key maps to exactly one target object and one target key path. AddObserver registers
 * for KVO the first time a key appears. ObserveValue receives the change notifications, and
 * OservedPropertyChanged writes the new value to the target only when it differs from the target's
 * current value. RemoveObserver and Clear unregister keys.
 */
using System;
using Foundation;
using System.Collections.Generic;
using AppKit;
using System.Linq;

namespace Client
{
	public class TwoWayBindingObserver : NSObject
	{
		private readonly NSObject observed;
		/// <summary>
		/// Maps each observed key to the key path written on its target; both dictionaries share
		/// the same keys.
		/// </summary>
		private readonly Dictionary<string, string> observerKeys = new Dictionary<string, string>();

		private readonly Dictionary<string, NSObject> observers = new Dictionary<string, NSObject>();

		public TwoWayBindingObserver(NSObject observed)
		{
			this.observed = observed;
		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			var key = keyPath.ToString();
			if (this.observers.ContainsKey(key))
			{
				if (ofObject == this.observed)
				{
					// Only registered keys on the observed object are handled here; all other
					// notifications go to the base class. The new value is present because
					// registration requests the New option.
					this.OservedPropertyChanged(key, change[AppkitConstants.NSKeyValueChangeNewKey]);
					return;
				}
			}

			base.ObserveValue(keyPath, ofObject, change, context);
		}

		public void AddObserver(string observedKey, string observerKey, NSObject observer)
		{
			// Re-adding a key replaces its target without registering again, so each key is
			// registered with KVO once and one RemoveObserver call balances it.
			if (this.observers.ContainsKey(observedKey))
			{
				this.observers[observedKey] = observer;

			}
			else
			{
				this.observers.Add(observedKey, observer);
				this.observed.AddObserver(this, new NSString(observedKey), NSKeyValueObservingOptions.New, IntPtr.Zero);
			}

			if (this.observerKeys.ContainsKey(observedKey))
			{
				this.observerKeys[observedKey] = observerKey;
			}
			else
			{
				this.observerKeys.Add(observedKey, observerKey);
			}
		}

		public void Clear()
		{
			// Walks indexes downward because each RemoveObserver call shrinks the dictionary;
			// enumerating Keys directly while removing would throw.
			for (var i = this.observers.Count - 1; i >= 0; i--)
			{
				var key = this.observers.Keys.ElementAt(i);
				this.RemoveObserver(key);
			}
		}

		public void RemoveObserver(string observedKey)
		{
			if (this.observers.ContainsKey(observedKey))
			{
				var result = this.observers.Remove(observedKey);
				this.observed.RemoveObserver(this, new NSString(observedKey), IntPtr.Zero);
			}

			if (this.observerKeys.ContainsKey(observedKey))
			{
				var result = this.observerKeys.Remove(observedKey);
			}
		}

		private void OservedPropertyChanged(string key, NSObject newValue)
		{
			if (string.IsNullOrEmpty(key))
			{
				return;
			}

			var observerKey = string.Empty;
			if (this.observerKeys.ContainsKey(key))
			{
				observerKey = this.observerKeys[key];
			}

			if (string.IsNullOrEmpty(observerKey))
			{
				return;
			}

			NSObject observer = null;
			if (this.observers.ContainsKey(key))
			{
				observer = this.observers[key];
			}

			if (observer == null)
			{
				return;
			}

			var currentValue = observer.ValueForKeyPath(new NSString(observerKey));
			var should = false;
			// Writes happen only on a real change: a null current value with a null new value, or
			// two equal values, cause no write.
			if (currentValue == null)
			{
				should = newValue != null;
			}
			else
			{
				should = !currentValue.IsEqual(newValue);
			}

			if (should)
			{
				// KVO reports nil new values as NSNull, so both forms are routed to
				// SetNullValueForKeyPath instead of being set as objects.
				if (newValue == null || newValue is NSNull)
				{
					observer.SetNullValueForKeyPath(observerKey, false);
				}
				else
				{
					observer.SetValueForKeyPath(newValue, new NSString(observerKey));
				}
			}
		}
	}
}
