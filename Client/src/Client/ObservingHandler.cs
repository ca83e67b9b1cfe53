using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace Client
{
	/// <summary>
	/// Key-value observing with delegates: observes each object and key path it is given and calls
	/// the handler registered for them when a change arrives. StopObserving removes one
	/// registration; Clear, and Dispose, remove them all.
	/// </summary>
	public class ObservingHandler : NSObject
	{
		public delegate void ObserveValueEventHandler(string keyPath, NSObject ofObject, NSDictionary change);

		public delegate void SimpleObserveValueEventHandler();

		private class Registration
		{
			public NSObject Observed;
			public string KeyPath;
			public Delegate Handler;
		}

		private readonly List<Registration> registrations = new List<Registration>();

		public void StartObserving(NSObject observed, string keyPath, NSKeyValueObservingOptions options, ObserveValueEventHandler handler)
		{
			Add(observed, keyPath, options, handler);
		}

		public void StartObserving(NSObject observed, string keyPath, NSKeyValueObservingOptions options, SimpleObserveValueEventHandler handler)
		{
			Add(observed, keyPath, options, handler);
		}

		public void StopObserving(NSObject observed, string keyPath, ObserveValueEventHandler handler)
		{
			Remove(observed, keyPath, handler);
		}

		public void StopObserving(NSObject observed, string keyPath, SimpleObserveValueEventHandler handler)
		{
			Remove(observed, keyPath, handler);
		}

		public void Clear()
		{
			foreach (var registration in registrations.ToList())
			{
				Remove(registration.Observed, registration.KeyPath, registration.Handler);
			}
		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			string path = keyPath;
			foreach (var registration in registrations.Where(r => r.Observed == ofObject && r.KeyPath == path).ToList())
			{
				Invoke(registration, change);
			}
		}

		private static void Invoke(Registration registration, NSDictionary change)
		{
			if (registration.Handler is ObserveValueEventHandler handler)
			{
				handler(registration.KeyPath, registration.Observed, change);
			}
			else
			{
				((SimpleObserveValueEventHandler)registration.Handler)();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Clear();
			}
			base.Dispose(disposing);
		}

		private void Add(NSObject observed, string keyPath, NSKeyValueObservingOptions options, Delegate handler)
		{
			if (observed == null || handler == null)
			{
				return;
			}

			// One observer per object and key path. Registered before AddObserver: with Initial, the
			// first call arrives during it.
			var registration = new Registration { Observed = observed, KeyPath = keyPath, Handler = handler };
			bool observing = registrations.Any(r => r.Observed == observed && r.KeyPath == keyPath);
			registrations.Add(registration);
			if (!observing)
			{
				observed.AddObserver(this, keyPath, options, IntPtr.Zero);
			}
			else if (options.HasFlag(NSKeyValueObservingOptions.Initial))
			{
				Invoke(registration, new NSDictionary());
			}
		}

		private void Remove(NSObject observed, string keyPath, Delegate handler)
		{
			var registration = registrations.FirstOrDefault(r => r.Observed == observed && r.KeyPath == keyPath && Equals(r.Handler, handler));
			if (registration == null)
			{
				return;
			}

			registrations.Remove(registration);
			if (!registrations.Any(r => r.Observed == observed && r.KeyPath == keyPath))
			{
				observed.RemoveObserver(this, keyPath);
			}
		}
	}
}
