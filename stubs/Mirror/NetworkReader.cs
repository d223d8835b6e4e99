// Stand-in for Mirror networking: NetworkReader, the Reader<T> registry that Mirror.Generated.cs fills, and the
// Read* extensions, reading back exactly what the Write* extensions wrote. Network objects are looked up by netId
// among the spawned objects (server first, then client); netId 0 or an unknown netId reads as null.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Mirror
{
    public static class Reader<T>
    {
        public static Func<NetworkReader, T> read;
    }

    public class NetworkReader
    {
        readonly ArraySegment<byte> buffer;
        int position;

        public NetworkReader(byte[] bytes) { buffer = new ArraySegment<byte>(bytes); }
        public NetworkReader(ArraySegment<byte> segment) { buffer = segment; }

        public int Position => position;
        public int Remaining => buffer.Count - position;

        public byte ReadByte() => Take(1)[0];

        public ArraySegment<byte> ReadBytesSegment(int count)
        {
            Check(count);
            var segment = new ArraySegment<byte>(buffer.Array, buffer.Offset + position, count);
            position += count;
            return segment;
        }

        internal ReadOnlySpan<byte> Take(int count) => ReadBytesSegment(count).AsSpan();

        void Check(int count)
        {
            if (count < 0 || position + count > buffer.Count)
                throw new EndOfStreamException($"the message ends before its {count} more bytes");
        }

        public T Read<T>()
        {
            Func<NetworkReader, T> read = Reader<T>.read;
            if (read != null) return read(this);
            Debug.LogError($"{typeof(T)} has no registered reader");
            return default;
        }

        public override string ToString() => $"NetworkReader pos={position} len={buffer.Count}";
    }

    public static class NetworkReaderExtensions
    {
        public static byte ReadByte(this NetworkReader reader) => reader.ReadByte();
        public static sbyte ReadSByte(this NetworkReader reader) => (sbyte)reader.ReadByte();
        public static char ReadChar(this NetworkReader reader) => (char)reader.ReadUShort();
        public static bool ReadBool(this NetworkReader reader) => reader.ReadByte() != 0;
        public static short ReadShort(this NetworkReader reader) => BinaryPrimitives.ReadInt16LittleEndian(reader.Take(2));
        public static ushort ReadUShort(this NetworkReader reader) => BinaryPrimitives.ReadUInt16LittleEndian(reader.Take(2));
        public static int ReadInt(this NetworkReader reader) => BinaryPrimitives.ReadInt32LittleEndian(reader.Take(4));
        public static uint ReadUInt(this NetworkReader reader) => BinaryPrimitives.ReadUInt32LittleEndian(reader.Take(4));
        public static long ReadLong(this NetworkReader reader) => BinaryPrimitives.ReadInt64LittleEndian(reader.Take(8));
        public static ulong ReadULong(this NetworkReader reader) => BinaryPrimitives.ReadUInt64LittleEndian(reader.Take(8));
        public static float ReadFloat(this NetworkReader reader) => BinaryPrimitives.ReadSingleLittleEndian(reader.Take(4));
        public static double ReadDouble(this NetworkReader reader) => BinaryPrimitives.ReadDoubleLittleEndian(reader.Take(8));

        public static decimal ReadDecimal(this NetworkReader reader) =>
            new decimal(new[] { reader.ReadInt(), reader.ReadInt(), reader.ReadInt(), reader.ReadInt() });

        static readonly UTF8Encoding encoding = new UTF8Encoding(false, true);

        /// <summary>
        /// Unlike Mirror, which throws when a string's byte count goes past its maximum string
        /// length, this stub reads any size the ushort prefix allows.
        /// </summary>
        public static string ReadString(this NetworkReader reader)
        {
            ushort size = reader.ReadUShort();
            if (size == 0) return null;
            int realSize = size - 1;
            return encoding.GetString(reader.Take(realSize));
        }

        public static byte[] ReadBytesAndSize(this NetworkReader reader)
        {
            uint count = reader.ReadUInt();
            return count == 0 ? null : reader.Take(checked((int)(count - 1u))).ToArray();
        }

        public static ArraySegment<byte> ReadBytesAndSizeSegment(this NetworkReader reader)
        {
            uint count = reader.ReadUInt();
            return count == 0 ? default : reader.ReadBytesSegment(checked((int)(count - 1u)));
        }

        public static Vector2 ReadVector2(this NetworkReader reader) => new Vector2(reader.ReadFloat(), reader.ReadFloat());
        public static Vector3 ReadVector3(this NetworkReader reader) => new Vector3(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Vector4 ReadVector4(this NetworkReader reader) => new Vector4(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Vector2Int ReadVector2Int(this NetworkReader reader) => new Vector2Int(reader.ReadInt(), reader.ReadInt());
        public static Vector3Int ReadVector3Int(this NetworkReader reader) => new Vector3Int(reader.ReadInt(), reader.ReadInt(), reader.ReadInt());
        public static Color ReadColor(this NetworkReader reader) => new Color(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Color32 ReadColor32(this NetworkReader reader) => new Color32(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
        public static Quaternion ReadQuaternion(this NetworkReader reader) => new Quaternion(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Rect ReadRect(this NetworkReader reader) => new Rect(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Plane ReadPlane(this NetworkReader reader) => new Plane { normal = reader.ReadVector3(), distance = reader.ReadFloat() };
        public static Ray ReadRay(this NetworkReader reader) => new Ray(reader.ReadVector3(), reader.ReadVector3());

        public static Matrix4x4 ReadMatrix4x4(this NetworkReader reader) => new Matrix4x4
        {
            m00 = reader.ReadFloat(), m01 = reader.ReadFloat(), m02 = reader.ReadFloat(), m03 = reader.ReadFloat(),
            m10 = reader.ReadFloat(), m11 = reader.ReadFloat(), m12 = reader.ReadFloat(), m13 = reader.ReadFloat(),
            m20 = reader.ReadFloat(), m21 = reader.ReadFloat(), m22 = reader.ReadFloat(), m23 = reader.ReadFloat(),
            m30 = reader.ReadFloat(), m31 = reader.ReadFloat(), m32 = reader.ReadFloat(), m33 = reader.ReadFloat(),
        };

        public static Guid ReadGuid(this NetworkReader reader) => new Guid(reader.Take(16));

        public static NetworkIdentity ReadNetworkIdentity(this NetworkReader reader) => NetworkIdentity.Find(reader.ReadUInt());

        public static NetworkBehaviour ReadNetworkBehaviour(this NetworkReader reader)
        {
            uint netId = reader.ReadUInt();
            if (netId == 0) return null;
            int componentIndex = reader.ReadByte();
            NetworkIdentity identity = NetworkIdentity.Find(netId);
            if (identity == null) return null;
            NetworkBehaviour[] behaviours = identity.NetworkBehaviours;
            return componentIndex < behaviours.Length ? behaviours[componentIndex] : null;
        }

        public static T ReadNetworkBehaviour<T>(this NetworkReader reader) where T : NetworkBehaviour => reader.ReadNetworkBehaviour() as T;

        public static NetworkBehaviour.NetworkBehaviourSyncVar ReadNetworkBehaviourSyncVar(this NetworkReader reader)
        {
            uint netId = reader.ReadUInt();
            int componentIndex = netId != 0 ? reader.ReadByte() : 0;
            return new NetworkBehaviour.NetworkBehaviourSyncVar(netId, componentIndex);
        }

        public static Transform ReadTransform(this NetworkReader reader)
        {
            NetworkIdentity identity = reader.ReadNetworkIdentity();
            return identity == null ? null : identity.transform;
        }

        public static GameObject ReadGameObject(this NetworkReader reader)
        {
            NetworkIdentity identity = reader.ReadNetworkIdentity();
            return identity == null ? null : identity.gameObject;
        }

        public static Uri ReadUri(this NetworkReader reader)
        {
            string uri = reader.ReadString();
            return string.IsNullOrEmpty(uri) ? null : new Uri(uri);
        }

        public static T[] ReadArray<T>(this NetworkReader reader)
        {
            int length = reader.ReadInt();
            if (length < 0) return null;
            var result = new T[length];
            for (int i = 0; i < length; i++) result[i] = reader.Read<T>();
            return result;
        }

        public static List<T> ReadList<T>(this NetworkReader reader)
        {
            int length = reader.ReadInt();
            if (length < 0) return null;
            var result = new List<T>(length);
            for (int i = 0; i < length; i++) result.Add(reader.Read<T>());
            return result;
        }
    }
}
