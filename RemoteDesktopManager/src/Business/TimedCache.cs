/*
 * Holds one value that stays fresh for a set number of milliseconds, measured on the masked system
 * tick count. GetValue returns the stored value until it expires, then calls the evaluator and
 * stamps the time. A global kill switch or DisableCache forces every read to re-evaluate.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class TimedCache<T>
    {
        private Func<T> evaluator;

        private int duration;

        private bool allowDebounce; // Allows to extend the blocking time.

        private bool enabled;

        private int lastRefresh;

        private T value;

        public TimedCache(Func<T> evaluate, int durationInMS = 200, bool allowDebounce = false)
        {
            evaluator = evaluate;
            duration = durationInMS;
            this.allowDebounce = allowDebounce;
            enabled = true;
        }

        public TimedCache(int durationInMS = 200, bool allowDebounce = false) : this(null, durationInMS, allowDebounce)
        {
        }

        public bool IsExpired
        {
            get
            {
                // Elapsed time is masked to 31 bits, so it survives tick wraparound: a stored
                // 2147483600 and a current 50 give 98 ms.
                return TimedCache<T>.killSwitch || !enabled || (unchecked(TimedCache<T>.tickCount - lastRefresh) & int.MaxValue) > duration;
            }
        }

        public T Value
        {
            get
            {
                return value;
            }

            set
            {
                this.value = value;
                lastRefresh = TimedCache<T>.tickCount;
            }
        }

        private static bool killSwitch
        {
            get
            {
                return TimedCacheSettings.KillSwitch != null && TimedCacheSettings.KillSwitch.Invoke();
            }
        }

        private static int tickCount
        {
            get
            {
                return Environment.TickCount & int.MaxValue;
            }
        }

        public void DisableCache()
        {
            enabled = false;
        }

        public void EnableCache()
        {
            enabled = true;
        }

        public T GetValue()
        {
            return GetValue(evaluator);
        }

        public T GetValue(Func<T> func)
        {
            if (!IsExpired)
            {
                // With debounce, a hit restarts the clock, so reads closer together than the
                // duration keep the old value indefinitely.
                if (allowDebounce)
                {
                    lastRefresh = TimedCache<T>.tickCount;
                }

                return value;
            }

            T t;
            // GetValue() relies on the constructor's evaluator; after the evaluator-less
            // constructor, pass one here instead.
            Value = t = func();
            return t;
        }

        public void Reset()
        {
            // Puts the last refresh more than duration in the past: with 200 ms it becomes -201,
            // so at tick 1000 the gap is 1201 and the value is expired.
            lastRefresh = -duration - 1;
        }
    }
}
