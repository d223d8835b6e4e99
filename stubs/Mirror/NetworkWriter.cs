// Stand-in for Mirror networking: NetworkWriter, the Writer<T> registry that Mirror.Generated.cs fills, and the
// Write* extensions. Little-endian binary: strings as a ushort (UTF-8 byte count + 1, 0 = null) then the bytes,
// byte arrays as a uint (count + 1, 0 = null), arrays and lists as an int count (-1 = null), Guid as 16 bytes,
// vectors as floats; NetworkIdentity/NetworkBehaviour/GameObject/Transform as the netId (0 = null), a behaviour
// also with its component index.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Mirror
{
    public static class Writer<T>
    {
        public static Action<NetworkWriter, T> write;
    }

    public class NetworkWriter
    {
        byte[] buffer = new byte[1500];
        int position;

        public int Position => position;

        void EnsureCapacity(int size)
        {
            if (buffer.Length < size) Array.Resize(ref buffer, Math.Max(size, buffer.Length * 2));
        }

        public ArraySegment<byte> ToArraySegment() => new ArraySegment<byte>(buffer, 0, position);

        public void WriteByte(byte value)
        {
            EnsureCapacity(position + 1);
            buffer[position++] = value;
        }

        public void WriteBytes(byte[] data, int offset, int count)
        {
            EnsureCapacity(position + count);
            Array.Copy(data, offset, buffer, position, count);
            position += count;
        }

        internal Span<byte> Take(int count)
        {
            EnsureCapacity(position + count);
            var span = new Span<byte>(buffer, position, count);
            position += count;
            return span;
        }

        public void Write<T>(T value)
        {
            Action<NetworkWriter, T> write = Writer<T>.write;
            if (write == null) Debug.LogError($"{typeof(T)} has no registered writer");
            else write(this, value);
        }
    }

    public static class NetworkWriterExtensions
    {
        public static void WriteByte(this NetworkWriter writer, byte value) => writer.WriteByte(value);
        public static void WriteSByte(this NetworkWriter writer, sbyte value) => writer.WriteByte((byte)value);
        public static void WriteChar(this NetworkWriter writer, char value) => writer.WriteUShort(value);
        public static void WriteBool(this NetworkWriter writer, bool value) => writer.WriteByte((byte)(value ? 1 : 0));
        public static void WriteUShort(this NetworkWriter writer, ushort value) => BinaryPrimitives.WriteUInt16LittleEndian(writer.Take(2), value);
        public static void WriteShort(this NetworkWriter writer, short value) => BinaryPrimitives.WriteInt16LittleEndian(writer.Take(2), value);
        public static void WriteUInt(this NetworkWriter writer, uint value) => BinaryPrimitives.WriteUInt32LittleEndian(writer.Take(4), value);
        public static void WriteInt(this NetworkWriter writer, int value) => BinaryPrimitives.WriteInt32LittleEndian(writer.Take(4), value);
        public static void WriteULong(this NetworkWriter writer, ulong value) => BinaryPrimitives.WriteUInt64LittleEndian(writer.Take(8), value);
        public static void WriteLong(this NetworkWriter writer, long value) => BinaryPrimitives.WriteInt64LittleEndian(writer.Take(8), value);
        public static void WriteFloat(this NetworkWriter writer, float value) => BinaryPrimitives.WriteSingleLittleEndian(writer.Take(4), value);
        public static void WriteDouble(this NetworkWriter writer, double value) => BinaryPrimitives.WriteDoubleLittleEndian(writer.Take(8), value);

        public static void WriteDecimal(this NetworkWriter writer, decimal value)
        {
            foreach (int part in decimal.GetBits(value)) writer.WriteInt(part);
        }

        /// <summary>
        /// Unlike Mirror, which throws when the UTF-8 byte count is over its maximum string length,
        /// this stub casts the size to ushort without a check: 65535 bytes give 65535 + 1 = 65536,
        /// which wraps to 0 and reads back as null.
        /// </summary>
        public static void WriteString(this NetworkWriter writer, string value)
        {
            if (value == null) { writer.WriteUShort(0); return; }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            writer.WriteUShort((ushort)(bytes.Length + 1));
            writer.WriteBytes(bytes, 0, bytes.Length);
        }

        public static void WriteBytesAndSize(this NetworkWriter writer, byte[] buffer)
        {
            if (buffer == null) { writer.WriteUInt(0u); return; }
            writer.WriteUInt((uint)buffer.Length + 1u);
            writer.WriteBytes(buffer, 0, buffer.Length);
        }

        public static void WriteBytesAndSizeSegment(this NetworkWriter writer, ArraySegment<byte> buffer)
        {
            if (buffer.Array == null) { writer.WriteUInt(0u); return; }
            writer.WriteUInt((uint)buffer.Count + 1u);
            writer.WriteBytes(buffer.Array, buffer.Offset, buffer.Count);
        }

        public static void WriteVector2(this NetworkWriter writer, Vector2 value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); }
        public static void WriteVector3(this NetworkWriter writer, Vector3 value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.z); }
        public static void WriteVector4(this NetworkWriter writer, Vector4 value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.z); writer.WriteFloat(value.w); }
        public static void WriteVector2Int(this NetworkWriter writer, Vector2Int value) { writer.WriteInt(value.x); writer.WriteInt(value.y); }
        public static void WriteVector3Int(this NetworkWriter writer, Vector3Int value) { writer.WriteInt(value.x); writer.WriteInt(value.y); writer.WriteInt(value.z); }
        public static void WriteColor(this NetworkWriter writer, Color value) { writer.WriteFloat(value.r); writer.WriteFloat(value.g); writer.WriteFloat(value.b); writer.WriteFloat(value.a); }
        public static void WriteColor32(this NetworkWriter writer, Color32 value) { writer.WriteByte(value.r); writer.WriteByte(value.g); writer.WriteByte(value.b); writer.WriteByte(value.a); }
        public static void WriteQuaternion(this NetworkWriter writer, Quaternion value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.z); writer.WriteFloat(value.w); }
        public static void WriteRect(this NetworkWriter writer, Rect value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.width); writer.WriteFloat(value.height); }
        public static void WritePlane(this NetworkWriter writer, Plane value) { writer.WriteVector3(value.normal); writer.WriteFloat(value.distance); }
        public static void WriteRay(this NetworkWriter writer, Ray value) { writer.WriteVector3(value.origin); writer.WriteVector3(value.direction); }

        public static void WriteMatrix4x4(this NetworkWriter writer, Matrix4x4 value)
        {
            foreach (float f in new[] { value.m00, value.m01, value.m02, value.m03, value.m10, value.m11, value.m12, value.m13,
                                        value.m20, value.m21, value.m22, value.m23, value.m30, value.m31, value.m32, value.m33 })
                writer.WriteFloat(f);
        }

        public static void WriteGuid(this NetworkWriter writer, Guid value)
        {
            byte[] bytes = value.ToByteArray();
            writer.WriteBytes(bytes, 0, bytes.Length);
        }

        public static void WriteNetworkIdentity(this NetworkWriter writer, NetworkIdentity value) => writer.WriteUInt(value == null ? 0 : value.netId);

        public static void WriteNetworkBehaviour(this NetworkWriter writer, NetworkBehaviour value)
        {
            uint netId = value == null ? 0 : value.netId;
            writer.WriteUInt(netId);
            if (netId != 0) writer.WriteByte((byte)value.ComponentIndex);
        }

        public static void WriteTransform(this NetworkWriter writer, Transform value) => writer.WriteGameObject(value == null ? null : value.gameObject);

        public static void WriteGameObject(this NetworkWriter writer, GameObject value)
        {
            if (value == null) { writer.WriteUInt(0); return; }
            NetworkIdentity identity = value.GetComponent<NetworkIdentity>();
            writer.WriteUInt(identity == null ? 0 : identity.netId);
        }

        public static void WriteUri(this NetworkWriter writer, Uri uri) => writer.WriteString(uri?.ToString());

        public static void WriteArray<T>(this NetworkWriter writer, T[] array)
        {
            if (array == null) { writer.WriteInt(-1); return; }
            writer.WriteInt(array.Length);
            foreach (T item in array) writer.Write(item);
        }

        public static void WriteList<T>(this NetworkWriter writer, List<T> list)
        {
            if (list == null) { writer.WriteInt(-1); return; }
            writer.WriteInt(list.Count);
            foreach (T item in list) writer.Write(item);
        }
    }
}
