// Stand-in for Mirror networking (namespace Mirror.RemoteCalls): the remote calls. The weaver stand-in
// (stubs/Weaver) puts a call to Intercept at the top of every [Command], [ClientRpc] and [TargetRpc] method. A call
// made by the game is sent as a CommandMessage (client to server) or RpcMessage (server to clients) and its body is
// skipped; where the message arrives, Run calls the method again and Intercept lets its body run. Methods are named
// on the wire by a hash of their type and signature, arguments are written with the registered writers; a
// NetworkConnection parameter is not written: a command's is the sender, a target RPC's first one the target.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Mirror.RemoteCalls
{
    public enum RemoteCallType { Command, ClientRpc, TargetRpc }

    public static class RemoteProcedureCalls
    {
        internal sealed class Call
        {
            public MethodInfo method;
            public RemoteCallType type;
            public bool requiresAuthority;
            public int hash;
            public string Name => method.DeclaringType.Name + "." + method.Name;
        }

        static readonly Dictionary<RuntimeMethodHandle, Call> byHandle = new Dictionary<RuntimeMethodHandle, Call>();
        static readonly Dictionary<(Type, int), Call> byHash = new Dictionary<(Type, int), Call>();
        static readonly Dictionary<Type, (Action<NetworkWriter, object> write, Func<NetworkReader, object> read)> serializers =
            new Dictionary<Type, (Action<NetworkWriter, object>, Func<NetworkReader, object>)>();
        // The method whose body runs next: a call that arrived over the network.
        static RuntimeMethodHandle running;

        static Call Describe(MethodInfo method)
        {
            var call = new Call { method = method };
            if (method.GetCustomAttribute<CommandAttribute>() is CommandAttribute command)
            {
                call.type = RemoteCallType.Command;
                call.requiresAuthority = command.requiresAuthority;
            }
            else call.type = method.IsDefined(typeof(TargetRpcAttribute)) ? RemoteCallType.TargetRpc : RemoteCallType.ClientRpc;
            // FNV-1a of the declaring type and signature: the same in every copy of the game.
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(method.DeclaringType.FullName + " " + method)) hash = (hash ^ b) * 16777619;
            call.hash = (int)hash;
            return call;
        }

        static Call Find(Type type, int hash)
        {
            if (byHash.TryGetValue((type, hash), out Call call)) return call;
            for (Type t = type; t != null && call == null; t = t.BaseType)
                call = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.IsDefined(typeof(CommandAttribute)) || m.IsDefined(typeof(ClientRpcAttribute)) || m.IsDefined(typeof(TargetRpcAttribute)))
                    .Select(Describe).FirstOrDefault(c => c.hash == hash);
            return byHash[(type, hash)] = call;
        }

        // The weaver's [Server] guard: false (with a warning) when no server is active.
        public static bool ServerActive(RuntimeMethodHandle handle)
        {
            if (NetworkServer.active) return true;
            Debug.LogWarning($"{MethodBase.GetMethodFromHandle(handle).Name} is for the server only, and no server runs here");
            return false;
        }

        // True when the call was sent (or refused) and the body must not run now.
        public static bool Intercept(NetworkBehaviour behaviour, RuntimeMethodHandle handle, object[] args)
        {
            if (running.Equals(handle))
            {
                running = default;
                return false;
            }
            if (!byHandle.TryGetValue(handle, out Call call))
                call = byHandle[handle] = Describe((MethodInfo)MethodBase.GetMethodFromHandle(handle));
            if (call.type == RemoteCallType.Command) SendCommand(behaviour, call, args);
            else SendRpc(behaviour, call, args);
            return true;
        }

        static void SendCommand(NetworkBehaviour behaviour, Call call, object[] args)
        {
            if (!NetworkClient.ready)
            {
                Debug.LogWarning($"{call.Name} not sent: this client is not connected and ready");
                return;
            }
            if (call.requiresAuthority && !behaviour.hasAuthority)
            {
                Debug.LogWarning($"{call.Name} not sent: this client has no authority over {behaviour.name}");
                return;
            }
            if (!behaviour.isClient)
            {
                Debug.LogWarning($"{call.Name} not sent: {behaviour.name} is not spawned on this client");
                return;
            }
            NetworkClient.connection.Send(new CommandMessage
            {
                netId = behaviour.netId, componentIndex = behaviour.ComponentIndex, functionHash = call.hash, payload = Write(call, args),
            });
        }

        static void SendRpc(NetworkBehaviour behaviour, Call call, object[] args)
        {
            if (!behaviour.isServer)
            {
                Debug.LogWarning($"{call.Name} not sent: {behaviour.name} is not spawned on a running server");
                return;
            }
            var message = new RpcMessage
            {
                netId = behaviour.netId, componentIndex = behaviour.ComponentIndex, functionHash = call.hash, payload = Write(call, args),
            };
            if (call.type == RemoteCallType.TargetRpc)
            {
                ParameterInfo[] parameters = call.method.GetParameters();
                // A null connection passed as the target argument is not replaced, so the call is
                // refused with a warning; Mirror uses connectionToClient when that argument is
                // null.
                var target = (parameters.Length > 0 && IsConnection(parameters[0].ParameterType) ? args[0] : behaviour.connectionToClient) as NetworkConnectionToClient;
                if (target == null) Debug.LogWarning($"{call.Name} not sent: no target connection");
                else target.Send(message);
                return;
            }
            behaviour.netIdentity.SendState();
            // Every ready connection gets the call here, whether or not it observes this object;
            // Mirror sends a ClientRpc only to the ready observers of the identity (and leaves out
            // the owner when includeOwner is false).
            foreach (NetworkConnectionToClient conn in NetworkServer.connections.Values.ToList())
                if (conn.isReady) conn.Send(message);
        }

        // ---- where the call arrives ----
        internal static void OnCommand(NetworkConnectionToClient sender, CommandMessage message)
        {
            if (!NetworkServer.spawned.TryGetValue(message.netId, out NetworkIdentity identity) || identity == null) return;
            NetworkBehaviour behaviour = Behaviour(identity, message.componentIndex);
            Call call = behaviour == null ? null : Find(behaviour.GetType(), message.functionHash);
            if (call == null || call.type != RemoteCallType.Command) return;
            if (call.requiresAuthority && identity.connectionToClient != sender)
            {
                Debug.LogWarning($"{call.Name} from {sender} refused: it has no authority over {identity.name}");
                return;
            }
            Run(behaviour, call, message.payload, sender);
        }

        internal static void OnRpc(RpcMessage message)
        {
            if (!NetworkClient.spawned.TryGetValue(message.netId, out NetworkIdentity identity) || identity == null) return;
            NetworkBehaviour behaviour = Behaviour(identity, message.componentIndex);
            Call call = behaviour == null ? null : Find(behaviour.GetType(), message.functionHash);
            if (call != null && call.type != RemoteCallType.Command) Run(behaviour, call, message.payload, NetworkClient.connection);
        }

        static NetworkBehaviour Behaviour(NetworkIdentity identity, int index)
        {
            NetworkBehaviour[] behaviours = identity.NetworkBehaviours;
            return index >= 0 && index < behaviours.Length ? behaviours[index] : null;
        }

        static void Run(NetworkBehaviour behaviour, Call call, ArraySegment<byte> payload, NetworkConnection connection)
        {
            object[] args;
            try { args = Read(call, payload, connection); }
            catch (Exception e)
            {
                Debug.LogWarning($"{call.Name}: unreadable arguments ({e.Message})");
                return;
            }
            running = call.method.MethodHandle;
            try { call.method.Invoke(behaviour, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            finally { running = default; }
        }

        // ---- arguments ----
        static bool IsConnection(Type type) => typeof(NetworkConnection).IsAssignableFrom(type);

        static ArraySegment<byte> Write(Call call, object[] args)
        {
            var writer = new NetworkWriter();
            ParameterInfo[] parameters = call.method.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
                if (!IsConnection(parameters[i].ParameterType)) Serializer(parameters[i].ParameterType).write(writer, args[i]);
            return writer.ToArraySegment();
        }

        static object[] Read(Call call, ArraySegment<byte> payload, NetworkConnection connection)
        {
            var reader = new NetworkReader(payload);
            ParameterInfo[] parameters = call.method.GetParameters();
            var args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
                args[i] = IsConnection(parameters[i].ParameterType) ? connection : Serializer(parameters[i].ParameterType).read(reader);
            return args;
        }

        // Writes and reads a value of a type known only at run time through the registered Writer<T>/Reader<T>.
        internal static (Action<NetworkWriter, object> write, Func<NetworkReader, object> read) Serializer(Type type)
        {
            if (serializers.TryGetValue(type, out var pair)) return pair;
            MethodInfo write = typeof(RemoteProcedureCalls).GetMethod(nameof(WriteBoxed), BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(type);
            MethodInfo read = typeof(RemoteProcedureCalls).GetMethod(nameof(ReadBoxed), BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(type);
            return serializers[type] = ((Action<NetworkWriter, object>)write.CreateDelegate(typeof(Action<NetworkWriter, object>)),
                (Func<NetworkReader, object>)read.CreateDelegate(typeof(Func<NetworkReader, object>)));
        }

        static void WriteBoxed<T>(NetworkWriter writer, object value) => writer.Write((T)value);
        static object ReadBoxed<T>(NetworkReader reader) => reader.Read<T>();
    }
}
