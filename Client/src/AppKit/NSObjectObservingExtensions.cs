using System.Runtime.CompilerServices;
using Client;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// Key-value observing started on the observed object itself: each object gets one
	/// ObservingHandler, which lives as long as the object does.
	/// </summary>
	public static class NSObjectObservingExtensions
	{
		private static readonly ConditionalWeakTable<NSObject, ObservingHandler> handlers = new ConditionalWeakTable<NSObject, ObservingHandler>();

		public static void StartObserving(this NSObject observed, string keyPath, NSKeyValueObservingOptions options, ObservingHandler.ObserveValueEventHandler handler)
		{
			handlers.GetValue(observed, _ => new ObservingHandler()).StartObserving(observed, keyPath, options, handler);
		}

		public static void StartObserving(this NSObject observed, string keyPath, NSKeyValueObservingOptions options, ObservingHandler.SimpleObserveValueEventHandler handler)
		{
			handlers.GetValue(observed, _ => new ObservingHandler()).StartObserving(observed, keyPath, options, handler);
		}
	}
}
