using WaykSharee;
using WaykView;

namespace WaykSharee.Tests;

/// <summary>
/// The viewer's session stages. The Wayk engine (libDaldevelWayk) can't be had here, so a real
/// WaykSharee stops at its first native call; the stage rules are run with stages that succeed
/// or fail on demand.
/// </summary>
public class ShareeTests
{
    [Fact]
    public void OpeningWithoutTheEngineFailsAtInitializeWithTheMissingLibrary()
    {
        var sharee = new global::WaykSharee.WaykSharee(new WaykShareeSettings { Hostname = "127.0.0.1" });
        var states = new List<ShareeState>();
        sharee.OnStateChanged += (s, state) => states.Add(state);

        var result = sharee.Open();

        Assert.False(result.Succeeded);
        Assert.Contains("libDaldevelWayk", result.Error.Message);
        Assert.Equal(new[] { ShareeState.Initializing }, states);
    }

    class StagedSharee : Sharee
    {
        public string Fails;
        public bool Throws;
        public readonly List<string> Ran = new();

        Result Run(string stage)
        {
            Ran.Add(stage);
            if (stage == Fails && Throws) throw new InvalidOperationException(stage + " broke");
            return stage == Fails ? new Result(new Error(7, stage)) : Result.Success;
        }

        protected override Result Initialize() => Run("Initialize");
        protected override Result Connect() => Run("Connect");
        protected override Result Start() => Run("Start");
        protected override Result Stop() => Run("Stop");
        protected override Result Disconnect() => Run("Disconnect");
        protected override Result Uninitialize() => Run("Uninitialize");
    }

    [Fact]
    public void OpenAndCloseRunTheirStagesInOrderAndStopAtTheFirstFailure()
    {
        var ok = new StagedSharee();
        var states = new List<ShareeState>();
        ok.OnStateChanged += (s, state) => states.Add(state);
        Assert.True(ok.Open().Succeeded);
        Assert.True(ok.Close().Succeeded);
        Assert.Equal(new[] { "Initialize", "Connect", "Start", "Stop", "Disconnect", "Uninitialize" }, ok.Ran);
        Assert.Equal(ShareeState.Uninitialized, ok.State);
        Assert.Equal(12, states.Count);

        var refused = new StagedSharee { Fails = "Connect" };
        var result = refused.Open();
        Assert.False(result.Succeeded);
        Assert.Equal(7u, result.Error.Code);
        Assert.Equal(new[] { "Initialize", "Connect" }, refused.Ran);
        Assert.Equal(ShareeState.ConnectionFailed, refused.State);

        var stuck = new StagedSharee { Fails = "Stop" };
        stuck.Open();
        Assert.False(stuck.Close().Succeeded);
        Assert.Equal(ShareeState.StopFailed, stuck.State);
        Assert.DoesNotContain("Disconnect", stuck.Ran);
    }

    [Fact]
    public void AThrowingStageBecomesAFailedResultAndLeavesTheStateInProgress()
    {
        var sharee = new StagedSharee { Fails = "Start", Throws = true };

        var result = sharee.Open();

        Assert.False(result.Succeeded);
        Assert.Equal(0u, result.Error.Code);
        Assert.Contains("Start broke", result.Error.Message);
        Assert.Equal(ShareeState.Starting, sharee.State);
    }
}
