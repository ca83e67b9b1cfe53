/*
 * Splits a native error code into a class and a type using NativeRdp helpers, then matches it
 * against an error enum or turns it into a name. The class stays Unknown when the extracted class
 * is not a defined ErrorClass member. Names are found only for the Info and Connect classes, and
 * both formatted strings include the code as eight uppercase hex digits.
 */
namespace Daldevel.Rdp.Native;

public class ErrorInfo
{
	public NativeRdp.ErrorClass Class
	{
		get;
		private set;
	} = NativeRdp.ErrorClass.Unknown;

	public uint Type
	{
		get;
		private set;
	} = NativeRdp.ErrorNone;

	private ErrorInfo(uint errorCode)
	{
		uint errClass = NativeRdp.GetErrorClass(errorCode);
		if (Enum.IsDefined(typeof(NativeRdp.ErrorClass), errClass))
		{
			this.Class = (NativeRdp.ErrorClass)errClass;
		}
		
		this.Type = NativeRdp.GetErrorType(errorCode);
	}

	public static ErrorInfo FromErrorCode(uint errorCode)
	{
		return new ErrorInfo(errorCode);
	}

	public bool Is(NativeRdp.BaseErrors error)
	{
		return this.Is<NativeRdp.BaseErrors>(error);
	}

	public bool Is(NativeRdp.ConnectErrors error)
	{
		return this.Is<NativeRdp.ConnectErrors>(error);
	}

	public bool Is(NativeRdp.InfoErrors error)
	{
		return this.Is<NativeRdp.InfoErrors>(error);
	}

	public static NativeRdp.ConnectErrors GetConnectError(int code)
	{
		// Only the type part of the code is tested against ConnectErrors; a type with no matching
		// member gives ConnectErrors.NONE.
		if (!TryGetErrorValue<NativeRdp.ConnectErrors>(FromErrorCode((uint)code).Type, out var errorValue))
		{
			return NativeRdp.ConnectErrors.NONE;
		}

		return errorValue;
	}

	public static string GetErrorInfo(int code)
	{
		var errorInfo = FromErrorCode((uint)code);
		if (TryGetErrorName(errorInfo.Class, errorInfo.Type, out var errorName))
		{
			// X8 pads to eight uppercase hex digits and shows negative codes in two's complement,
			// so an unnamed -1 gives 0xFFFFFFFF and an unnamed 5 gives 0x00000005.
			return $"{errorName} (0x{code:X8})";
		}

		return $"0x{code:X8}";
	}

	private static bool TryGetErrorName(NativeRdp.ErrorClass errorClass, uint errorCode, out string? name)
	{
		Type? type = errorClass switch
		{
			NativeRdp.ErrorClass.Info => typeof(NativeRdp.InfoErrors),
			NativeRdp.ErrorClass.Connect => typeof(NativeRdp.ConnectErrors),
			_ => null
		};

		if (type is null || !Enum.IsDefined(type, errorCode))
		{
			name = default;
			return false;
		}

		name = Enum.GetName(type, errorCode);
		return true;
	}

	private static bool TryGetErrorValue<TEnum>(uint value, out TEnum result) where TEnum : struct, Enum
	{
		if (Enum.IsDefined(typeof(TEnum), value))
		{
			result = (TEnum)(object)value;
			return true;
		}

		result = default;
		return false;
	}

	private bool Is<E>(E error) where E : Enum
	{
		// BaseErrors match only when the raw class value is 0, and each other error enum matches
		// only within its own class; any other pairing returns false.
		if (error.GetType() == typeof(NativeRdp.BaseErrors)
			&& (uint)this.Class == 0u)
		{
			return this.Type == Convert.ToUInt32(error);
		}

		if (error.GetType() == typeof(NativeRdp.ConnectErrors)
			&& this.Class == NativeRdp.ErrorClass.Connect)
		{
			return this.Type == Convert.ToUInt32(error);
		}

		if (error.GetType() == typeof(NativeRdp.InfoErrors)
			&& this.Class == NativeRdp.ErrorClass.Info)
		{
			return this.Type == Convert.ToUInt32(error);
		}

		return false;
	}
}
