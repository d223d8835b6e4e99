// J29 Messages: every type that src/Mirror/Mirror.Generated.cs registers writes and reads back equal.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mirror;
using UnityEngine;
using Xunit;

public class MessagesTests : GameTest
{
    GameObject player;

    static Delegate Registered(Type holder, Type t) => (Delegate)holder.MakeGenericType(t).GetField(holder == typeof(Writer<>) ? "write" : "read").GetValue(null);

    static byte[] Write(Type t, object value)
    {
        var writer = new NetworkWriter();
        Registered(typeof(Writer<>), t).DynamicInvoke(writer, value);
        return writer.ToArray();
    }

    // A value with every field set to something other than its default; references point at spawned objects.
    object Sample(Type t, int seed, int depth = 0)
    {
        if (t == typeof(bool)) return true;
        if (t == typeof(string)) return "text " + seed;
        if (t == typeof(char)) return (char)('a' + seed);
        if (t.IsEnum) return Enum.GetValues(t).Cast<object>().Last();
        if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(seed + 1 + (t == typeof(float) || t == typeof(double) || t == typeof(decimal) ? 0.5 : 0), t);
        if (t == typeof(Guid)) return new Guid(seed, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11);
        if (t == typeof(Uri)) return new Uri("http://localhost/page" + seed);
        if (t == typeof(ArraySegment<byte>)) return new ArraySegment<byte>(new byte[] { 1, 2, (byte)seed });
        if (t == typeof(GameObject)) return player;
        if (t == typeof(Transform)) return player.transform;
        if (t == typeof(NetworkIdentity)) return player.GetComponent<NetworkIdentity>();
        if (t == typeof(NetworkBehaviour)) return player.GetComponent<RoomPlayer>();
        if (typeof(NetworkBehaviour).IsAssignableFrom(t))
        {
            var go = new GameObject(t.Name, typeof(NetworkIdentity));
            var behaviour = go.AddComponent(t);
            NetworkServer.Spawn(go);
            return behaviour;
        }
        if (t.IsArray)
        {
            Array array = Array.CreateInstance(t.GetElementType(), 2);
            for (int i = 0; i < 2; i++) array.SetValue(Sample(t.GetElementType(), seed + i, depth + 1), i);
            return array;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            var list = (IList)Activator.CreateInstance(t);
            for (int i = 0; i < 2; i++) list.Add(Sample(t.GetGenericArguments()[0], seed + i, depth + 1));
            return list;
        }
        object o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t)
            : t.GetConstructor(Type.EmptyTypes) != null || t.IsValueType ? Activator.CreateInstance(t)
            : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        if (depth < 4)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
                f.SetValue(o, Sample(f.FieldType, seed + f.Name.Length, depth + 1));
        return o;
    }

    static IEnumerable<Type> Candidates() =>
        new[] { typeof(GeneratedNetworkCode).Assembly, typeof(NetworkWriter).Assembly }
            .SelectMany(a => a.GetTypes()).Where(t => !t.IsGenericTypeDefinition && !t.IsAbstract || t.IsEnum || t == typeof(NetworkBehaviour))
            .Concat(new[] { typeof(byte), typeof(sbyte), typeof(char), typeof(bool), typeof(short), typeof(ushort), typeof(int), typeof(uint),
                typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal), typeof(string), typeof(byte[]), typeof(string[]),
                typeof(Guid), typeof(Uri), typeof(ArraySegment<byte>), typeof(NetworkIdentity[]),
                typeof(List<GenericRequirements.GenericRequirement>) })
            .Where(t => !t.ContainsGenericParameters && !t.IsByRefLike && !(t.IsAbstract && t.IsSealed));

    [Fact]
    public void EveryRegisteredTypeRoundTrips()
    {
        Start("Level 1");
        Run("wait 0.5");
        player = NetworkClient.localPlayer.gameObject;
        var registered = Candidates().Where(t => Registered(typeof(Writer<>), t) != null).ToList();
        Assert.True(registered.Count >= 70, registered.Count + " types registered");
        foreach (Type t in registered)
        {
            Assert.NotNull(Registered(typeof(Reader<>), t));
            byte[] bytes = Write(t, Sample(t, 3));
            var reader = new NetworkReader(bytes);
            object back = Registered(typeof(Reader<>), t).DynamicInvoke(reader);
            Assert.True(reader.Remaining == 0, t + " leaves bytes unread");
            Assert.True(bytes.SequenceEqual(Write(t, back)), t + " reads back differently");
        }
    }
}
