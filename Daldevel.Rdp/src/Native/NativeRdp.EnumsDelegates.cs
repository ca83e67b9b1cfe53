/*
 * Declares the enums and delegate types nested in NativeRdp that carry values across a native
 * boundary. Delegates marked with the Cdecl UnmanagedFunctionPointer attribute describe function
 * pointer signatures, taking an opaque context pointer first and raw pointers for strings and
 * buffers. Their unmarked EventHandler counterparts carry the same data as managed strings and
 * enums. The enum values are the integers exchanged, so they must not be renumbered.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native
{
public partial class NativeRdp:System.IDisposable
{public enum AudioMode:int
{Redirect=0,
PlayOnServer=1,
/// <summary>
/// AudioQuality has a 16-bit base type, so it marshals as two bytes where the int-backed AudioMode
/// takes four.
/// </summary>
None=2}public enum AudioQuality:System.UInt16
{Dynamic=0,
Medium=1,
High=2}public enum AuthReason:int
{AUTH_NLA=0,
AUTH_TLS=1,
AUTH_RDP=2,
GW_AUTH_HTTP=3,
GW_AUTH_RDG=4,
GW_AUTH_RPC=5,
AUTH_SMARTCARD_PIN=6,
AUTH_RDSTLS=7,
AUTH_FIDO_PIN=8,
/// <summary>
/// These three are aliases of earlier members, so SmartcardPin is 6, Server is 0 and BrokerRedirect
/// is 7, and ToString on such a value may return either name.
/// </summary>
SmartcardPin=AUTH_SMARTCARD_PIN,
Server=AUTH_NLA,
/// <summary>
/// The native callback gets each string as a pointer plus a separate length and the reason as an
/// int, while AuthenticateEventHandler takes ref strings and AuthReason, so a handler can replace
/// the username, password and domain.
/// </summary>
BrokerRedirect=AUTH_RDSTLS}[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
public delegate uint  AuthenticateCallback(nint  context,nint  pszUsername,int cchUsername,nint  pszPassword,int cchPassword,nint  pDomain,int cchDomain,int reason);public delegate bool AuthenticateEventHandler(ref string username,ref string password,ref string domain,ref Daldevel.Rdp.Native.CredentialParsingBehaviour parsingBehaviour,Daldevel.Rdp.Native.NativeRdp.AuthReason reason);public enum BaseErrors:uint
{SUCCESS=0,
/// <summary>
/// NONE is uint.MaxValue, with all 32 bits set.
/// </summary>
NONE=4294967295}[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
public delegate uint  ChannelConnectedCallback(nint  context,nint  channelName,nint  iface);public delegate void ChannelConnectedEventHandler(string channelName);[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
public delegate uint  ChannelDisconnectedCallback(nint  context,nint  channelName,nint  iface);[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
public delegate void ChannelReceivedDataCallback(nint  context,nint  channelName,nint  buffer,uint size);public delegate void ChannelReceivedDataEventHandler(string channelName,nint  buffer,uint size);public delegate void ClipboardChangedEventHandler(string text);public enum ClipboardFormat:uint
{Raw=0,
Text=1,
Bitmap=2,
MetaFilePict=3,
Sylk=4,
Dif=5,
Tiff=6,
OemText=7,
Dib=8,
Palette=9,
PenData=10,
Riff=11,
Wave=12,
UnicodeText=13,
EnhMetaFile=14,
HDrop=15,
Locale=16,
DibV5=17,
/// <summary>
/// Max equals the count of formats 0 through 17, so it can serve as an exclusive upper bound.
/// </summary>
Max=18}[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
public delegate void ClipboardUpdateCallback(nint  context,nint  buffer,int length);public enum ConnectErrors:uint
{SUCCESS=0,
NONE=4294967295,
PRE_CONNECT_FAILED=1,
CONNECT_UNDEFINED=2,
POST_CONNECT_FAILED=3,
DNS_ERROR=4,
DNS_NAME_NOT_FOUND=5,
CONNECT_FAILED=6,
MCS_CONNECT_INITIAL_ERROR=7,
TLS_CONNECT_FAILED=8,
AUTHENTICATION_FAILED=9,
INSUFFICIENT_PRIVILEGES=10,
CONNECT_CANCELLED=11,
SECURITY_NEGO_CONNECT_FAILED=12,
CONNECT_TRANSPORT_FAILED=13,
PASSWORD_EXPIRED=14,
PASSWORD_CERTAINLY_EXPIRED=15,
CLIENT_REVOKED=16,
KDC_UNREACHABLE=17,
ACCOUNT_DISABLED=18,
PASSWORD_MUST_CHANGE=19,
LOGON_FAILURE=20,
WRONG_PASSWORD=21,
ACCESS_DENIED=22,
ACCOUNT_RESTRICTION=23,
ACCOUNT_LOCKED_OUT=24,
ACCOUNT_EXPIRED=25,
LOGON_TYPE_NOT_GRANTED=26,
NO_OR_MISSING_CREDENTIALS=27,
ACTIVATION_TIMEOUT=28,
/// <summary>
/// No member has the value 29, so a code of 29 cast to ConnectErrors has no name.
/// </summary>
HYBRID_REQUIRED_BY_SERVER=30,
/// <summary>
/// The Cliprdr argument is passed by ref, so a handler can assign a different instance back to the
/// caller.
/// </summary>
NTLM_BLOCKED=31}public delegate void CreateCliprdrEventHandler(ref Daldevel.Rdp.Native.Cliprdr channel,Daldevel.Rdp.Native.CliprdrSettings settings,nint  iface);[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
public delegate void DefaultCursorCallback(nint  context);public delegate void DefaultCursorEventHandler();[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
public delegate nint  DesktopSizeChangedCallback(nint  context,int width,int height);public delegate nint  DesktopSizeChangedEventHandler(int width,int height);[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
public delegate void ErrorCallback(nint  context,int code);public enum ErrorClass:uint
{Base=0,
Info=1,
Connect=2,
Unknown=3}[System.Obsolete("Use SessionErrorEventHandler instead")]
public delegate void ErrorEventHandler(int code);}
}
