/*
 * Exposes a run of boolean connection settings as read/write properties that go straight to the
 * native FreeRDP settings store behind this instance's handle. Each accessor first turns the
 * setting's text name into a native key through GetKeyForName. A negative key counts as unknown,
 * and both reading and writing then throw a plain Exception. Otherwise the accessor calls the
 * native get or set function on the settings pointer that Ffi.GetSettings returns for the current
 * Handle, so no value is held on the managed side. A write raises OnSettingChanged with the
 * matching Settings member only when the native setter reports success.
 */
using System.Buffers;
using System.Buffers.Binary;
using System.Text.Json;
using Microsoft.Win32.SafeHandles;

namespace Daldevel.Rdp.Native;

public partial class NativeRdp : IDisposable
{
	/// <summary>
	/// A read calls GetKeyForName, checks the key, fetches the settings pointer from Handle and
	/// returns the native value. Nothing is cached, so each read crosses into native code and sees
	/// whatever the store holds at that moment.
	/// </summary>
	public bool GfxCodecAV1 { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxCodecAV1");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxCodecAV1 not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxCodecAV1");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxCodecAV1 not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			// A false result from the native setter is swallowed: there is no exception and no
			// event. A caller that must know whether the write took effect has to read the
			// property back.
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GfxCodecAV1);
			}
		}
	}
	/// <summary>
	/// The key text and the Settings member passed to the event must name the same setting. If one
	/// is renamed without the other, the store is still written correctly but listeners are told
	/// the wrong setting changed.
	/// </summary>
	public bool GfxH264 { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxH264");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxH264 not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxH264");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxH264 not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			// The event fires whenever the native call returns true, even when the new value
			// equals the old one, because the setter never reads the current value first. For
			// example, setting GfxH264 to true twice raises two events.
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GfxH264);
			}
		}
	}
	/// <summary>
	/// Only a strictly negative key counts as missing. A key of -1 throws, while a key of 0 passes
	/// the check and reaches the native getter or setter.
	/// </summary>
	public bool GfxPlanar { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxPlanar");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxPlanar not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxPlanar");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxPlanar not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GfxPlanar);
			}
		}
	}
	/// <summary>
	/// The getter and setter each resolve the key on their own. A toggle such as GfxProgressive =
	/// !GfxProgressive therefore performs two name lookups and two settings-pointer fetches.
	/// </summary>
	public bool GfxProgressive { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxProgressive");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxProgressive not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxProgressive");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxProgressive not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			// Handlers run synchronously on the setting thread, after the native value is already
			// stored. A handler that reads GfxProgressive sees the new value.
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GfxProgressive);
			}
		}
	}
	/// <summary>
	/// The exception message carries the key text. Since every accessor throws the same generic
	/// Exception type, that text is the only sign of which property failed.
	/// </summary>
	public bool GfxProgressiveV2 { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxProgressiveV2");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxProgressiveV2 not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			// The key lookup comes before any native write, so an unknown key leaves the store
			// untouched and raises no event.
			nint keyptr = this.GetKeyForName("FreeRDP_GfxProgressiveV2");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxProgressiveV2 not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GfxProgressiveV2);
			}
		}
	}
	/// <summary>
	/// The settings pointer is taken fresh from Handle on every call. The accessors therefore
	/// follow whatever handle the instance holds at that moment, not one captured earlier.
	/// </summary>
	public bool GfxSendQoeAck { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxSendQoeAck");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxSendQoeAck not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxSendQoeAck");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxSendQoeAck not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				// The sender is this instance and the argument is the Settings member, so a single
				// handler can serve every property by switching on that member.
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GfxSendQoeAck);
			}
		}
	}
	/// <summary>
	/// Like every property here, GfxSmallCache has no managed default. Its starting value is
	/// whatever the native store holds for the key.
	/// </summary>
	public bool GfxSmallCache { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxSmallCache");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxSmallCache not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxSmallCache");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxSmallCache not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GfxSmallCache);
			}
		}
	}
	/// <summary>
	/// Nothing before the native call checks connection state, so as far as this code goes the
	/// setter behaves the same before and after connecting.
	/// </summary>
	public bool GfxSuspendFrameAck { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxSuspendFrameAck");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxSuspendFrameAck not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxSuspendFrameAck");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxSuspendFrameAck not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GfxSuspendFrameAck);
			}
		}
	}
	/// <summary>
	/// The not-found exception is thrown from a property getter. Code that reads these properties
	/// through reflection receives it wrapped in a TargetInvocationException.
	/// </summary>
	public bool GfxThinClient { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxThinClient");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxThinClient not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_GfxThinClient");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GfxThinClient not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GfxThinClient);
			}
		}
	}
	/// <summary>
	/// Copying between instances, as in other.GrabKeyboard = this.GrabKeyboard, does a native read
	/// on this handle and a native write on the other. The event is raised only on the other
	/// instance.
	/// </summary>
	public bool GrabKeyboard { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_GrabKeyboard");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GrabKeyboard not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_GrabKeyboard");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GrabKeyboard not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GrabKeyboard);
			}
		}
	}
	/// <summary>
	/// The key string is a literal repeated four times: the getter's lookup and message, and the
	/// setter's lookup and message. All four must change together, along with the Settings member.
	/// </summary>
	public bool GrabMouse { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_GrabMouse");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GrabMouse not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_GrabMouse");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_GrabMouse not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_GrabMouse);
			}
		}
	}
	/// <summary>
	/// The key check comes before Ffi.GetSettings is called, so an unknown name is reported ahead
	/// of any problem with the handle.
	/// </summary>
	public bool HasExtendedMouseEvent { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_HasExtendedMouseEvent");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_HasExtendedMouseEvent not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_HasExtendedMouseEvent");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_HasExtendedMouseEvent not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_HasExtendedMouseEvent);
			}
		}
	}
	/// <summary>
	/// Worked set to false: the lookup returns a non-negative key, freerdp_settings_set_bool
	/// receives the settings pointer, that key and false, and returns true. OnSettingChanged then
	/// receives Settings.FreeRDP_HasHorizontalWheel with no value attached, so handlers read the
	/// property to learn the new state.
	/// </summary>
	public bool HasHorizontalWheel { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_HasHorizontalWheel");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_HasHorizontalWheel not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_HasHorizontalWheel");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_HasHorizontalWheel not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_HasHorizontalWheel);
			}
		}
	}
	/// <summary>
	/// The setter returns nothing. The native result r is visible to the outside only through
	/// whether the event fired.
	/// </summary>
	public bool HasMonitorAttributes { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_HasMonitorAttributes");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_HasMonitorAttributes not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_HasMonitorAttributes");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_HasMonitorAttributes not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_HasMonitorAttributes);
			}
		}
	}
	/// <summary>
	/// With no handler attached, the null-conditional invoke skips the call, and a successful write
	/// then has no managed side effect at all.
	/// </summary>
	public bool HasQoeEvent { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_HasQoeEvent");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_HasQoeEvent not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_HasQoeEvent");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_HasQoeEvent not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_HasQoeEvent);
			}
		}
	}
	/// <summary>
	/// A handler that sets another property of this instance re-enters the same path and raises its
	/// own event before this outer set returns.
	/// </summary>
	public bool HasRelativeMouseEvent { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_HasRelativeMouseEvent");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_HasRelativeMouseEvent not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_HasRelativeMouseEvent");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_HasRelativeMouseEvent not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_HasRelativeMouseEvent);
			}
		}
	}
	/// <summary>
	/// The setter writes only its own key. No other property here is read, changed or checked
	/// alongside it.
	/// </summary>
	public bool HiDefRemoteApp { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_HiDefRemoteApp");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_HiDefRemoteApp not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_HiDefRemoteApp");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_HiDefRemoteApp not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_HiDefRemoteApp);
			}
		}
	}
	/// <summary>
	/// The getter returns the bool exactly as Ffi marshals it from the native call. The property
	/// adds no conversion or fallback.
	/// </summary>
	public bool IPv6Enabled { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_IPv6Enabled");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_IPv6Enabled not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_IPv6Enabled");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_IPv6Enabled not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_IPv6Enabled);
			}
		}
	}
	/// <summary>
	/// A read after a write returns what the native store holds. That is the value just written
	/// only when the setter's native call succeeded.
	/// </summary>
	public bool IgnoreCertificate { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_IgnoreCertificate");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_IgnoreCertificate not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_IgnoreCertificate");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_IgnoreCertificate not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_IgnoreCertificate);
			}
		}
	}
	/// <summary>
	/// The thrown exception has no inner exception and no key value. Only the name text identifies
	/// the setting.
	/// </summary>
	public bool IgnoreInvalidDevices { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_IgnoreInvalidDevices");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_IgnoreInvalidDevices not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_IgnoreInvalidDevices");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_IgnoreInvalidDevices not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_IgnoreInvalidDevices);
			}
		}
	}
	/// <summary>
	/// Each access costs a name lookup and a native call. In a loop, read the value once into a
	/// local.
	/// </summary>
	public bool JpegCodec { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_JpegCodec");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_JpegCodec not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_JpegCodec");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_JpegCodec not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_JpegCodec);
			}
		}
	}
	/// <summary>
	/// The string literal and Settings.FreeRDP_KerberosRdgIsProxy are the only two places that tie
	/// this property to its native setting.
	/// </summary>
	public bool KerberosRdgIsProxy { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_KerberosRdgIsProxy");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_KerberosRdgIsProxy not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_KerberosRdgIsProxy");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_KerberosRdgIsProxy not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_KerberosRdgIsProxy);
			}
		}
	}
	/// <summary>
	/// The property name drops the prefix that the key string and Settings member carry. The getter
	/// returns true or false straight from the store.
	/// </summary>
	public bool ListMonitors { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_ListMonitors");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_ListMonitors not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_ListMonitors");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_ListMonitors not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_ListMonitors);
			}
		}
	}
	/// <summary>
	/// Because the not-found check is in both accessors, an unknown key makes the property unusable
	/// in both directions, not just read-only.
	/// </summary>
	public bool LocalConnection { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_LocalConnection");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_LocalConnection not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_LocalConnection");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_LocalConnection not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_LocalConnection);
			}
		}
	}
	/// <summary>
	/// A lookup exception escapes before r exists, so OnSettingChanged is never raised for an
	/// unknown key.
	/// </summary>
	public bool LogonErrors { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_LogonErrors");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_LogonErrors not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_LogonErrors");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_LogonErrors not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_LogonErrors);
			}
		}
	}
	/// <summary>
	/// The two accessors share no local state. They depend on each other only in that both use the
	/// same key lookup.
	/// </summary>
	public bool LogonNotify { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_LogonNotify");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_LogonNotify not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_LogonNotify");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_LogonNotify not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_LogonNotify);
			}
		}
	}
	/// <summary>
	/// Assigning the value the setting already has still calls native code and, on success, raises
	/// the event. Reapplying a saved profile in bulk therefore notifies for every key.
	/// </summary>
	public bool LongCredentialsSupported { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_LongCredentialsSupported");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_LongCredentialsSupported not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_LongCredentialsSupported");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_LongCredentialsSupported not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_LongCredentialsSupported);
			}
		}
	}
	/// <summary>
	/// Use the name as it stands: the property, the key string and the Settings member must each
	/// spell it the way the native key expects.
	/// </summary>
	public bool LyncRdpMode { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_LyncRdpMode");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_LyncRdpMode not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_LyncRdpMode");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_LyncRdpMode not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_LyncRdpMode);
			}
		}
	}
	/// <summary>
	/// No lock is taken around the lookup, pointer fetch and write. Two threads setting this at
	/// once each run the full sequence, and each may raise an event.
	/// </summary>
	public bool MaximizeShell { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_MaximizeShell");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MaximizeShell not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_MaximizeShell");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MaximizeShell not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_MaximizeShell);
			}
		}
	}
	/// <summary>
	/// Worked read: the lookup gives a key of 0 or more, GetSettings(Handle) gives the pointer, and
	/// the getter returns freerdp_settings_get_bool(pointer, key) unchanged.
	/// </summary>
	public bool MouseAttached { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_MouseAttached");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MouseAttached not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_MouseAttached");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MouseAttached not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_MouseAttached);
			}
		}
	}
	/// <summary>
	/// A getter exception reaches the caller as is. This property offers no non-throwing way to
	/// test whether the key exists.
	/// </summary>
	public bool MouseHasWheel { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_MouseHasWheel");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MouseHasWheel not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_MouseHasWheel");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MouseHasWheel not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_MouseHasWheel);
			}
		}
	}
	/// <summary>
	/// The event is raised after the store changes, never before, so a handler cannot stop the
	/// write.
	/// </summary>
	public bool MouseMotion { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_MouseMotion");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MouseMotion not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_MouseMotion");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MouseMotion not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_MouseMotion);
			}
		}
	}
	/// <summary>
	/// This key is separate from HasRelativeMouseEvent. Changing this property neither reads nor
	/// writes that one.
	/// </summary>
	public bool MouseUseRelativeMove { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_MouseUseRelativeMove");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MouseUseRelativeMove not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_MouseUseRelativeMove");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MouseUseRelativeMove not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_MouseUseRelativeMove);
			}
		}
	}
	/// <summary>
	/// Every successful set reports Settings.FreeRDP_MstscCookieMode, so listeners can map the
	/// event back to this property one to one.
	/// </summary>
	public bool MstscCookieMode { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_MstscCookieMode");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MstscCookieMode not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_MstscCookieMode");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MstscCookieMode not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_MstscCookieMode);
			}
		}
	}
	/// <summary>
	/// This key and MultiTouchInput are written independently. Setting one fires an event only for
	/// that one.
	/// </summary>
	public bool MultiTouchGestures { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_MultiTouchGestures");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MultiTouchGestures not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_MultiTouchGestures");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MultiTouchGestures not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_MultiTouchGestures);
			}
		}
	}
	/// <summary>
	/// A failed native write here leaves MultiTouchGestures and every other key as they were, since
	/// each setter touches a single key.
	/// </summary>
	public bool MultiTouchInput { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_MultiTouchInput");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MultiTouchInput not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_MultiTouchInput");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_MultiTouchInput not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_MultiTouchInput);
			}
		}
	}
	/// <summary>
	/// Adding another property of this kind means copying a whole block and changing the name in
	/// five places: two lookups, two messages and the Settings member in the event.
	/// </summary>
	public bool NSCodec { 
		get {
			nint keyptr = this.GetKeyForName("FreeRDP_NSCodec");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_NSCodec not found");
			}
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(this.Handle), keyptr);
		}
		set {
			nint keyptr = this.GetKeyForName("FreeRDP_NSCodec");
			if (keyptr.ToInt64() < 0) {
				throw new Exception("key FreeRDP_NSCodec not found");
			}
			var r = Ffi.freerdp_settings_set_bool(Ffi.GetSettings(this.Handle), keyptr, value);
			if (r) {
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_NSCodec);
			}
		}
	}
}
