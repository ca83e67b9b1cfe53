/*
 * Holds back progress so that operations lasting under half a second show none. Reported values
 * are buffered until half a second has passed. A 50 ms polling timer then replays the buffer once,
 * and later reports go straight through. Complete finishes at once for short runs, or else pushes
 * 100 and raises completion one second later. A single lock guards the buffer, the flag and the
 * callbacks across timer threads and callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

internal class ProgressTracker : IDisposable
{
    private readonly Timer _timerQueue;
    private Timer? _timerTarget;
    private readonly DateTime _startTime;
    private readonly List<double> _queue = [];
    private readonly object _lockObject = new();
    private bool _isTargetAchieved;
    private readonly Action<double> _targetCallback;
    private readonly Action _completedCallback;

    public ProgressTracker(Action<double> targetCallback, Action onCompleted)
    {
        _targetCallback = targetCallback;
        _completedCallback = onCompleted;
        _startTime = DateTime.UtcNow;

        _timerQueue = new Timer(_ =>
        {
            lock (_lockObject)
            {
                if (_isTargetAchieved)
                   return;

                // If the buffer already ends at 100 or more, nothing is replayed; an empty buffer
                // reads as 0 and does not block the replay.
                if (_queue.LastOrDefault() >= 100)
                    return;

                var elapsed = DateTime.UtcNow - _startTime;
                if (!(elapsed.TotalSeconds >= .5d))
                    return;

                _isTargetAchieved = true;
            
                foreach (var v in _queue)
                    _targetCallback(v);
            }
        }, null, 50, 50);
    }

    public void Report(double value)
    {
        lock (_lockObject)
        {
            _queue.Add(value);
            if (_isTargetAchieved)
                _targetCallback(value);
        }
    }

    public void Complete()
    {
        lock (_lockObject)
        {
            var elapsed = DateTime.UtcNow - _startTime;
            _timerQueue.Dispose();
            // For example, finishing after 0.3 s calls only the completion callback, while
            // finishing after 2 s reports 100 first and completes 1 s later.
            if (elapsed.TotalSeconds < .5d)
            {
                _completedCallback();
                return;
            }
            
            _targetCallback(100);
            _timerTarget = new Timer((_) =>
            {
                _completedCallback();
                _timerTarget?.Dispose();
            }, null, (int)TimeSpan.FromSeconds(1).TotalMilliseconds, Timeout.Infinite);
        }
    }

    public void Dispose()
    {
        _timerQueue.Dispose();
        _timerTarget?.Dispose();
    }
}
