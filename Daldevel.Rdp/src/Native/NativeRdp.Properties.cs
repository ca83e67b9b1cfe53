namespace Daldevel.Rdp.Native;

/// <summary>
/// Engine settings read and written by name, like the generated ones, for the settings the
/// wrapper and the sessions use that the generated files lack.
/// </summary>
public partial class NativeRdp
{
	public bool AllowUnanouncedOrdersFromServer
	{
		get
		{
			var key = GetKeyForName("FreeRDP_AllowUnanouncedOrdersFromServer");
			if (key.ToInt64() < 0)
				throw new System.Exception("key FreeRDP_AllowUnanouncedOrdersFromServer not found");
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName("FreeRDP_AllowUnanouncedOrdersFromServer");
			if (key.ToInt64() < 0)
				throw new System.Exception("key FreeRDP_AllowUnanouncedOrdersFromServer not found");
			if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value))
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_AllowUnanouncedOrdersFromServer);
		}
	}

	public bool BitmapCacheEnabled
	{
		get
		{
			var key = GetKeyForName("FreeRDP_BitmapCacheEnabled");
			if (key.ToInt64() < 0)
				throw new System.Exception("key FreeRDP_BitmapCacheEnabled not found");
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName("FreeRDP_BitmapCacheEnabled");
			if (key.ToInt64() < 0)
				throw new System.Exception("key FreeRDP_BitmapCacheEnabled not found");
			if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value))
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_BitmapCacheEnabled);
		}
	}

	public bool CompressionEnabled
	{
		get
		{
			var key = GetKeyForName("FreeRDP_CompressionEnabled");
			if (key.ToInt64() < 0)
				throw new System.Exception("key FreeRDP_CompressionEnabled not found");
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName("FreeRDP_CompressionEnabled");
			if (key.ToInt64() < 0)
				throw new System.Exception("key FreeRDP_CompressionEnabled not found");
			if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value))
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_CompressionEnabled);
		}
	}

	public bool DeviceRedirection
	{
		get
		{
			var key = GetKeyForName("FreeRDP_DeviceRedirection");
			if (key.ToInt64() < 0)
				throw new System.Exception("key FreeRDP_DeviceRedirection not found");
			return Ffi.freerdp_settings_get_bool(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName("FreeRDP_DeviceRedirection");
			if (key.ToInt64() < 0)
				throw new System.Exception("key FreeRDP_DeviceRedirection not found");
			if (Ffi.freerdp_settings_set_bool(Ffi.GetSettings(Handle), key, value))
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_DeviceRedirection);
		}
	}

	public string UserSpecifiedServerName
	{
		get
		{
			var key = GetKeyForName("FreeRDP_UserSpecifiedServerName");
			if (key.ToInt64() < 0)
				throw new System.Exception("key FreeRDP_UserSpecifiedServerName not found");
			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName("FreeRDP_UserSpecifiedServerName");
			if (key.ToInt64() < 0)
				throw new System.Exception("key FreeRDP_UserSpecifiedServerName not found");
			if (SetString(Ffi.GetSettings(Handle), key, value))
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_UserSpecifiedServerName);
		}
	}

	public string WinSCardModule
	{
		get
		{
			var key = GetKeyForName("FreeRDP_WinSCardModule");
			if (key.ToInt64() < 0)
				throw new System.Exception("key FreeRDP_WinSCardModule not found");
			return GetString(Ffi.GetSettings(Handle), key);
		}
		set
		{
			var key = GetKeyForName("FreeRDP_WinSCardModule");
			if (key.ToInt64() < 0)
				throw new System.Exception("key FreeRDP_WinSCardModule not found");
			if (SetString(Ffi.GetSettings(Handle), key, value))
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_WinSCardModule);
		}
	}

	/// <summary>
	/// The engine copies the data, so the caller may free it once this returns.
	/// </summary>
	public (nint Handle, uint Length) LoadBalanceInfo
	{
		set
		{
			var key = GetKeyForName("FreeRDP_LoadBalanceInfo");
			if (key.ToInt64() < 0)
				throw new System.Exception("key FreeRDP_LoadBalanceInfo not found");
			if (Ffi.freerdp_settings_set_pointer_len(Ffi.GetSettings(Handle), key, value.Handle, value.Length))
				OnSettingChanged?.Invoke(this, Settings.FreeRDP_LoadBalanceInfo);
		}
	}
}
