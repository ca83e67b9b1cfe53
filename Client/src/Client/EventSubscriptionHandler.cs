/*
 * Records event subscriptions so they can be undone together. RegisterEventHandler runs the
 * caller's subscribe action and keeps the handler with its unsubscribe action. Clear, and Dispose
 * through it, runs each kept unsubscribe action on its handler and then forgets them all.
 * Registering and clearing share one lock.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Client
{
    public class EventSubscriptionHandler : IDisposable
    {
        private readonly List<(EventHandler eventHandler, Action<EventHandler> unsubscribeAction)> eventUnsubscribeActions = new List<(EventHandler eventHandler, Action<EventHandler> unsubscribeAction)>();
        private readonly object modificationLock = new object();
        private bool disposed = false;

        public void Clear()
        {
            lock (this.modificationLock)
            {
                foreach (var unsubscribeAction in this.eventUnsubscribeActions)
                {
                    // A null unsubscribe action is skipped, and the pair is still dropped by the
                    // Clear below.
                    unsubscribeAction.unsubscribeAction?.Invoke(unsubscribeAction.eventHandler);
                }

                this.eventUnsubscribeActions.Clear();
            }
        }

        public void Dispose()
        {
            // Only the first Dispose clears, and later calls do nothing.
            if (!this.disposed)
            {
                this.Clear();
                this.disposed = true;
            }
        }

        public void RegisterEventHandler(EventHandler eventHandler, Action<EventHandler> subscribeAction, Action<EventHandler> unsubscribeAction)
        {
            lock (this.modificationLock)
            {
                subscribeAction?.Invoke(eventHandler);
                this.eventUnsubscribeActions.Add((eventHandler, unsubscribeAction));
            }
        }
    }
}
