/*
 * Forwards every IRDPClientProxy member to an IProxyCallbackHandler. Each member packs its
 * arguments into an object array in parameter order and captures its own MethodBase. It then
 * passes the interface name, its member name, the arguments and the method info to
 * HandleProxyCallback. Properties use accessor names such as "get_Width". The call runs on a
 * Task.Factory task while the caller blocks on Result, so every member is synchronous from the
 * caller's side. Members that return a value cast the returned object to their declared type; void
 * members discard it.
 */
using System.Reflection;
using System.Threading.Tasks;
using Daldevel.Rpc.Proxy;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.NativeSessions;

public class RDPClientProxyImplementation : IRDPClientProxy
{
    /// <summary>
    /// Receives every forwarded call; this class keeps no other state.
    /// </summary>
    private readonly IProxyCallbackHandler handler;

    public RDPClientProxyImplementation(IProxyCallbackHandler handler)
    {
        this.handler = handler;
    }
	
	public RDPConfiguration Configuration
    {
        get
        {
            // Parameterless members still pass an empty array rather than null.
            var parameters = new object[] {};
            // Captured outside the lambda so it names this accessor and not the compiler-generated
            // lambda method the task runs.
            var methodInfo = MethodBase.GetCurrentMethod();
            // Result blocks until the handler returns; an exception thrown by the handler surfaces
            // here wrapped in an AggregateException.
            return (RDPConfiguration)Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "get_Configuration", parameters, methodInfo)).Result;
        }
        set
        {
            var parameters = new object[] { value };
            var methodInfo = MethodBase.GetCurrentMethod();
            // Even setters wait for the result, so a later call on this proxy cannot overtake the
            // assignment.
            _ = Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "set_Configuration", parameters, methodInfo)).Result;
        }
    }

    public bool IsRunning
    {
        get
        {
            var parameters = new object[] {};
            var methodInfo = MethodBase.GetCurrentMethod();
            // Unboxing to bool throws if the handler returns null or a value of another type.
            return (bool)Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "get_IsRunning", parameters, methodInfo)).Result;
        }
    }

    public int Height
    {
        get
        {
            var parameters = new object[] {};
            var methodInfo = MethodBase.GetCurrentMethod();
            // The int cast needs a boxed int back: a null or a long, for example, makes it throw.
            return (int)Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "get_Height", parameters, methodInfo)).Result;
        }
        set
        {
            var parameters = new object[] { value };
            var methodInfo = MethodBase.GetCurrentMethod();
            // The new value travels as the single array element, matching the setter's one
            // parameter.
            _ = Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "set_Height", parameters, methodInfo)).Result;
        }
    }

    public int Width
    {
        get
        {
            var parameters = new object[] {};
            var methodInfo = MethodBase.GetCurrentMethod();
            return (int)Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "get_Width", parameters, methodInfo)).Result;
        }
        set
        {
            var parameters = new object[] { value };
            var methodInfo = MethodBase.GetCurrentMethod();
            _ = Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "set_Width", parameters, methodInfo)).Result;
        }
    }

    public RDPConnectionResult Connect()
    {
        var parameters = new object[] {};
        var methodInfo = MethodBase.GetCurrentMethod();
        // The cast result is whatever object the handler returned; a result of another type makes
        // the cast throw.
        return (RDPConnectionResult)Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "Connect", parameters, methodInfo)).Result;
    }

    public void Disconnect()
    {
        var parameters = new object[] {};
        var methodInfo = MethodBase.GetCurrentMethod();
        // Waits for the handler even though nothing is returned, so Disconnect has been handled
        // when this returns.
        _ = Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "Disconnect", parameters, methodInfo)).Result;
    }

    public void SendClipboard(string text)
    {
        var parameters = new object[] { text };
        var methodInfo = MethodBase.GetCurrentMethod();
        _ = Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "SendClipboard", parameters, methodInfo)).Result;
    }

    public bool SendFocusInEvent(short toggleStates)
    {
        var parameters = new object[] { toggleStates };
        var methodInfo = MethodBase.GetCurrentMethod();
        // toggleStates is boxed as a short, so the handler receives a short, not an int.
        return (bool)Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "SendFocusInEvent", parameters, methodInfo)).Result;
    }

    public void SendKeyboardInput(Gdk.Key key, Gdk.ModifierType state, uint keyValue, ushort hardwareKeycode, bool down)
    {
        // The five values, including the two Gdk enums, keep their declared order and types in the
        // array.
        var parameters = new object[] { key, state, keyValue, hardwareKeycode, down };
        var methodInfo = MethodBase.GetCurrentMethod();
        // All five SendKeyboardInput overloads send the same name string, so only the argument
        // array and methodInfo tell the overloads apart.
        _ = Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "SendKeyboardInput", parameters, methodInfo)).Result;
    }

    public void SendKeyboardInput(uint scanCode, int flags)
    {
        var parameters = new object[] { scanCode, flags };
        var methodInfo = MethodBase.GetCurrentMethod();
        _ = Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "SendKeyboardInput", parameters, methodInfo)).Result;
    }

    public void SendKeyboardInput(uint hardwareKeycode, bool down)
    {
        var parameters = new object[] { hardwareKeycode, down };
        var methodInfo = MethodBase.GetCurrentMethod();
        // Same name and argument count as the char overload; only the boxed types differ, uint and
        // bool here.
        _ = Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "SendKeyboardInput", parameters, methodInfo)).Result;
    }

    public void SendKeyboardInput(char unicodeChar, bool down)
    {
        var parameters = new object[] { unicodeChar, down };
        var methodInfo = MethodBase.GetCurrentMethod();
        _ = Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "SendKeyboardInput", parameters, methodInfo)).Result;
    }

    public void SendKeyboardInput(VirtualKeyCode vkCode, bool down)
    {
        var parameters = new object[] { vkCode, down };
        var methodInfo = MethodBase.GetCurrentMethod();
        _ = Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "SendKeyboardInput", parameters, methodInfo)).Result;
    }

    public void SendMouseInput(int flags, int x, int y)
    {
        var parameters = new object[] { flags, x, y };
        var methodInfo = MethodBase.GetCurrentMethod();
        _ = Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "SendMouseInput", parameters, methodInfo)).Result;
    }

    public bool SendMonitorLayout(uint width, uint height)
    {
        var parameters = new object[] { width, height };
        var methodInfo = MethodBase.GetCurrentMethod();
        // Shares its name with the four-argument overload below; the two are told apart by
        // argument count and methodInfo.
        return (bool)Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "SendMonitorLayout", parameters, methodInfo)).Result;
    }

    public bool SendMonitorLayout(uint targetWidth, uint targetHeight, uint desktopScaleFactor, uint deviceScaleFactor)
    {
        var parameters = new object[] { targetWidth, targetHeight, desktopScaleFactor, deviceScaleFactor };
        var methodInfo = MethodBase.GetCurrentMethod();
        // The four uint values are sent in parameter order: target size first, then the two scale
        // factors.
        return (bool)Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "SendMonitorLayout", parameters, methodInfo)).Result;
    }

    public void SendOnVirtualChannel(string channel, string data)
    {
        var parameters = new object[] { channel, data };
        var methodInfo = MethodBase.GetCurrentMethod();
        // Channel name and data are passed as strings unchanged.
        _ = Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "SendOnVirtualChannel", parameters, methodInfo)).Result;
    }

    public void StartUpdateProcess()
    {
        var parameters = new object[] {};
        var methodInfo = MethodBase.GetCurrentMethod();
        // Blocks like the rest until the handler returns.
        _ = Task.Factory.StartNew( () => handler.HandleProxyCallback("IRDPClientProxy", "StartUpdateProcess", parameters, methodInfo)).Result;
    }
}
