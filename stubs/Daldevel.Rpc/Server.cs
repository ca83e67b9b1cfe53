// Stand-in for the maker's RPC library (not in the first commit): a TCP server for a helper process of this
// machine. The helper connects, registers with its id, then both sides call each other's methods: calls from the
// helper run on the registered callees (matched by interface name, method name and arguments), calls to the
// helper go through the proxies InstanciateProxy creates, each waiting for the helper's result.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Daldevel.Rpc.Proxy;
using Daldevel.Rpc.Serialization;

namespace Daldevel.Rpc.Rpc
{
    public sealed class Server : IProxyCallbackHandler, IDisposable
    {
        private readonly List<object> callees = new List<object>();
        private readonly ConcurrentDictionary<long, TaskCompletionSource<RpcMessage>> pending = new ConcurrentDictionary<long, TaskCompletionSource<RpcMessage>>();
        private readonly TcpListener listener;
        private readonly TcpServerSettings settings;
        private readonly bool multipleClients;
        private readonly Func<string, bool> registrationFilter;
        private readonly object writeLock = new object();
        private long nextId;
        private StreamWriter writer;

        /// <summary>
        /// Starts listening at once; with multipleClients false, one helper is served and later connections are
        /// refused. registrationFilter, when given, decides which registration ids are accepted.
        /// </summary>
        public Server(TcpServerSettings settings, bool multipleClients, Func<string, bool> registrationFilter)
        {
            this.settings = settings;
            this.multipleClients = multipleClients;
            this.registrationFilter = registrationFilter;
            listener = new TcpListener(settings.Address, settings.Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptAsync);
        }

        public event Action<Server, string> OnRegister;

        public event Action<Server> OnDisconnection;

        public event Action<object, string> OnError;

        public int Port { get; }

        public void RegisterCallee(object callee)
        {
            lock (callees)
            {
                callees.Add(callee);
            }
        }

        /// <summary>
        /// Creates a proxy class whose constructor takes the callback handler; its calls reach the helper.
        /// </summary>
        public T InstanciateProxy<T>()
        {
            return (T)Activator.CreateInstance(typeof(T), (IProxyCallbackHandler)this);
        }

        public object HandleProxyCallback(string interfaceName, string methodName, object[] parameters, MethodBase methodInfo)
        {
            var id = Interlocked.Increment(ref nextId);
            var completion = new TaskCompletionSource<RpcMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            pending[id] = completion;
            Send(new RpcMessage { Type = "call", Id = id, Interface = interfaceName, Method = methodName, Arguments = parameters.Select(RpcMessage.ToElement).ToArray() });
            var answer = completion.Task.Result;
            if (answer.Error != null)
            {
                throw new InvalidOperationException(answer.Error);
            }
            var returnType = (methodInfo as MethodInfo)?.ReturnType ?? typeof(void);
            return returnType == typeof(void) || answer.Result == null ? null : answer.Result.Value.Deserialize(returnType);
        }

        public void Dispose()
        {
            listener.Stop();
            lock (writeLock)
            {
                writer?.Dispose();
                writer = null;
            }
        }

        private void Send(RpcMessage message)
        {
            lock (writeLock)
            {
                if (writer == null)
                {
                    throw new InvalidOperationException("No client is connected");
                }
                writer.WriteLine(message.ToLine());
                writer.Flush();
            }
        }

        private async Task AcceptAsync()
        {
            do
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => ServeAsync(client));
            }
            while (multipleClients);
            listener.Stop();
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    if (settings.Certificate != null)
                    {
                        var ssl = new SslStream(stream);
                        await ssl.AuthenticateAsServerAsync(settings.Certificate);
                        stream = ssl;
                    }
                    var reader = new StreamReader(stream);
                    lock (writeLock)
                    {
                        writer = new StreamWriter(stream);
                    }
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        var message = RpcMessage.FromLine(line);
                        switch (message.Type)
                        {
                            case "register":
                                if (registrationFilter == null || registrationFilter(message.Data))
                                {
                                    OnRegister?.Invoke(this, message.Data);
                                }
                                break;
                            case "result":
                                if (pending.TryRemove(message.Id, out var completion))
                                {
                                    completion.SetResult(message);
                                }
                                break;
                            case "call":
                                _ = Task.Run(() => Send(Invoke(message)));
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    OnError?.Invoke(client, e.Message);
                }
                foreach (var id in pending.Keys)
                {
                    if (pending.TryRemove(id, out var completion))
                    {
                        completion.SetResult(new RpcMessage { Type = "result", Id = id, Error = "The client disconnected" });
                    }
                }
                OnDisconnection?.Invoke(this);
            }
        }

        /// <summary>
        /// Runs a call of the helper on the callee implementing its interface; overloads are told apart by the
        /// arguments that convert to their parameter types. Ref arguments travel back with the result.
        /// </summary>
        private RpcMessage Invoke(RpcMessage call)
        {
            var arguments = call.Arguments ?? Array.Empty<JsonElement>();
            object[] callees;
            lock (this.callees)
            {
                callees = this.callees.ToArray();
            }
            foreach (var callee in callees.Where(c => c.GetType().Name == call.Interface || c.GetType().GetInterfaces().Any(i => i.Name == call.Interface)))
            {
                foreach (var method in callee.GetType().GetMethods().Where(m => m.Name == call.Method && m.GetParameters().Length == arguments.Length))
                {
                    var parameters = method.GetParameters();
                    object[] values;
                    try
                    {
                        values = parameters.Select((p, i) => arguments[i].Deserialize(p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType)).ToArray();
                    }
                    catch (JsonException)
                    {
                        continue;
                    }
                    try
                    {
                        var result = method.Invoke(callee, values);
                        return new RpcMessage
                        {
                            Type = "result",
                            Id = call.Id,
                            Result = method.ReturnType == typeof(void) ? null : RpcMessage.ToElement(result),
                            Arguments = values.Select(RpcMessage.ToElement).ToArray()
                        };
                    }
                    catch (TargetInvocationException e)
                    {
                        return new RpcMessage { Type = "result", Id = call.Id, Error = e.InnerException?.Message };
                    }
                }
            }
            return new RpcMessage { Type = "result", Id = call.Id, Error = $"No callee answers {call.Interface}.{call.Method}" };
        }
    }
}
