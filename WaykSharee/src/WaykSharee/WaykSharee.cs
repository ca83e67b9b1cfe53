/*
 * Wraps a native Wayk sharee session for a macOS viewer and drives it through the Sharee lifecycle
 * overrides. Initialize builds a NowSharee from the settings, caches its keyboard, auth, access,
 * input, codec and surface objects, optionally attaches a den, and registers handlers. Connect,
 * Start, Stop and Uninitialize then connect, size and start, close, and dispose that sharee in
 * that order. Native callbacks are relayed to this class's public events, and graphics updates are
 * decoded straight into the renderer's buffer before the renderer is told which rectangle changed.
 * The file transfer, chat, exec and clipboard fields are filled only when those channels open, and
 * keyboard and mouse input is packed into native flag words and forwarded to the sharee.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using Daldevel.Wayk.Native;
using Daldevel.Wayk.Net;
using WaykView;
using static Daldevel.Wayk.Net.NowApp;
using static Daldevel.Wayk.Net.NowObject;

namespace WaykSharee
{
   public class WaykSharee : Sharee, IRendered, IVirtualKeyCodeHandler
   {
      public delegate void OnAccessControlEnabledHandler();
      public event OnAccessControlEnabledHandler OnAccessControlEnabled;

      public delegate void OnAccessControlFailedHandler(string reason);
      public event OnAccessControlFailedHandler OnAccessControlFailed;

      public delegate void OnAccessControlStateChangedHandler(WaykAccessControl control, bool enabled);
      public event OnAccessControlStateChangedHandler OnAccessControlStateChanged;

      public delegate void OnFileTransferAbortedHandler(ushort id);
      public event OnFileTransferAbortedHandler OnFileTransferAborted;

      public delegate void OnFileTransferCancelledHandler(ushort id);
      public event OnFileTransferCancelledHandler OnFileTransferCancelled;

      public delegate void OnFileTransferFinishedHandler(ushort id);
      public event OnFileTransferFinishedHandler OnFileTransferFinished;

      public delegate void OnFileTransferResumedHandler(ushort id);
      public event OnFileTransferResumedHandler OnFileTransferResumed;

      public delegate void OnFileTransferSuspendedHandler(ushort id);
      public event OnFileTransferSuspendedHandler OnFileTransferSuspended;

      public delegate void OnFileTransferUpdatedHandler(NowFileTransferSession session);
      public event OnFileTransferUpdatedHandler OnFileTransferUpdated;

      /// <summary>
      /// The subscriber's answer is returned to the native associate-info callback; with no
      /// subscriber the sharee answers false.
      /// </summary>
      public delegate bool OnInfoAssociatedHandler(string msg, Int32 flags);
      public event OnInfoAssociatedHandler OnInfoAssociated;

      public delegate void OnMouseCursorHandler(IntPtr cursor);
      public event OnMouseCursorHandler OnMouseCursor;

      public delegate void OnNameChangedHandler(string friendlyname);
      public event OnNameChangedHandler OnNameChanged;

      public delegate void OnOutputtedHandler(IntPtr session, string output);
      public event OnOutputtedHandler OnOutputted;

      public delegate void OnCreatedHandler(IntPtr session);
      public event OnCreatedHandler OnCreated;

      /// <summary>
      /// The boolean a handler returns is discarded by the relay in WaykSharee_OnTerminated.
      /// </summary>
      public delegate bool OnShareeTerminatedHandler(bool passive, string msg);
      public event OnShareeTerminatedHandler OnShareeTerminated;

      /// <summary>
      /// Besides being raised on chat sync, it is called when a chat channel opens to supply the
      /// local friendly name; with no subscriber that name is set to null.
      /// </summary>
      public delegate string OnSyncedHandler();
      public event OnSyncedHandler OnSynced;

      public delegate void OnTextedHandler(string msg, uint timestamp);
      public event OnTextedHandler OnTexted;

      public const int KeyDown = 0x4000;
      /// <summary>
      /// SendKeyboardKeys ORs this into the code for extended keys; the down state it sends is
      /// carried in bit 16, not in KeyDown or KeyUp.
      /// </summary>
      public const int KeyExtended = 0x0100;
      public const int KeyUp = 0x8000;

      /// <summary>
      /// GetMouseFlags combines this with one button bit, but it lies above the low eight bits that
      /// survive the byte cast in HandleMouseDown.
      /// </summary>
      public const int MouseDown = 0x8000;
      public const int MouseMove = 0x0800;
      public const int MouseWheelDown = 0x0200;
      public const int MouseWheelUp = 0x0300;

      public const int MouseLeft = 0x0001; // 0000000000000001
      public const int MouseRight = 0x0002; // 0000000000000010
      public const int MouseMiddle = 0x0004; // 0000000000000100

      public const ushort VK_CAPITAL = 0x14;
      public const ushort VK_CONTROL = 0xA2;
      public const ushort VK_LSHIFT = 0xA0;
      public const ushort VK_LWIN = 0x15B;
      public const ushort VK_MENU = 0xA4;
      public const ushort VK_TAB = 0x09;

      /// <summary>
      /// These are taken from the native sharee in Initialize, except the chat, clipboard, file
      /// transfer and exec channels, which WaykSharee_OnChannelOpen fills when each channel opens.
      /// </summary>
      private NowSharee nowSharee;
      private NowAuth nowAuth;
      private NowAccess nowAccess;
      private NowInput nowInput;
      private NowKeyboard nowKeyboard;
      private NowClipboardChannel nowClipboard;
      private NowFileTransferChannel nowFileTransfer;
      private NowExecChannel nowExec;
      private NowCodec nowCodec;
      private NowSurfaceManager nowSurfaceManager;
      private NowApp nowApp;
      private NowChatChannel nowChat;
      private NowCapabilities nowCapabilities;
      /// <summary>
      /// Holds the flags of the last press or explicit SendMouseEvent; moves resend it so a drag
      /// keeps its button, and a release resets it to zero.
      /// </summary>
      private byte currentMouseFlags = 0;

      /// <summary>
      /// These hold the last code, after any extended bit is added, and the last direction that
      /// SendKeyboardKeys handled.
      /// </summary>
      private int toggleKey = 0;
      private bool keyDown = false;

      /* Callbacks registration */
      private void SetCallbacks()
      {
         // Called once from Initialize; only core sharee, input, auth and access handlers are
         // attached here, while channel handlers are attached as each channel opens.
         nowSharee.OnGraphicsUpdate += NowSharee_OnGraphicsUpdate;
         nowSharee.OnAssociateInfo += WaykSharee_OnAssociateInfo;
         nowSharee.ChannelOpen += WaykSharee_OnChannelOpen;
         nowSharee.OnTerminated += WaykSharee_OnTerminated;

         nowInput.OnMouseCursor += WaykSharee_OnMouseCursor;

         nowAuth.AuthBegin += WaykSharee_OnAuthBegin;

         nowAccess.OnEnable += WaykSharee_AccessControlOnEnable;
         nowAccess.OnFailure += WaykSharee_AccessControlOnFailure;
      }

      private void SetChatCallbacks()
      {
         // Called from WaykSharee_OnChannelOpen right after nowChat is assigned, so it subscribes
         // to the channel that just opened; the exec and file transfer setters below work the same
         // way.
         nowChat.NameChange += NowChat_OnNameChange;
         nowChat.Sync += NowChat_OnSync;
         nowChat.Text += NowChat_OnText;
      }

      private void SetExecCallbacks()
      {
         nowExec.SessionOutput += WaykSharee_OnExecOutput;
         nowExec.SessionCreated += WaykSharee_SessionCreated;
      }

      private void SetFileTransferCallbacks()
      {
         nowFileTransfer.OnSuspend += WaykSharee_FileTransferOnSuspend;
         nowFileTransfer.OnResume += WaykSharee_FileTransferOnResume;
         nowFileTransfer.OnRetry += WaykSharee_FileTransferOnRetry;
         nowFileTransfer.OnAbort += WaykSharee_FileTransferOnAbort;
         nowFileTransfer.OnCancel += WaykSharee_FileTransferOnCancel;
         nowFileTransfer.OnFinish += WaykSharee_FileTransferOnFinish;
         nowFileTransfer.OnUpdate += WaykSharee_FileTransferOnUpdate;
      }

      private void NowChat_OnText(NowChatChannel nowchat, string msg, uint timestamp)
      {
         OnTexted?.Invoke(msg, timestamp);
      }

      private void NowChat_OnSync(NowChatChannel nowchat)
      {
         OnSynced?.Invoke();
      }

      private void NowChat_OnNameChange(NowChatChannel nowchat, string friendlyname)
      {
         OnNameChanged?.Invoke(friendlyname);
      }

      /// <summary>
      /// Decodes the first length bytes as UTF-8, and a zero length yields an empty string. The eof
      /// flag is not passed on, so subscribers get only the text.
      /// </summary>
      private void WaykSharee_OnExecOutput(IntPtr session, byte[] output, uint length, bool eof)
      {
         string str = string.Empty;

         if (length > 0)
         {
            str = Encoding.UTF8.GetString(output, 0, (int)length);
         }

         OnOutputted?.Invoke(session, str);
      }

      private void WaykSharee_SessionCreated(IntPtr session, string command)
      {
         OnCreated?.Invoke(session);
      }

      private void WaykSharee_FileTransferOnUpdate(NowFileTransferChannel sender, NowFileTransferSession session)
      {
         OnFileTransferUpdated?.Invoke(session);
      }

      private void WaykSharee_FileTransferOnFinish(NowFileTransferChannel sender, NowFileTransferSession session)
      {
         OnFileTransferFinished?.Invoke(session.ID);
      }

      private void WaykSharee_FileTransferOnCancel(NowFileTransferChannel sender, NowFileTransferSession session)
      {
         OnFileTransferCancelled?.Invoke(session.ID);
      }

      private void WaykSharee_FileTransferOnAbort(NowFileTransferChannel sender, NowFileTransferSession session)
      {
         OnFileTransferAborted?.Invoke(session.ID);
      }

      /// <summary>
      /// A retry is raised as OnFileTransferResumed, the same event as a resume, so subscribers see
      /// both as a resume of that session ID.
      /// </summary>
      private void WaykSharee_FileTransferOnRetry(NowFileTransferChannel sender, NowFileTransferSession session)
      {
         OnFileTransferResumed?.Invoke(session.ID);
      }

      private void WaykSharee_FileTransferOnResume(NowFileTransferChannel sender, NowFileTransferSession session)
      {
         OnFileTransferResumed?.Invoke(session.ID);
      }

      private void WaykSharee_FileTransferOnSuspend(NowFileTransferChannel sender, NowFileTransferSession session)
      {
         OnFileTransferSuspended?.Invoke(session.ID);
      }

      private void WaykSharee_AccessControlOnFailure(NowAccess nowaccess, WaykAccessControl control, ushort reason)
      {
         // The numeric reason is turned into text by NowAccess.GetReasonText before the event is
         // raised.
         OnAccessControlFailed?.Invoke(NowAccess.GetReasonText(control, reason));
      }

      private void WaykSharee_AccessControlOnEnable(NowAccess nowaccess, WaykAccessControl control, ushort onfailurereason)
      {
         OnAccessControlEnabled?.Invoke();
      }

      private void WaykSharee_AccessControlOnStateChange(NowAccess nowaccess, WaykAccessControl control, bool enabled)
      {
         OnAccessControlStateChanged?.Invoke(control, enabled);
      }

      /// <summary>
      /// Runs when the native side starts authentication and returns whether credentials were set
      /// up. AuthType is narrowed to a byte and matched against the native constants. PFP is used
      /// only if supported and then gets the friendly name and text. Password sets only the
      /// password, and TASKIN sets the username and password. Any other value, or PFP when it is
      /// unsupported, returns false.
      /// </summary>
      bool WaykSharee_OnAuthBegin(NowAuth auth)
      {
         var authType = (byte)Settings.AuthType;
         var success = true;

         switch (authType)
         {
            case NativeNow.NOW_AUTH_TYPE_PFP:
               {
                  if (nowAuth.IsSupported(NowAuthType.NOW_AUTH_TYPE_PFP))
                  {
                     // For PFP, Init runs before the Pfp friendly fields are filled, whereas the
                     // password branches set their credentials before calling Init.
                     nowAuth.Type = NowAuthType.NOW_AUTH_TYPE_PFP;
                     nowAuth.Init();

                     nowAuth.Pfp.FriendlyName = Settings.FriendlyName;
                     nowAuth.Pfp.FriendlyText = Settings.FriendlyText;
                  }
                  else
                  {
                     success = false;
                  }

                  break;
               }
            case NativeNow.NOW_AUTH_TYPE_PASSWORD:
               {
                  nowAuth.Password = Settings.Password;

                  nowAuth.Type = (NowAuthType)authType;

                  nowAuth.Init();
                  break;
               }
            case NativeNow.NOW_AUTH_TYPE_TASKIN:
               {
                  nowAuth.Username = Settings.Username;
                  nowAuth.Password = Settings.Password;
                  nowAuth.Type = (NowAuthType)authType;

                  nowAuth.Init();
                  break;
               }
            default:
               {
                  success = false;
                  break;
               }
         }

         return (success == true);
      }

      private void WaykSharee_OnMouseCursor(IntPtr icon)
      {
         OnMouseCursor?.Invoke(icon);
      }

      private void WaykSharee_OnTerminated(bool passive, string text)
      {
         OnShareeTerminated?.Invoke(passive, text);
      }

      /// <summary>
      /// Each matching check stores the channel in its field and attaches its handlers; channel
      /// types not tested here are ignored.
      /// </summary>
      private void WaykSharee_OnChannelOpen(NowSharee sharee, string name, NowChannel channel)
      {
         if (channel is NowFileTransferChannel filetransferchannel)
         {
            nowFileTransfer = (NowFileTransferChannel)filetransferchannel;
            SetFileTransferCallbacks();
         }

         if (channel is NowChatChannel chatchannel)
         {
            nowChat = (NowChatChannel)chatchannel;
            // The name comes from the OnSynced subscriber and must be set before the chat handlers
            // are attached.
            nowChat.LocalFriendlyName = OnSynced?.Invoke();
            SetChatCallbacks();
         }

         if (channel is NowExecChannel execchannel)
         {
            nowExec = (NowExecChannel)execchannel;
            SetExecCallbacks();
         }

         if (channel is NowClipboardChannel clipboardchannel)
         {
            nowClipboard = (NowClipboardChannel)clipboardchannel;
         }
      }

      private bool WaykSharee_OnAssociateInfo(string msg, Int32 flags)
      {
         // With no subscriber the null-conditional call yields null and the answer is false; with
         // several subscribers the last handler's result is used, as for any multicast delegate.
         bool? ret = OnInfoAssociated?.Invoke(msg, flags);

         if (ret != null)
         {
            return (bool)ret;
         }

         return false;
      }

      private void NowSharee_OnGraphicsUpdate(NowSharee sharee, NowGraphicsUpdateEventArgs graphics)
      {
         // The codec writes the decoded rectangle into Renderer.Buffer at its position using
         // Renderer.Stride, so the buffer must already match the size given to nowCodec.SetSize in
         // Start or SetSurface.
         nowCodec.Decode(Renderer.Buffer, Renderer.Stride, (uint)graphics.X, (uint)graphics.Y, (uint)graphics.Width, (uint)graphics.Height,
            graphics.Buffer, graphics.BufferSize, graphics.CodecId);

         // Only the changed rectangle is reported, so the renderer can redraw just that area.
         Renderer.Update(new CoreGraphics.CGRect((float)graphics.X, (float)graphics.Y, (float)graphics.Width, (float)graphics.Height));
      }

      /// <summary>
      /// These read the native sharee's current surface size, which SetSurface relies on right
      /// after changing SurfaceId.
      /// </summary>
      private uint SurfaceWidth { get { return nowSharee.SurfaceWidth; } }
      private uint SurfaceHeight { get { return nowSharee.SurfaceHeight; } }

      public WaykSharee(WaykShareeSettings settings)
      {
         // Only the settings are stored here; the native sharee is created later, in Initialize.
         Settings = settings;
      }

      /// <summary>
      /// Empty until a chat channel has opened.
      /// </summary>
      public string RemoteFriendlyName => nowChat?.RemoteFriendlyName ?? string.Empty;
      public IRenderer Renderer { get; set; }
      public WaykShareeSettings Settings { get; set; }
      public AppKit.NSImage CursorImage { get; set; }

      /// <summary>
      /// Must run before the other methods, because it creates nowSharee and the sub-objects they
      /// use.
      /// </summary>
      protected override Result Initialize()
      {
         nowApp = Instance;
         nowSharee = new NowSharee(GetNowSettings(Settings));

         nowKeyboard = nowSharee.Keyboard;
         nowCapabilities = nowSharee.Capabilities;
         nowAuth = nowSharee.Auth;
         nowAccess = nowSharee.Access;
         nowInput = nowSharee.Input;
         nowCodec = nowSharee.Codec;
         nowSurfaceManager = nowSharee.SurfaceManager;

         if (Settings.UseWaykDen)
         {
            // The den is set to on-demand and enabled inside an EditEnter/EditLeave pair. It is
            // then given the auth context ID, which is null when none is set, and started before
            // being attached to the sharee.
            using (NowDen den = NowDen.Get(Settings.DenUri.AbsoluteUri))
            {
               den.EditEnter();
               den.OnDemand = true;
               den.Enabled = true;
               den.EditLeave();
               den.AuthContextId = Settings.DenAuthContextId?.ToString();
               den.Start();

               nowSharee.Den = den;
            }
         }

         SetCallbacks();

         return base.Initialize();
      }

      protected override Result Connect()
      {
         // The token source is created only so that Connect has a token; on failure the returned
         // error is built from the sharee's status.
         using (CancellationTokenSource cancelToken = new CancellationTokenSource())
         {
            var result = nowSharee.Connect(Settings.Hostname, Settings.UseWaykDen, cancelToken.Token);

            if (result == true)
            {
               return new Result(true);
            }

            return new Result(new Error(nowSharee.Status));
         }
      }

      protected override Result Start()
      {
         // Order matters: the renderer is sized and initialized, then the codec gets the same
         // size, and only then is the sharee started, so the first update decodes into a matching
         // buffer. If there is no sharee or codec, nothing starts and only the base result is
         // returned.
         if (nowSharee != null && nowCodec != null)
         {
            var w = SurfaceWidth;
            var h = SurfaceHeight;

            Renderer.Width = w;
            Renderer.Height = h;
            InitializeRender(w, h);

            nowCodec.SetSize(w, h);

            nowSharee.Start();
         }

         return base.Start();
      }

      protected override Result Stop()
      {
         // Closes the native session; Uninitialize disposes it later.
         nowSharee.Close();

         return base.Stop();
      }

      protected override Result Disconnect()
      {
         return base.Disconnect();
      }

      protected override Result Uninitialize()
      {
         nowSharee.Dispose();

         return base.Uninitialize();
      }

      /* Graphic functions */

      public void InitializeRender(uint width, uint height)
      {
         // The width and height arguments are not passed on; callers set Renderer.Width and
         // Renderer.Height before calling this.
         Renderer.InitializeRender();
      }

      /// <summary>
      /// Keys are labels built by SetSurfaceName and values are surface IDs; Dictionary.Add throws
      /// if two surfaces produce the same label.
      /// </summary>
      public Dictionary<string, ushort> GetAvailableDisplays()
      {
         var dict = new Dictionary<string, ushort>();

         foreach (var surface in nowSurfaceManager.Surfaces)
         {
            dict.Add(SetSurfaceName(surface), surface.surfaceId);
         }

         return dict;
      }

      public string T(string value)
      {
         // The string is passed to NowT as a temporary native UTF-8 copy that is freed when the
         // using block ends, and the native result is converted back to a managed string.
         using (NativeUtf8String str = new NativeUtf8String(value))
         {
            return WaykMarshaller.GetUtf8String(NativeNow.NowT(str));
         }
      }

      /// <summary>
      /// Builds a label of the form [id] WxH+X+Y, adding '+' only for non-negative offsets because
      /// negative ones already print '-'. For id 2, left -1920, top 0, right 0 and bottom 1080 it
      /// gives "[2] 1920x1080 -1920+0".
      /// </summary>
      private string SetSurfaceName(NowSurfaceDefStruct surface)
      {
         int w = surface.right - surface.left;
         int h = surface.bottom - surface.top;

         return string.Format("[{0}] {1}x{2} {3}{4}{5}{6}", surface.surfaceId, w
            , h, surface.left < 0 ? "" : "+", surface.left, surface.top < 0 ? "" : "+", surface.top);
      }

      private int WaykSharee_OnAuthSuccess(IntPtr ctx, IntPtr success)
      {
         return 1;
      }

      private int WaykSharee_OnAuthFailure(IntPtr ctx, IntPtr success)
      {
         return 1;
      }

      public bool HandleVirtualKeyCodeDown(uint virtualKeyCode)
      {
         // The key is always reported as handled once it has been forwarded.
         SendKeyboardKeys(virtualKeyCode, true);
         return true;
      }

      public bool HandleVirtualKeyCodeUp(uint virtualKeyCode)
      {
         SendKeyboardKeys(virtualKeyCode, false);
         return true;
      }

      /// <summary>
      /// Builds the native keyboard word. If the low byte is in 33 to 40 or 91 to 93, KeyExtended
      /// is ORed in, and bit 16 carries the down state. For example, code 37 pressed becomes 37 |
      /// 0x100 = 0x125 and is sent as 0x10125, while released it is sent as 0x125. Other codes pass
      /// through unchanged apart from bit 16.
      /// </summary>
      public void SendKeyboardKeys(uint code, bool keydown)
      {
         int down = keydown ? 1 : 0;

         keyDown = keydown;

         var extended = false;

         var masked = code & 0xFF;

         if ((masked >= 33 && masked <= 40) || (masked >= 91 && masked <= 93))
         {
            extended = true;
         }

         if (code == 161) extended = false;

         if (extended)
         {
            code |= KeyExtended;
         }

         toggleKey = (int)code;

         uint flagged = ((uint)(down << 0x10)) | code;

         nowKeyboard.Input(flagged);
      }

      public uint GetVirtualKeyCodeFromKeyCode(uint keyCode, uint flags)
      {
         return nowKeyboard.GetVirtualKeyCodeFromKeyCode(keyCode, flags);
      }

      public bool HandleMouseDown(MouseButtons buttons, MouseButtons button, int x, int y)
      {
         // For the left button GetMouseFlags gives 0x8000 | 0x0001 = 0x8001. The byte cast keeps
         // only the low eight bits, so 0x01 is stored for later moves and sent.
         currentMouseFlags = (byte)GetMouseFlags(button, true);
         nowSharee.SendMouseEvent(currentMouseFlags, x, y);
         return true;
      }

      public bool HandleMouseUp(MouseButtons buttons, MouseButtons button, int x, int y)
      {
         // A release always sends zero flags, whatever the released button was, and clears the
         // state that moves reuse.
         currentMouseFlags = (byte)0;
         nowSharee.SendMouseEvent(currentMouseFlags, x, y);
         return true;
      }

      public bool HandleMouseMove(MouseButtons buttons, int x, int y)
      {
         nowSharee.SendMouseEvent(currentMouseFlags, x, y);
         return true;
      }

      public bool HandleMouseScroll(MouseButtons buttons, int x, int y)
      {
         // The buttons value is cast straight to a byte and sent as the scroll flags.
         nowSharee.SendScrollEvent((byte)buttons, x, y);
         return true;
      }

      private int GetMouseFlags(MouseButtons button, bool down)
      {
         int downFlag = down ? MouseDown : 0;

         return downFlag | GetMouseButtonFlags(button);
      }

      private int GetMouseButtonFlags(MouseButtons button)
      {
         // Later checks overwrite earlier ones, so only one button bit is returned. With Left and
         // Right both set the result is MouseRight, and Middle wins over both. No matching button
         // gives 0.
         int flags = 0;

         if (button.HasFlag(MouseButtons.Left))
            flags = MouseLeft;

         if (button.HasFlag(MouseButtons.Right))
            flags = MouseRight;

         if (button.HasFlag(MouseButtons.Middle))
            flags = MouseMiddle;

         return flags;
      }

      public void SetSurface(ushort id)
      {
         // This follows the same order as Start: the surface is selected first so the size
         // properties report it, then the renderer and codec are resized. The sharee is not
         // restarted.
         nowSurfaceManager.SurfaceId = id;
         var w = SurfaceWidth;
         var h = SurfaceHeight;
         Renderer.Width = w;
         Renderer.Height = h;
         InitializeRender(w, h);
         nowCodec.SetSize(w, h);
      }

      public void ToggleViewOnlyMode()
      {
         nowInput.ToggleViewOnlyMode();
      }

      public void SetRenderNewSize(float ratio)
      {
      }

      public void SendMouseEvent(byte flag, int x, int y)
      {
         // The flag is stored so that following HandleMouseMove calls resend it.
         currentMouseFlags = flag;
         nowSharee.SendMouseEvent(flag, x, y);
      }

      public bool GetViewOnlyMode()
      {
         return nowInput.GetViewOnlyMode();
      }

      public bool GetAccessControlEnabled(WaykAccessControl accessControl)
      {
         return nowAccess.IsEnabled(accessControl);
      }

      public bool GetAccessControlCanEnabled(WaykAccessControl accessControl)
      {
         return nowAccess.CanEnable(accessControl);
      }

      public void SendRequest(WaykAccessControl id)
      {
         nowAccess.SendRequest(id);
      }

      public IntPtr SendFile(string filename)
      {
         // This and the other transfer methods below need an open file transfer channel, because
         // nowFileTransfer is set only in WaykSharee_OnChannelOpen.
         return nowFileTransfer.SendFile(filename);
      }

      public ulong GetTransferSize(IntPtr session)
      {
         return NativeNow.NowFileTransferSessionContext_GetTransferSize(session);
      }

      public int GetSessionId(IntPtr session)
      {
         return NativeNow.NowFileTransferSessionContext_GetId(session);
      }

      public void SuspendFileTransfer(int id)
      {
         // The int ID is narrowed to ushort for the session lookup.
         nowFileTransfer.Suspend(nowFileTransfer.GetSessionByID((ushort)id));
      }

      public void ResumeFileTransfer(int id)
      {
         nowFileTransfer.Resume(nowFileTransfer.GetSessionByID((ushort)id));
      }

      public void CancelFileTransfer(int id)
      {
         nowFileTransfer.Cancel(nowFileTransfer.GetSessionByID((ushort)id));
      }

      public bool RetryFileTransfer(out NowFileTransferSession session, int id, string filename)
      {
         // Returns whether TryRetry succeeded, with session set by that call.
         return nowFileTransfer.TryRetry(filename, (ushort)id, out session);
      }

      public ushort GetSurfaceId()
      {
         return nowSurfaceManager.SurfaceId;
      }

      public bool SendCommand(string command)
      {
         // Each Send method below runs text through the exec channel with a different ExecStyle
         // and otherwise fixed arguments. Only SendStartProcess passes parameters and a directory,
         // and all of them need the exec channel to be open.
         return nowExec.Execute(ExecStyle.Cmd, 0, command, null, null, false, null);
      }

      public bool SendRun(string command)
      {
         return nowExec.Execute(ExecStyle.Run, 0, command, null, null, false, null);
      }

      public bool SendShell(string content, string shell)
      {
         return nowExec.Execute(ExecStyle.Shell, 0, content, null, null, false, null);
      }

      public bool SendBatch(string content)
      {
         return nowExec.Execute(ExecStyle.Batch, 0, content, null, null, false, null);
      }

      public bool SendPowerShell(string content)
      {
         return nowExec.Execute(ExecStyle.Powershell, 0, content, null, null, false, null);
      }

      public bool SendStartProcess(string filename, string parameters, string directory)
      {
         return nowExec.Execute(ExecStyle.Process, 0, filename, parameters, directory, false, null);
      }

      public bool SendAppleScript(string content)
      {
         return nowExec.Execute(ExecStyle.AppleScript, 0, content, null, null, false, null);
      }

      public IntPtr GetCertStore()
      {
         return NativeNow.NowCertStore_Get();
      }

      public int AddException(IntPtr store, IntPtr cert, string hostname, int port)
      {
         // The hostname is passed as a temporary native UTF-8 string that is freed once the call
         // returns.
         using (NativeUtf8String str = new NativeUtf8String(hostname))
         {
            return NativeNow.NowCertStore_AddException(store, cert, str);
         }
      }

      public void ReleaseCertStore()
      {
         NativeNow.NowCertStore_Release();
      }

      public IntPtr GetRawData(IntPtr cert, ref IntPtr data)
      {
         return NativeNow.NowCert_GetRawData(cert, ref data);
      }

      public int Closing(IntPtr sharee)
      {
         return NativeNow.NowSharee_Closing(sharee);
      }

      public IntPtr GetFileName(IntPtr session)
      {
         return NativeNow.NowFileTransferSessionContext_GetFileName(session);
      }

      public ulong GetFileSize(IntPtr session)
      {
         return NativeNow.NowFileTransferSessionContext_GetFileSize(session);
      }

      public IntPtr CreateInvitation(string link)
      {
         // Creates a native invitation and sets its link; the pointer is returned to the caller
         // and is not released here.
         IntPtr invitation = NativeNow.NowInvitation_New();

         using (NativeUtf8String str = new NativeUtf8String(link))
         {
            NativeNow.NowInvitation_SetWaykLink(invitation, str);
         }

         return invitation;
      }

      public int OpenLink(IntPtr invitation, string link)
      {
         using (NativeUtf8String str = new NativeUtf8String(link))
         {
            return NativeNow.NowInvitation_OpenLink(invitation, str);
         }
      }

      public IntPtr GetTargetID(IntPtr invitation)
      {
         return NativeNow.NowInvitation_GetTargetId(invitation);
      }

      public IntPtr GetDenUrl(IntPtr invitation)
      {
         return NativeNow.NowInvitation_GetDenUrl(invitation);
      }

      public void SendText(string message)
      {
         nowChat.SendText(message);
      }

      public void SetSize(uint width, uint height)
      {
         nowCodec.SetSize(width, height);
      }

      public void Reset()
      {
         nowCodec.Reset();
      }

      public IntPtr GetCapabilities()
      {
         return nowSharee.Capabilities;
      }

      public NativeNowInputActionDef? GetInputActionDef(IntPtr capabilities, ushort code)
      {
         return nowCapabilities.GetInputActionDef((NowInputAction)code);
      }

      public int SendActionEvent(NowInputActionFlags flags, NowInputAction code)
      {
         return nowSharee.SendActionEvent(flags, code);
      }

      private NowSettings GetNowSettings(WaykShareeSettings settings)
      {
         // Only connection and display options are copied here; the username, den and auth type
         // are applied in Initialize and the auth-begin handler. Port is cast to uint, and
         // QualityMode and LoginSessionType are cast to their native enums.
         var now_config = new NowSettings
         {
            DisableWallpaper = settings.DisableWallpaper,            
            DisableFullWindowDrag = settings.DisableFullWindowDrag,            
            DisableMenuAnimation = settings.DisableMenuAnimation,
            QualityMode = (NowQualityMode)settings.QualityMode,
            TargetHostname = settings.Hostname,
            TargetPassword = settings.Password,
            TargetPort = (uint)settings.Port,            
            PreferredLoginSessionType = (NowLoginSessionType)settings.LoginSessionType,            
         };

         return now_config;
      }

   }
}
