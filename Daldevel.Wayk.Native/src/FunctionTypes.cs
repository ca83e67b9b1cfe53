/*
 * Declares delegate types that describe native callback signatures for clipboard, credential
 * store, Den client, command execution and file transfer operations, grouped by name prefix. Each
 * type only fixes a signature and holds no state, so behaviour comes from whatever method is bound
 * to it. The UnmanagedFunctionPointer attribute with Cdecl makes the marshaler use the cdecl
 * convention, in which the caller pops the arguments. That applies both when an instance is turned
 * into a native function pointer and when a native pointer is wrapped with
 * Marshal.GetDelegateForFunctionPointer. A delegate handed to native code must stay referenced
 * from managed code for as long as native code may call it, or the garbage collector can reclaim
 * it.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
	/// <summary>
	/// Clipboard receive handlers take the context pointer and a pointer to one message, and
	/// neither has a managed type here. Reading the message's fields therefore means marshaling
	/// from the raw address, for example with Marshal.PtrToStructure. The int result reaches the
	/// native caller as a plain 32-bit value.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardRecvFormatListReq(IntPtr ctx, IntPtr formatListReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardRecvFormatListRsp(IntPtr ctx, IntPtr formatListRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardRecvResumeReq(IntPtr ctx, IntPtr resumeReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardRecvResumeRsp(IntPtr ctx, IntPtr resumeRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardRecvSuspendReq(IntPtr ctx, IntPtr suspendReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardRecvSuspendRsp(IntPtr ctx, IntPtr suspendRsp);

	/// <summary>
	/// Send delegates share the Recv shape: a context pointer, a message pointer and an int result.
	/// The marshaler therefore treats both groups identically, and only the name separates them.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardSendCapabilitiesReq(IntPtr ctx, IntPtr capabilitiesReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardSendCapabilitiesRsp(IntPtr ctx, IntPtr capabilitiesRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardSendControlReq(IntPtr ctx, IntPtr controlReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardSendControlRsp(IntPtr ctx, IntPtr controlRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardSendFormatDataReq(IntPtr ctx, IntPtr formatDataReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardSendFormatDataRsp(IntPtr ctx, IntPtr formatDataRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardSendFormatListReq(IntPtr ctx, IntPtr formatListReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardSendFormatListRsp(IntPtr ctx, IntPtr formatListRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardSendResumeReq(IntPtr ctx, IntPtr resumeReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardSendResumeRsp(IntPtr ctx, IntPtr resumeRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardSendSuspendReq(IntPtr ctx, IntPtr suspendReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardSendSuspendRsp(IntPtr ctx, IntPtr suspendRsp);

	/// <summary>
	/// controlState travels as a 32-bit int by value, so any enum meant for it has to be cast to
	/// int before the call.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardSetControlState(IntPtr ctx, int controlState);

	/// <summary>
	/// Start, StartCapture and Stop take only the context, so any state they act on must be
	/// reachable from that one pointer.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardStart(IntPtr ctx);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardStartCapture(IntPtr ctx);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnClipboardStop(IntPtr ctx);

	/// <summary>
	/// Returns a raw address rather than a string, and the marshaler does no conversion on it. The
	/// memory it points to must stay valid after the callback returns, which rules out a buffer
	/// pinned only for the duration of the call.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr fnCredStoreGetMasterPassword(IntPtr store, IntPtr param);

	/// <summary>
	/// The native caller supplies pszBuffer and its capacity cchBuffer, and the callee writes into
	/// that memory itself and must stay within that capacity. The bool result uses default delegate
	/// marshaling: a 4-byte Win32 BOOL, where any nonzero value reads as true.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool fnCredStoreGetMasterPasswordEx(IntPtr store, IntPtr pszBuffer, int cchBuffer, IntPtr param);

	/// <summary>
	/// password arrives as a raw pointer with no length, so its extent is known only from the
	/// native encoding, such as a terminator. The bool result marshals as a 4-byte BOOL, like the
	/// one above.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool fnCredStoreSetMasterPassword(IntPtr store, IntPtr password, IntPtr param);

	/// <summary>
	/// accessTokenLen is a UIntPtr, which matches the native pointer-sized unsigned width: 32 bits
	/// in a 32-bit process and 64 bits in a 64-bit one. Convert it with ToUInt64 rather than
	/// assuming it fits in an int.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnDenClientOnGetAccessToken(IntPtr context, IntPtr den, IntPtr accessTokenBuf, UIntPtr accessTokenLen);

	/// <summary>
	/// Returns void, so the native side gets no status back from this handler. state is marshaled
	/// by value as the NowDenState enum's underlying type.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void fnDenClientOnStateChange(IntPtr ctx, IntPtr den, NowDenState state);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecAbort(IntPtr ctx, IntPtr session);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecCancel(IntPtr ctx, IntPtr session);

	/// <summary>
	/// CheckEventHandle and CheckEventHandles take only the context and return an int; unlike
	/// GetEventHandles they receive no array to fill.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecCheckEventHandle(IntPtr ctx);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecCheckEventHandles(IntPtr ctx);

	/// <summary>
	/// With ref IntPtr, the marshaler passes the address of a pointer-sized slot and copies the
	/// callee's value back out. An Execute implementation therefore reports the session it created
	/// by assigning ppSession. Leaving it unassigned hands back whatever value the caller put
	/// there.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecExecute(IntPtr ctx, ref IntPtr ppSession, IntPtr parameters, IntPtr param);

	/// <summary>
	/// Unlike the other Exec signatures, this one has no context argument, only the capset pointer,
	/// so it cannot reach per-context state through its parameters.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecGetCapset(IntPtr capset);

	/// <summary>
	/// GetEventHandle returns one raw handle as an IntPtr. GetEventHandles instead fills the
	/// caller's events memory and returns a uint, and its signature passes no capacity for that
	/// memory.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr fnExecGetEventHandle(IntPtr ctx);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate uint fnExecGetEventHandles(IntPtr ctx, IntPtr events);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate uint fnExecGetServerCapset(IntPtr ctx);

	/// <summary>
	/// OnAbort, OnCancel and OnResult share one shape: the session, a uint status passed by value,
	/// and an opaque param pointer that nothing here interprets.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnAbort(IntPtr ctx, IntPtr session, uint status, IntPtr param);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnAbortMsg(IntPtr ctx, IntPtr session, IntPtr abort);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnApplescriptMsg(IntPtr ctx, IntPtr session, IntPtr applescript);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnBatchMsg(IntPtr ctx, IntPtr session, IntPtr batch);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnCancel(IntPtr ctx, IntPtr session, uint status, IntPtr param);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnCancelReq(IntPtr ctx, IntPtr session, IntPtr cancel);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnCancelRsp(IntPtr ctx, IntPtr session, IntPtr cancel);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnCapsetMsg(IntPtr ctx, IntPtr capset);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnChannelEvent(IntPtr ctx, uint eventId);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnCmdMsg(IntPtr ctx, IntPtr session, IntPtr cmd);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnDataMsg(IntPtr ctx, IntPtr session, IntPtr data);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnFinish(IntPtr ctx, IntPtr session);

	/// <summary>
	/// output is a raw address and length is its size as the caller states it. eof is a bool
	/// parameter, so by default it marshals as a 4-byte BOOL. Managed code must copy the data out,
	/// for example with Marshal.Copy into a byte array of length bytes, before it can work with it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnOutput(IntPtr ctx, IntPtr session, IntPtr output, uint length, bool eof, IntPtr param);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnPowerShellMsg(IntPtr ctx, IntPtr session, IntPtr powershell);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnProcessMsg(IntPtr ctx, IntPtr session, IntPtr process);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnResult(IntPtr ctx, IntPtr session, uint status, IntPtr param);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnResultMsg(IntPtr ctx, IntPtr session, IntPtr result);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnRunMsg(IntPtr ctx, IntPtr session, IntPtr run);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecOnShellMsg(IntPtr ctx, IntPtr session, IntPtr shell);

	/// <summary>
	/// Unlike OnOutput, this signature passes bytesRead and eof as plain IntPtr addresses rather
	/// than ref or out parameters. The marshaler copies nothing back, so the callee must store its
	/// results through them with Marshal.Write calls of the width the native side expects.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecReadOutput(IntPtr ctx, IntPtr session, IntPtr output, uint outputSize, IntPtr bytesRead, IntPtr eof);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecRecvAbort(IntPtr ctx, IntPtr abort);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecRecvApplescript(IntPtr ctx, IntPtr applescript);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecRecvBatch(IntPtr ctx, IntPtr batch);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecRecvCancelReq(IntPtr ctx, IntPtr cancel);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecRecvCancelRsp(IntPtr ctx, IntPtr cancel);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecRecvCapset(IntPtr ctx, IntPtr capset);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecRecvCmd(IntPtr ctx, IntPtr cmd);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecRecvData(IntPtr ctx, IntPtr data);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecRecvPowerShell(IntPtr ctx, IntPtr powershell);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecRecvProcess(IntPtr ctx, IntPtr process);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecRecvResult(IntPtr ctx, IntPtr result);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecRecvRun(IntPtr ctx, IntPtr run);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecRecvShell(IntPtr ctx, IntPtr shell);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecSendAbort(IntPtr ctx, IntPtr abort);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecSendApplescript(IntPtr ctx, IntPtr applescript);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecSendBatch(IntPtr ctx, IntPtr batch);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecSendCancelReq(IntPtr ctx, IntPtr cancel);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecSendCancelRsp(IntPtr ctx, IntPtr cancel);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecSendCapset(IntPtr ctx, IntPtr capset);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecSendCmd(IntPtr ctx, IntPtr cmd);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecSendData(IntPtr ctx, IntPtr data);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecSendPowerShell(IntPtr ctx, IntPtr powershell);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecSendProcess(IntPtr ctx, IntPtr process);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecSendResult(IntPtr ctx, IntPtr result);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecSendRun(IntPtr ctx, IntPtr run);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecSendShell(IntPtr ctx, IntPtr shell);

	/// <summary>
	/// ExecSession accessors take only the session pointer, so each reads or changes state reached
	/// through that one handle. Their bool results use the 4-byte BOOL default.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool fnExecSessionDeferStart(IntPtr session);

	/// <summary>
	/// GetCommandSummary and GetOutputPath return raw addresses, not managed strings. Code calling
	/// a native implementation must convert them itself, for example with the Marshal.PtrToString
	/// method that matches the native encoding.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr fnExecSessionGetCommandSummary(IntPtr session);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate uint fnExecSessionGetExecStyle(IntPtr session);

	/// <summary>
	/// Session ids are ushort, so they range from 0 to 65535. The same width appears in the file
	/// transfer GetNextSessionId, GetSessionById and Retry signatures.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate ushort fnExecSessionGetId(IntPtr session);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr fnExecSessionGetOutputPath(IntPtr session);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool fnExecSessionGetOutputToDisk(IntPtr session);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr fnExecSessionGetParam(IntPtr session);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool fnExecSessionGetProcessEnded(IntPtr session);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool fnExecSessionIsHost(IntPtr session);

	/// <summary>
	/// SetProcessEnded takes no flag and returns nothing, so the session pointer is its only input.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void fnExecSessionSetProcessEnded(IntPtr session);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecStart(IntPtr ctx);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnExecStop(IntPtr ctx);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferCancel(IntPtr ctx, IntPtr session);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferCheckEventHandle(IntPtr ctx);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferCheckEventHandles(IntPtr ctx);

	/// <summary>
	/// Create reports the new session the same way fnExecExecute does, through the ref IntPtr slot.
	/// filename is a raw pointer whose encoding this file does not fix.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferCreate(IntPtr ctx, ref IntPtr ppSession, IntPtr filename);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr fnFileTransferGetEventHandle(IntPtr ctx);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate uint fnFileTransferGetEventHandles(IntPtr ctx, IntPtr events);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate ushort fnFileTransferGetNextSessionId(IntPtr ctx);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr fnFileTransferGetSessionById(IntPtr ctx, ushort sessionId);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate uint fnFileTransferGetUpdateInterval(IntPtr ctx);

	/// <summary>
	/// File transfer On handlers receive both the session and the message pointer. The Recv
	/// handlers further down get only the context and the message.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnAbort(IntPtr ctx, IntPtr session, IntPtr abort);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnCancelReq(IntPtr ctx, IntPtr session, IntPtr req);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnCancelRsp(IntPtr ctx, IntPtr session, IntPtr rsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnCapsetReq(IntPtr ctx, IntPtr req);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnCapsetRsp(IntPtr ctx, IntPtr rsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnChannelEvent(IntPtr ctx, uint eventId);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnCompleteReq(IntPtr ctx, IntPtr session, IntPtr req);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnCompleteRsp(IntPtr ctx, IntPtr session, IntPtr rsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnCreateReq(IntPtr ctx, IntPtr session, IntPtr req);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnCreateRsp(IntPtr ctx, IntPtr session, IntPtr rsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnFinish(IntPtr ctx, IntPtr session);

	/// <summary>
	/// OnGetOutputPath returns a raw address from a context-only call. As with
	/// fnCredStoreGetMasterPassword, that memory must outlive the call for the native caller to
	/// read it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr fnFileTransferOnGetOutputPath(IntPtr ctx);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnResumeReq(IntPtr ctx, IntPtr session, IntPtr req);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnResumeRsp(IntPtr ctx, IntPtr session, IntPtr rsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnRetryReq(IntPtr ctx, IntPtr session, IntPtr req);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnRetryRsp(IntPtr ctx, IntPtr session, IntPtr rsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnSuspendReq(IntPtr ctx, IntPtr session, IntPtr req);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnSuspendRsp(IntPtr ctx, IntPtr session, IntPtr rsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferOnUpdate(IntPtr ctx, IntPtr session);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvAbort(IntPtr ctx, IntPtr abort);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvCancelReq(IntPtr ctx, IntPtr cancelReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvCancelRsp(IntPtr ctx, IntPtr cancelRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvCapsetReq(IntPtr ctx, IntPtr capsetReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvCapsetRsp(IntPtr ctx, IntPtr capsetRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvCompleteReq(IntPtr ctx, IntPtr completeReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvCompleteRsp(IntPtr ctx, IntPtr completeRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvCreateReq(IntPtr ctx, IntPtr createReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvCreateRsp(IntPtr ctx, IntPtr createRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvData(IntPtr ctx, IntPtr data);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvResumeReq(IntPtr ctx, IntPtr resumeReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvResumeRsp(IntPtr ctx, IntPtr resumeRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvRetryReq(IntPtr ctx, IntPtr retryReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvRetryRsp(IntPtr ctx, IntPtr retryRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvSuspendReq(IntPtr ctx, IntPtr suspendReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRecvSuspendRsp(IntPtr ctx, IntPtr suspendRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferResume(IntPtr ctx, IntPtr session);

	/// <summary>
	/// Retry combines Create's ref session slot and filename with an explicit ushort sessionId, so
	/// the caller chooses the id. An int passed here needs a cast, and in an unchecked context that
	/// cast truncates: 65537 becomes 1.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferRetry(IntPtr ctx, ref IntPtr ppSession, IntPtr filename, ushort sessionId);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferSendAbort(IntPtr ctx, IntPtr abort);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferSendCancelReq(IntPtr ctx, IntPtr cancelReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferSendCancelRsp(IntPtr ctx, IntPtr cancelRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferSendCapsetReq(IntPtr ctx, IntPtr capsetReq);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferSendCapsetRsp(IntPtr ctx, IntPtr capsetRsp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferSendCompleteReq(IntPtr ctx, IntPtr completeReq);

	/// <summary>
	/// This last Send signature keeps the same context-and-message shape and int result as every
	/// other file transfer Send and Recv delegate.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int fnFileTransferSendCompleteRsp(IntPtr ctx, IntPtr completeRsp);
}
