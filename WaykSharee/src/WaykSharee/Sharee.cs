/*
 * Base class for a sharing session with a fixed lifecycle. Open runs the Initialize, Connect and
 * Start stages in that order, and Close runs Stop, Disconnect and Uninitialize. Each stage sets a
 * transitional state, calls a virtual hook, then sets a success or failure state. OnStateChanged
 * is raised for each actual change. A sequence stops at the first failing stage, and thrown
 * exceptions become failed Results.
 */
using System;

using WaykView;

namespace WaykSharee
{
    public abstract class Sharee
    {
        public Guid ID { get; }

        ShareeState state;
        public ShareeState State
        {
            get { return state; }
            private set
            {
                // Setting the same state again raises no event; handlers run synchronously on the
                // thread that runs the stage.
                if (state != value) {
                    state = value;
                    OnStateChanged?.Invoke(this, state);
                }
            }
        }

        /// <summary>
        /// Holds the result of the latest hook that returned. If a hook throws, it keeps the
        /// previous value, and State stays at the transitional value such as Connecting.
        /// </summary>
        protected Result LastResult
        {
            get;
            private set;
        }

        public Sharee()
        {
            ID = Guid.NewGuid();
        }

        /// <summary>
        /// If Connect fails, State ends as ConnectionFailed, Start never runs, and Connect's Result
        /// is returned.
        /// </summary>
        public Result Open()
        {
            Result result;
            if (!ExecuteStage(InitializeCore, nameof(InitializeCore), out result)) {
                return result;
            }

            if (!ExecuteStage(ConnectCore, nameof(ConnectCore), out result)) {
                return result;
            }

            if (!ExecuteStage(StartCore, nameof(StartCore), out result)) {
                return result;
            }

            // When every stage succeeds, this is the Result returned by Start.
            return result;
        }

        /// <summary>
        /// Runs regardless of the current State, including after a failed Open.
        /// </summary>
        public Result Close()
        {
            Result result;
            if (!ExecuteStage(StopCore, nameof(StopCore), out result)) {
                return result;
            }

            if (!ExecuteStage(DisconnectCore, nameof(DisconnectCore), out result)) {
                return result;
            }

            if (!ExecuteStage(UninitializeCore, nameof(UninitializeCore), out result)) {
                return result;
            }

            return result;
        }

        /// <summary>
        /// Catches any exception from a stage and wraps ex.ToString(), which includes the stack
        /// trace, in an Error. The bool lets Open and Close stop early.
        /// </summary>
        bool ExecuteStage(Func<Result> stage, string name, out Result result)
        {
            try {
                result = stage();
            } catch (Exception ex) {
                result = new Result(new Error(ex.ToString()));
            }

            return result.Succeeded;
        }

        Result InitializeCore()
        {
            State = ShareeState.Initializing;
            LastResult = Initialize();
            State = LastResult.Succeeded ? ShareeState.Initialized : ShareeState.InitializationFailed;
            return LastResult;
        }

        Result ConnectCore()
        {
            State = ShareeState.Connecting;
            LastResult = Connect();
            State = LastResult.Succeeded ? ShareeState.Connected : ShareeState.ConnectionFailed;
            return LastResult;
        }

        Result StartCore()
        {
            State = ShareeState.Starting;
            LastResult = Start();
            State = LastResult.Succeeded ? ShareeState.Started : ShareeState.StartFailed;
            return LastResult;
        }

        Result StopCore()
        {
            State = ShareeState.Stopping;
            LastResult = Stop();
            State = LastResult.Succeeded ? ShareeState.Stopped : ShareeState.StopFailed;
            return LastResult;
        }

        Result DisconnectCore()
        {
            State = ShareeState.Disconnecting;
            LastResult = Disconnect();
            State = LastResult.Succeeded ? ShareeState.Disconnected : ShareeState.DisconnectionFailed;
            return LastResult;
        }

        Result UninitializeCore()
        {
            State = ShareeState.Uninitializing;
            LastResult = Uninitialize();
            State = LastResult.Succeeded ? ShareeState.Uninitialized : ShareeState.UninitializationFailed;
            return LastResult;
        }

        /// <summary>
        /// Every default hook succeeds, so subclasses override only the stages they need.
        /// </summary>
        protected virtual Result Initialize()
        {
            return Result.Success;
        }

        protected virtual Result Connect()
        {
            return Result.Success;
        }

        protected virtual Result Start()
        {
            return Result.Success;
        }

        protected virtual Result Stop()
        {
            return Result.Success;
        }

        protected virtual Result Disconnect()
        {
            return Result.Success;
        }

        protected virtual Result Uninitialize()
        {
            return Result.Success;
        }

        public event StateChangedEventHandler OnStateChanged;
        public delegate void StateChangedEventHandler(Sharee sharee, ShareeState state);
    }
}
