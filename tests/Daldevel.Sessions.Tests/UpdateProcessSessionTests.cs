using System.Collections.Concurrent;
using Daldevel.Sessions;
using Daldevel.Sessions.Logging;
using Daldevel.Sessions.Rendering;

namespace Daldevel.Sessions.Tests;

public class UpdateProcessSessionTests
{
    private sealed class Settings : ISessionSettings { }

    /// <summary>Ticks until told to stop, or throws when asked to.</summary>
    private sealed class TickSession : UpdateProcessSession
    {
        public volatile bool TickResult = true;
        public volatile bool Throw;
        public int Connects;
        public readonly SemaphoreSlim Ticked = new(0);

        /// <summary>Connects and waits for the loop's first tick.</summary>
        public void ConnectAndWait()
        {
            Assert.True(this.Connect());
            Assert.True(this.Ticked.Wait(5000));
        }

        public TickSession() : base(null) { }

        public override ISessionSettings Settings { get; } = new Settings();

        protected override bool ConnectCore(bool reconnecting)
        {
            this.Connects++;
            this.IsConnected = true;
            return true;
        }

        protected override void DisconnectCore(bool reconnecting) { }

        protected override bool UpdateProcessTick()
        {
            if (this.Throw) throw new InvalidOperationException("tick failed");
            Thread.Sleep(1);
            if (this.Ticked.CurrentCount == 0) this.Ticked.Release();
            return this.TickResult;
        }
    }

    private static BlockingCollection<bool> Watch(Session session)
    {
        var events = new BlockingCollection<bool>();
        session.OnDisconnection += (_, user) => events.Add(user);
        return events;
    }

    [Fact]
    public void DisconnectByTheUserIsReportedAsSuch()
    {
        using var session = new TickSession();
        var events = Watch(session);

        session.ConnectAndWait();
        session.Disconnect(true);

        Assert.True(events.TryTake(out var user, 5000));
        Assert.True(user);
        Assert.False(session.IsConnected);
    }

    [Fact]
    public void FailedTickOrExceptionEndsTheLoopAsNotByTheUser()
    {
        using var session = new TickSession();
        var events = Watch(session);
        var logged = new ConcurrentQueue<LogEntry>();
        session.Logger.OnLog += (_, e) => logged.Enqueue(e);

        session.ConnectAndWait();
        session.TickResult = false;
        Assert.True(events.TryTake(out var user, 5000));
        Assert.False(user);

        session.TickResult = true;
        session.ConnectAndWait();
        session.Throw = true;
        Assert.True(events.TryTake(out user, 5000));
        Assert.False(user);
        Assert.Contains(logged, e => e.Level == LogLevel.Error && e.Message == "tick failed");
    }

    [Fact]
    public void ReconnectHidesTheTransientDrop()
    {
        using var session = new TickSession();
        var events = Watch(session);

        session.ConnectAndWait();
        Assert.True(session.Reconnect());
        Assert.Equal(2, session.Connects);
        Assert.False(events.TryTake(out _, 200));

        while (session.Ticked.Wait(0)) { }
        Assert.True(session.Ticked.Wait(5000));
        session.Disconnect(true);
        Assert.True(events.TryTake(out _, 5000));
    }

    [Fact]
    public void DisconnectAfterALoopThatEndedByItselfStillWaitsForTheNextLoop()
    {
        using var session = new TickSession();
        var events = Watch(session);

        // The first loop ends by itself and signals its end (just after the event) to no one.
        session.ConnectAndWait();
        session.TickResult = false;
        Assert.True(events.TryTake(out _, 5000));
        Thread.Sleep(100);
        session.TickResult = true;
        session.ConnectAndWait();
        session.Disconnect(true);
        Assert.True(events.TryTake(out var user, 0));
        Assert.True(user);
    }

    [Fact]
    public void AFailingLogHandlerDoesNotReachTheCaller()
    {
        using var logger = new Logger("test");
        logger.OnLog += (_, _) => throw new Exception("handler");

        logger.Error("message");
    }
}
