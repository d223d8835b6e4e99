/*
 * Converts the networking library's message structs and the game's own data types to and from the
 * byte stream of a NetworkWriter and NetworkReader, with one static write method and one static
 * read method per type. Each writer emits its fields in a fixed order, and its paired reader
 * consumes them in exactly that order, so the two halves of a pair must always change together.
 * Reference types are preceded by a bool presence flag, and enums travel as their numeric value.
 * InitReadWriters runs before the first scene loads and stores every method in the static
 * Writer<T>.write and Reader<T>.read slots, where the library's generic serialization finds them
 * by type.
 */
using System;
using UnityEngine;

namespace Mirror
{
    /// <summary>
    /// The class keeps no state of its own. The only state it touches is the set of static delegate
    /// slots filled in InitReadWriters, and a type that is not assigned there has no codec that
    /// generic Read&lt;T&gt;/Write&lt;T&gt; lookups can find.
    /// </summary>
    public static class GeneratedNetworkCode {
        // ReadyMessage Read/Write
        public static ReadyMessage _Read_Mirror_ReadyMessage(NetworkReader reader)
        {
            // Ready, NotReady and AddPlayer messages have no fields. Reading consumes no bytes,
            // and the empty object initializer returns a default instance, so only the message's
            // type carries any meaning.
            return new ReadyMessage
            {
            };
        }
        
        /// <summary>
        /// The empty body matches the reader, which reads nothing, so this message adds zero bytes
        /// of its own to the writer.
        /// </summary>
        public static void _Write_Mirror_ReadyMessage(NetworkWriter writer, ReadyMessage value)
        {
        }
        // NotReadyMessage Read/Write
        public static NotReadyMessage _Read_Mirror_NotReadyMessage(NetworkReader reader)
        {
            // Like ReadyMessage, nothing is consumed from the reader; adding a field here also
            // needs the matching write in _Write_Mirror_NotReadyMessage.
            return new NotReadyMessage
            {
            };
        }
        
        /// <summary>
        /// Writes nothing, keeping in step with the field-less reader above.
        /// </summary>
        public static void _Write_Mirror_NotReadyMessage(NetworkWriter writer, NotReadyMessage value)
        {
        }
        // AddPlayerMessage Read/Write
        public static AddPlayerMessage _Read_Mirror_AddPlayerMessage(NetworkReader reader)
        {
            // No fields are read; if fields are added later, this initializer and
            // _Write_Mirror_AddPlayerMessage must list them in the same order.
            return new AddPlayerMessage
            {
            };
        }
        
        /// <summary>
        /// Empty body paired with the empty reader above.
        /// </summary>
        public static void _Write_Mirror_AddPlayerMessage(NetworkWriter writer, AddPlayerMessage value)
        {
        }
        // SceneMessage Read/Write
        public static SceneMessage _Read_Mirror_SceneMessage(NetworkReader reader)
        {
            // Object-initializer members are evaluated in the order written, so the wire layout is
            // the sceneName string, then the operation byte, then the customHandling bool.
            // _Write_Mirror_SceneMessage uses the same sequence, and reordering either side alone
            // shifts every later field.
            return new SceneMessage
            {
                sceneName = reader.ReadString(),
                sceneOperation = _Read_Mirror_SceneOperation(reader),
                customHandling = reader.ReadBool(),
            };
        }
        
        public static SceneOperation _Read_Mirror_SceneOperation(NetworkReader reader)
        {
            // The operation travels as one byte, and the cast back to SceneOperation does no range
            // check. A byte such as 200 with no named member still becomes a SceneOperation value
            // rather than raising an error.
            return (SceneOperation)reader.ReadByte();
        }
        
        /// <summary>
        /// Writes the three SceneMessage fields in the order _Read_Mirror_SceneMessage reads them:
        /// string, byte operation, bool.
        /// </summary>
        public static void _Write_Mirror_SceneMessage(NetworkWriter writer, SceneMessage value)
        {
            writer.WriteString(value.sceneName);
            // Goes through the byte-sized writer, so this enum takes one byte, unlike the game
            // enums further down, which go through WriteInt.
            _Write_Mirror_SceneOperation(writer, value.sceneOperation);
            writer.WriteBool(value.customHandling);
        }
        
        public static void _Write_Mirror_SceneOperation(NetworkWriter writer, SceneOperation value)
        {
            // The explicit cast is unchecked by default. If a SceneOperation value ever exceeded
            // 255, only its low eight bits would be sent, so 256 would arrive as 0.
            writer.WriteByte((byte)value);
        }
        // CommandMessage Read/Write
        public static CommandMessage _Read_Mirror_CommandMessage(NetworkReader reader)
        {
            // The layout is netId as uint, componentIndex and functionHash as int, and then the
            // payload as a length-prefixed byte segment. The length prefix tells the reader how
            // many payload bytes to take.
            return new CommandMessage
            {
                netId = reader.ReadUInt(),
                componentIndex = reader.ReadInt(),
                functionHash = reader.ReadInt(),
                payload = reader.ReadBytesAndSizeSegment(),
            };
        }
        
        /// <summary>
        /// Must stay in step with _Read_Mirror_CommandMessage. Both middle fields are ints, so
        /// swapping componentIndex and functionHash on one side only would give no error, just
        /// swapped values.
        /// </summary>
        public static void _Write_Mirror_CommandMessage(NetworkWriter writer, CommandMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteInt(value.componentIndex);
            writer.WriteInt(value.functionHash);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        // RpcMessage Read/Write
        public static RpcMessage _Read_Mirror_RpcMessage(NetworkReader reader)
        {
            // RpcMessage uses the same field order and types as CommandMessage, so the bytes of
            // one cannot be told apart from the other by their content alone.
            return new RpcMessage
            {
                netId = reader.ReadUInt(),
                componentIndex = reader.ReadInt(),
                functionHash = reader.ReadInt(),
                payload = reader.ReadBytesAndSizeSegment(),
            };
        }
        
        /// <summary>
        /// Same four writes, in the same order, as the CommandMessage writer; the payload segment
        /// is written last with its length.
        /// </summary>
        public static void _Write_Mirror_RpcMessage(NetworkWriter writer, RpcMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteInt(value.componentIndex);
            writer.WriteInt(value.functionHash);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        // SpawnMessage Read/Write
        public static SpawnMessage _Read_Mirror_SpawnMessage(NetworkReader reader)
        {
            // Reads nine values in this order: netId, the isLocalPlayer and isOwner bools, sceneId
            // as ulong, assetId as Guid, position, rotation, scale, and finally the
            // length-prefixed payload.
            return new SpawnMessage
            {
                netId = reader.ReadUInt(),
                isLocalPlayer = reader.ReadBool(),
                isOwner = reader.ReadBool(),
                sceneId = reader.ReadULong(),
                assetId = reader.ReadGuid(),
                position = reader.ReadVector3(),
                rotation = reader.ReadQuaternion(),
                scale = reader.ReadVector3(),
                payload = reader.ReadBytesAndSizeSegment(),
            };
        }
        
        /// <summary>
        /// Mirrors _Read_Mirror_SpawnMessage field for field. A new field has to be inserted at the
        /// same position in both methods, or every value after it is read from the wrong bytes.
        /// </summary>
        public static void _Write_Mirror_SpawnMessage(NetworkWriter writer, SpawnMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteBool(value.isLocalPlayer);
            writer.WriteBool(value.isOwner);
            writer.WriteULong(value.sceneId);
            writer.WriteGuid(value.assetId);
            writer.WriteVector3(value.position);
            writer.WriteQuaternion(value.rotation);
            writer.WriteVector3(value.scale);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        // ObjectSpawnStartedMessage Read/Write
        public static ObjectSpawnStartedMessage _Read_Mirror_ObjectSpawnStartedMessage(NetworkReader reader)
        {
            // The spawn-started and spawn-finished messages carry no fields; only their type
            // distinguishes them.
            return new ObjectSpawnStartedMessage
            {
            };
        }
        
        /// <summary>
        /// Empty writer paired with the empty reader above.
        /// </summary>
        public static void _Write_Mirror_ObjectSpawnStartedMessage(NetworkWriter writer, ObjectSpawnStartedMessage value)
        {
        }
        // ObjectSpawnFinishedMessage Read/Write
        public static ObjectSpawnFinishedMessage _Read_Mirror_ObjectSpawnFinishedMessage(NetworkReader reader)
        {
            // Consumes nothing from the reader, as its writer writes nothing.
            return new ObjectSpawnFinishedMessage
            {
            };
        }
        
        /// <summary>
        /// Empty body, matching the reader.
        /// </summary>
        public static void _Write_Mirror_ObjectSpawnFinishedMessage(NetworkWriter writer, ObjectSpawnFinishedMessage value)
        {
        }
        // ObjectDestroyMessage Read/Write
        public static ObjectDestroyMessage _Read_Mirror_ObjectDestroyMessage(NetworkReader reader)
        {
            // A destroy message is just one uint netId.
            return new ObjectDestroyMessage
            {
                netId = reader.ReadUInt(),
            };
        }
        
        /// <summary>
        /// Writes the single netId read back by _Read_Mirror_ObjectDestroyMessage.
        /// </summary>
        public static void _Write_Mirror_ObjectDestroyMessage(NetworkWriter writer, ObjectDestroyMessage value)
        {
            writer.WriteUInt(value.netId);
        }
        // ObjectHideMessage Read/Write
        public static ObjectHideMessage _Read_Mirror_ObjectHideMessage(NetworkReader reader)
        {
            // A hide message has the same one-uint layout as a destroy message.
            return new ObjectHideMessage
            {
                netId = reader.ReadUInt(),
            };
        }
        
        /// <summary>
        /// Single netId, matching the reader.
        /// </summary>
        public static void _Write_Mirror_ObjectHideMessage(NetworkWriter writer, ObjectHideMessage value)
        {
            writer.WriteUInt(value.netId);
        }
        // EntityStateMessage Read/Write
        public static EntityStateMessage _Read_Mirror_EntityStateMessage(NetworkReader reader)
        {
            // Reads the netId first and then a length-prefixed payload; this method does not
            // interpret the payload bytes.
            return new EntityStateMessage
            {
                netId = reader.ReadUInt(),
                payload = reader.ReadBytesAndSizeSegment(),
            };
        }
        
        /// <summary>
        /// Writes netId and then payload, the order _Read_Mirror_EntityStateMessage expects.
        /// </summary>
        public static void _Write_Mirror_EntityStateMessage(NetworkWriter writer, EntityStateMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        // NetworkPingMessage Read/Write
        public static NetworkPingMessage _Read_Mirror_NetworkPingMessage(NetworkReader reader)
        {
            // A ping carries one double, clientTime.
            return new NetworkPingMessage
            {
                clientTime = reader.ReadDouble(),
            };
        }
        
        public static void _Write_Mirror_NetworkPingMessage(NetworkWriter writer, NetworkPingMessage value)
        {
            // Writes the single double read by _Read_Mirror_NetworkPingMessage.
            writer.WriteDouble(value.clientTime);
        }
        // NetworkPongMessage Read/Write
        public static NetworkPongMessage _Read_Mirror_NetworkPongMessage(NetworkReader reader)
        {
            // A pong carries two doubles, clientTime first and serverTime second. Since both are
            // doubles, swapping them on one side would go unnoticed.
            return new NetworkPongMessage
            {
                clientTime = reader.ReadDouble(),
                serverTime = reader.ReadDouble(),
            };
        }
        
        public static void _Write_Mirror_NetworkPongMessage(NetworkWriter writer, NetworkPongMessage value)
        {
            // Order matches the reader: clientTime, then serverTime.
            writer.WriteDouble(value.clientTime);
            writer.WriteDouble(value.serverTime);
        }
        // ItemData Read/Write
        public static global::ItemData _Read_ItemData(NetworkReader reader)
        {
            // The leading bool is the presence flag written by _Write_ItemData. False means the
            // sender had null, and the method returns null after consuming only that one bool.
            // True means the itemCodes array follows, then the itemIdentities array.
            if (!reader.ReadBool()) {
                // null
                return null;
            }
            // object is not null, read it
            return new global::ItemData
            {
                // Initializer order is wire order: itemCodes is read before itemIdentities,
                // exactly as _Write_ItemData writes them.
                itemCodes = _Read_System_String3B_5D_(reader),
                itemIdentities = _Read_Mirror_NetworkIdentity5B_5D_(reader),
            };
        }
        
        public static string[] _Read_System_String3B_5D_(NetworkReader reader)
        {
            // ReadArray resolves each element through the reader registered for string, so it
            // depends on InitReadWriters having filled Reader<string>.read.
            return reader.ReadArray<string>();
        }
        
        public static Mirror.NetworkIdentity[] _Read_Mirror_NetworkIdentity5B_5D_(NetworkReader reader)
        {
            // Each element is decoded by the NetworkIdentity reader that InitReadWriters registers
            // as ReadNetworkIdentity.
            return reader.ReadArray<Mirror.NetworkIdentity>();
        }
        
        public static void _Write_ItemData(NetworkWriter writer, global::ItemData value)
        {
            // A plain == null test: a null ItemData writes only the false flag, so its reader
            // returns null without touching the arrays.
            if (value == null)
            {
                writer.WriteBool(false);
            }
            else
            {
                writer.WriteBool(true);
                // The two arrays are written in the order the reader consumes them; each array
                // writer handles its own elements.
                _Write_System_String3B_5D_(writer, value.itemCodes);
                _Write_Mirror_NetworkIdentity5B_5D_(writer, value.itemIdentities);
            }
        }
        
        public static void _Write_System_String3B_5D_(NetworkWriter writer, string[] value)
        {
            // Elements are written through the writer registered for string in InitReadWriters.
            writer.WriteArray(value);
        }
        
        public static void _Write_Mirror_NetworkIdentity5B_5D_(NetworkWriter writer, Mirror.NetworkIdentity[] value)
        {
            // Elements go through the NetworkIdentity writer registered in InitReadWriters.
            writer.WriteArray(value);
        }
        
        public static void _Write_UnityEngine_ForceMode(NetworkWriter writer, UnityEngine.ForceMode value)
        {
            // ForceMode goes through WriteInt, not the single byte used for SceneOperation, and
            // _Read_UnityEngine_ForceMode casts the int back without a range check.
            writer.WriteInt((int)value);
        }
        
        public static UnityEngine.ForceMode _Read_UnityEngine_ForceMode(NetworkReader reader)
        {
            // Any int read here becomes a ForceMode, even one with no named member.
            return (UnityEngine.ForceMode)reader.ReadInt();
        }
        
        public static void _Write_EnchantmentType(NetworkWriter writer, global::EnchantmentType value)
        {
            // EnchantmentType travels as its int value; the same pattern covers
            // RefinedMaterialType and Customer.CustomerState below.
            writer.WriteInt((int)value);
        }
        
        public static global::EnchantmentType _Read_EnchantmentType(NetworkReader reader)
        {
            // An unchecked cast from int, so an out-of-range number yields an unnamed enum value
            // rather than an error.
            return (global::EnchantmentType)reader.ReadInt();
        }
        
        public static void _Write_RefinedMaterialType(NetworkWriter writer, global::RefinedMaterialType value)
        {
            // Written as int, read back by _Read_RefinedMaterialType.
            writer.WriteInt((int)value);
        }
        
        public static global::RefinedMaterialType _Read_RefinedMaterialType(NetworkReader reader)
        {
            // Reverse of the writer above: int to enum, with no validation.
            return (global::RefinedMaterialType)reader.ReadInt();
        }
        
        public static void _Write_Customer_CustomerState(NetworkWriter writer, global::Customer.CustomerState value)
        {
            // The nested Customer.CustomerState enum is sent as its int value.
            writer.WriteInt((int)value);
        }
        
        public static global::Customer.CustomerState _Read_Customer_CustomerState(NetworkReader reader)
        {
            // Casts the int back to the nested enum type without checking it.
            return (global::Customer.CustomerState)reader.ReadInt();
        }
        
        // Order Read/Write
        public static void _Write_Order(NetworkWriter writer, global::Order value)
        {
            // Casting to object skips Unity's overloaded == for UnityEngine.Object, under which a
            // destroyed object compares equal to null. Here only a true null reference writes
            // false; a destroyed but still referenced Order has its fields written.
            if ((object)value == null)
            {
                writer.WriteBool(false);
            }
            else
            {
                writer.WriteBool(true);
                // The base Order layout is GivenTime float, KeyOrder bool, orderNumber int,
                // customerName string, ProcedurallyGenerated bool, three Valid* enums as ints, and
                // targetSize as Vector2. CustomOrder and GenericOrder repeat this tail after their
                // own fields.
                writer.WriteFloat(value.GivenTime);
                writer.WriteBool(value.KeyOrder);
                writer.WriteInt(value.orderNumber);
                writer.WriteString(value.customerName);
                writer.WriteBool(value.ProcedurallyGenerated);
                // The three Valid* values are written as components, materials, enchantments, the
                // same order _Read_Order uses.
                _Write_ValidComponents(writer, value.allowedComponents);
                _Write_ValidMaterials(writer, value.allowedMaterials);
                _Write_ValidEnchantments(writer, value.allowedEnchantments);
                writer.WriteVector2(value.targetSize);
            }
        }
        
        public static void _Write_ValidComponents(NetworkWriter writer, global::ValidComponents value)
        {
            // The int cast sends whatever number the variable holds, including combined or
            // undefined values, and the reader restores it unchanged.
            writer.WriteInt((int)value);
        }
        
        public static void _Write_ValidMaterials(NetworkWriter writer, global::ValidMaterials value)
        {
            // Same int encoding as ValidComponents.
            writer.WriteInt((int)value);
        }
        
        public static void _Write_ValidEnchantments(NetworkWriter writer, global::ValidEnchantments value)
        {
            // Same int encoding as the other Valid* types.
            writer.WriteInt((int)value);
        }
        
        public static global::Order _Read_Order(NetworkReader reader)
        {
            // A false flag returns null after one bool. Otherwise the Order is created with
            // ScriptableObject.CreateInstance, since Order is a ScriptableObject and Unity expects
            // those to be made that way rather than with new.
            if (!reader.ReadBool()) {
                // null
                return null;
            }
            // object is not null, read it
            global::Order order = UnityEngine.ScriptableObject.CreateInstance<global::Order>();
            // Each assignment consumes the next value in _Write_Order's order. Because the
            // statements run top to bottom, moving one line changes which bytes land in which
            // property.
            order.GivenTime = reader.ReadFloat();
            order.KeyOrder = reader.ReadBool();
            order.orderNumber = reader.ReadInt();
            order.customerName = reader.ReadString();
            order.ProcedurallyGenerated = reader.ReadBool();
            // The Valid* enums are read as components, materials, enchantments, matching the
            // writer.
            order.allowedComponents = _Read_ValidComponents(reader);
            order.allowedMaterials = _Read_ValidMaterials(reader);
            order.allowedEnchantments = _Read_ValidEnchantments(reader);
            // targetSize is the last field of the base layout; CustomOrder and GenericOrder also
            // end with it.
            order.targetSize = reader.ReadVector2();
            return order;
        }
        
        public static global::ValidComponents _Read_ValidComponents(NetworkReader reader)
        {
            // Unchecked cast from int; out-of-range numbers pass through.
            return (global::ValidComponents)reader.ReadInt();
        }
        
        public static global::ValidMaterials _Read_ValidMaterials(NetworkReader reader)
        {
            // Same int-to-enum cast as ValidComponents.
            return (global::ValidMaterials)reader.ReadInt();
        }
        
        public static global::ValidEnchantments _Read_ValidEnchantments(NetworkReader reader)
        {
            // Same int-to-enum cast as the other Valid* readers.
            return (global::ValidEnchantments)reader.ReadInt();
        }
        
        // PlayerStats Read/Write
        public static void _Write_PlayerStats(NetworkWriter writer, global::PlayerStats value)
        {
            // PlayerStats writes its flag and then ten statistics, each with its own flag. With
            // all ten present, that is one bool plus ten groups of bool, ID string and two floats.
            // A null PlayerStats is a single false.
            if (value == null)
            {
                writer.WriteBool(false);
            }
            else
            {
                writer.WriteBool(true);
                // These ten writes must follow the order of the ten initializer lines in
                // _Read_PlayerStats. Every statistic has the same shape, so a mismatch would not
                // fail; values would land in the wrong fields.
                _Write_PlayerStats_PlayerStatistic(writer, value.OrdersCompleted);
                _Write_PlayerStats_PlayerStatistic(writer, value.OrdersManaged);
                _Write_PlayerStats_PlayerStatistic(writer, value.ComponentsCrafted);
                _Write_PlayerStats_PlayerStatistic(writer, value.ComponentsConnected);
                _Write_PlayerStats_PlayerStatistic(writer, value.ComponentsDisconnected);
                _Write_PlayerStats_PlayerStatistic(writer, value.RawMaterialsGathered);
                _Write_PlayerStats_PlayerStatistic(writer, value.MaterialsRefined);
                _Write_PlayerStats_PlayerStatistic(writer, value.Throws);
                _Write_PlayerStats_PlayerStatistic(writer, value.Faints);
                _Write_PlayerStats_PlayerStatistic(writer, value.TotalStarsEarned);
            }
        }
        
        public static void _Write_PlayerStats_PlayerStatistic(NetworkWriter writer, global::PlayerStats.PlayerStatistic value)
        {
            // A null statistic writes only false; its reader then returns null and moves on to the
            // next one.
            if (value == null)
            {
                writer.WriteBool(false);
            }
            else
            {
                writer.WriteBool(true);
                // A statistic's layout is the ID string, then value, then startValue.
                writer.WriteString(value.ID);
                writer.WriteFloat(value.value);
                writer.WriteFloat(value.startValue);
            }
        }
        
        public static global::PlayerStats _Read_PlayerStats(NetworkReader reader)
        {
            // Returns null after one bool when the sender had null; otherwise ten statistics
            // follow.
            if (!reader.ReadBool()) {
                // null
                return null;
            }
            // object is not null, read it
            return new global::PlayerStats
            {
                // Initializer members are evaluated top to bottom, so each call consumes the next
                // statistic on the wire. Reordering these lines silently reassigns statistics to
                // different fields.
                OrdersCompleted = _Read_PlayerStats_PlayerStatistic(reader),
                OrdersManaged = _Read_PlayerStats_PlayerStatistic(reader),
                ComponentsCrafted = _Read_PlayerStats_PlayerStatistic(reader),
                ComponentsConnected = _Read_PlayerStats_PlayerStatistic(reader),
                ComponentsDisconnected = _Read_PlayerStats_PlayerStatistic(reader),
                RawMaterialsGathered = _Read_PlayerStats_PlayerStatistic(reader),
                MaterialsRefined = _Read_PlayerStats_PlayerStatistic(reader),
                Throws = _Read_PlayerStats_PlayerStatistic(reader),
                Faints = _Read_PlayerStats_PlayerStatistic(reader),
                TotalStarsEarned = _Read_PlayerStats_PlayerStatistic(reader),
            };
        }
        
        
        
        public static global::PlayerStats.PlayerStatistic _Read_PlayerStats_PlayerStatistic(NetworkReader reader)
        {
            // Per-statistic presence flag: false consumes one bool and yields null, so a
            // PlayerStats can hold null entries.
            if (!reader.ReadBool()) {
                // null
                return null;
            }
            // object is not null, read it
            return new global::PlayerStats.PlayerStatistic
            {
                // Reads ID, value, startValue in the writer's order.
                ID = reader.ReadString(),
                value = reader.ReadFloat(),
                startValue = reader.ReadFloat(),
            };
        }
        
        // OrderData Read/Write
        public static void _Write_OrderData(NetworkWriter writer, global::OrderData value)
        {
            // OrderData writes its flag, keyOrder, then three nested orders, each with its own
            // presence flag. For example, with only genericOrder set, the stream holds true,
            // keyOrder, false, false, true plus the generic fields, and then referenceItem,
            // orderType, size and customerName.
            if (value == null)
            {
                writer.WriteBool(false);
            }
            else
            {
                writer.WriteBool(true);
                writer.WriteBool(value.keyOrder);
                // Each nested order writer writes its own flag, so any combination of the three
                // being null can be sent.
                _Write_Order(writer, value.baseOrder);
                _Write_CustomOrder(writer, value.customOrder);
                _Write_GenericOrder(writer, value.genericOrder);
                // The GameObject uses the library's WriteGameObject encoding, paired with
                // ReadGameObject in _Read_OrderData.
                writer.WriteGameObject(value.referenceItem);
                // orderType travels as an int through _Write_OrderType.
                _Write_OrderType(writer, value.orderType);
                writer.WriteInt(value.size);
                writer.WriteString(value.customerName);
            }
        }
        
        public static void _Write_CustomOrder(NetworkWriter writer, global::CustomOrder value)
        {
            // Same object-cast null test as _Write_Order, so a destroyed CustomOrder that is still
            // referenced is still written.
            if ((object)value == null)
            {
                writer.WriteBool(false);
            }
            else
            {
                writer.WriteBool(true);
                // CustomOrder puts referencePrefab first and then the base Order fields in
                // _Write_Order's order; _Read_CustomOrder must read the prefab first.
                writer.WriteGameObject(value.referencePrefab);
                writer.WriteFloat(value.GivenTime);
                writer.WriteBool(value.KeyOrder);
                writer.WriteInt(value.orderNumber);
                writer.WriteString(value.customerName);
                writer.WriteBool(value.ProcedurallyGenerated);
                _Write_ValidComponents(writer, value.allowedComponents);
                _Write_ValidMaterials(writer, value.allowedMaterials);
                _Write_ValidEnchantments(writer, value.allowedEnchantments);
                writer.WriteVector2(value.targetSize);
            }
        }
        
        public static void _Write_GenericOrder(NetworkWriter writer, global::GenericOrder value)
        {
            // Same object-cast null test as the other ScriptableObject-based orders.
            if ((object)value == null)
            {
                writer.WriteBool(false);
            }
            else
            {
                writer.WriteBool(true);
                // GenericOrder's four own fields (TargetRequirements, AutoRequirementSize,
                // TargetRequirementSize, requirements) come before the shared base Order fields.
                writer.WriteVector2(value.TargetRequirements);
                writer.WriteBool(value.AutoRequirementSize);
                writer.WriteVector2(value.TargetRequirementSize);
                // The requirements object is nested with its own presence flag, written by
                // _Write_GenericRequirements.
                _Write_GenericRequirements(writer, value.requirements);
                writer.WriteFloat(value.GivenTime);
                writer.WriteBool(value.KeyOrder);
                writer.WriteInt(value.orderNumber);
                writer.WriteString(value.customerName);
                writer.WriteBool(value.ProcedurallyGenerated);
                _Write_ValidComponents(writer, value.allowedComponents);
                _Write_ValidMaterials(writer, value.allowedMaterials);
                _Write_ValidEnchantments(writer, value.allowedEnchantments);
                writer.WriteVector2(value.targetSize);
            }
        }
        
        public static void _Write_GenericRequirements(NetworkWriter writer, global::GenericRequirements value)
        {
            // A plain == null test; a null GenericRequirements writes only false.
            if (value == null)
            {
                writer.WriteBool(false);
            }
            else
            {
                writer.WriteBool(true);
                // size is written before the list, and nothing here ties it to the number of list
                // entries; both values travel as they are.
                writer.WriteInt(value.size);
                _Write_System_Collections_Generic_List_GenericRequirements_GenericRequirement_(writer, value.componentRequirements);
            }
        }
        
        public static void _Write_System_Collections_Generic_List_GenericRequirements_GenericRequirement_(NetworkWriter writer, System.Collections.Generic.List<global::GenericRequirements.GenericRequirement> value)
        {
            // WriteList writes each element through the writer registered for GenericRequirement,
            // which is _Write_GenericRequirements_GenericRequirement, so each element carries its
            // own presence flag.
            writer.WriteList(value);
        }
        
        public static void _Write_GenericRequirements_GenericRequirement(NetworkWriter writer, global::GenericRequirements.GenericRequirement value)
        {
            // A null element writes only false, and its reader returns null in the same list slot.
            if (value == null)
            {
                writer.WriteBool(false);
            }
            else
            {
                writer.WriteBool(true);
                // Each Specific bool comes before its type enum. The enum is written even when its
                // bool is false, so a non-null element always has the same seven values: amount,
                // then three bool/enum pairs.
                writer.WriteInt(value.amount);
                writer.WriteBool(value.MaterialSpecific);
                _Write_RefinedMaterialType(writer, value.materialtype);
                writer.WriteBool(value.ComponentSpecific);
                _Write_ComponentType(writer, value.componentType);
                writer.WriteBool(value.EnchantmentSpecific);
                _Write_EnchantmentType(writer, value.enchantmentType);
            }
        }
        
        public static void _Write_ComponentType(NetworkWriter writer, global::ComponentType value)
        {
            // ComponentType travels as its int value.
            writer.WriteInt((int)value);
        }
        
        public static void _Write_OrderType(NetworkWriter writer, global::OrderType value)
        {
            // OrderType travels as its int value.
            writer.WriteInt((int)value);
        }
        
        public static global::OrderData _Read_OrderData(NetworkReader reader)
        {
            // A false flag returns null after one bool; otherwise the fields follow in
            // _Write_OrderData's order.
            if (!reader.ReadBool()) {
                // null
                return null;
            }
            // object is not null, read it
            return new global::OrderData
            {
                // Initializer order is wire order. baseOrder, customOrder and genericOrder each
                // call a reader that checks its own flag first, so a null nested order consumes
                // one bool.
                keyOrder = reader.ReadBool(),
                baseOrder = _Read_Order(reader),
                customOrder = _Read_CustomOrder(reader),
                genericOrder = _Read_GenericOrder(reader),
                referenceItem = reader.ReadGameObject(),
                orderType = _Read_OrderType(reader),
                size = reader.ReadInt(),
                customerName = reader.ReadString(),
            };
        }
        
        public static global::CustomOrder _Read_CustomOrder(NetworkReader reader)
        {
            // A false flag returns null. Otherwise a CustomOrder is created with
            // ScriptableObject.CreateInstance, like the base Order.
            if (!reader.ReadBool()) {
                // null
                return null;
            }
            // object is not null, read it
            global::CustomOrder order = UnityEngine.ScriptableObject.CreateInstance<global::CustomOrder>();
            // referencePrefab is read first because _Write_CustomOrder writes it before the base
            // fields.
            order.referencePrefab = reader.ReadGameObject();
            order.GivenTime = reader.ReadFloat();
            order.KeyOrder = reader.ReadBool();
            order.orderNumber = reader.ReadInt();
            order.customerName = reader.ReadString();
            order.ProcedurallyGenerated = reader.ReadBool();
            // From here the reads repeat the base Order tail exactly as _Read_Order does.
            order.allowedComponents = _Read_ValidComponents(reader);
            order.allowedMaterials = _Read_ValidMaterials(reader);
            order.allowedEnchantments = _Read_ValidEnchantments(reader);
            order.targetSize = reader.ReadVector2();
            return order;
        }
        
        public static global::GenericOrder _Read_GenericOrder(NetworkReader reader)
        {
            // A false flag returns null. Otherwise a GenericOrder is created with CreateInstance,
            // and its fields are filled in writer order.
            if (!reader.ReadBool()) {
                // null
                return null;
            }
            // object is not null, read it
            global::GenericOrder order = UnityEngine.ScriptableObject.CreateInstance<global::GenericOrder>();
            // GenericOrder's own fields come first, matching _Write_GenericOrder.
            order.TargetRequirements = reader.ReadVector2();
            order.AutoRequirementSize = reader.ReadBool();
            order.TargetRequirementSize = reader.ReadVector2();
            // Reads the nested requirements, which has its own flag, before the base Order fields.
            order.requirements = _Read_GenericRequirements(reader);
            order.GivenTime = reader.ReadFloat();
            order.KeyOrder = reader.ReadBool();
            order.orderNumber = reader.ReadInt();
            order.customerName = reader.ReadString();
            order.ProcedurallyGenerated = reader.ReadBool();
            // The base Valid* enums follow ProcedurallyGenerated, as in every order layout in this
            // class.
            order.allowedComponents = _Read_ValidComponents(reader);
            order.allowedMaterials = _Read_ValidMaterials(reader);
            order.allowedEnchantments = _Read_ValidEnchantments(reader);
            order.targetSize = reader.ReadVector2();
            return order;
        }
        
        public static global::GenericRequirements _Read_GenericRequirements(NetworkReader reader)
        {
            // Returns null after one bool if the sender had null.
            if (!reader.ReadBool()) {
                // null
                return null;
            }
            // object is not null, read it
            return new global::GenericRequirements
            {
                // size is read before the list, matching the writer's order.
                size = reader.ReadInt(),
                componentRequirements = _Read_System_Collections_Generic_List_GenericRequirements_GenericRequirement_(reader),
            };
        }
        
        public static System.Collections.Generic.List<global::GenericRequirements.GenericRequirement> _Read_System_Collections_Generic_List_GenericRequirements_GenericRequirement_(NetworkReader reader)
        {
            // ReadList decodes each element with the reader registered for GenericRequirement,
            // which is _Read_GenericRequirements_GenericRequirement.
            return reader.ReadList<global::GenericRequirements.GenericRequirement>();
        }
        
        public static global::GenericRequirements.GenericRequirement _Read_GenericRequirements_GenericRequirement(NetworkReader reader)
        {
            // Per-element presence flag; false gives a null entry in the list.
            if (!reader.ReadBool()) {
                // null
                return null;
            }
            // object is not null, read it
            return new global::GenericRequirements.GenericRequirement
            {
                // Seven values in writer order: amount, then MaterialSpecific/materialtype,
                // ComponentSpecific/componentType and EnchantmentSpecific/enchantmentType.
                amount = reader.ReadInt(),
                MaterialSpecific = reader.ReadBool(),
                materialtype = _Read_RefinedMaterialType(reader),
                ComponentSpecific = reader.ReadBool(),
                componentType = _Read_ComponentType(reader),
                EnchantmentSpecific = reader.ReadBool(),
                enchantmentType = _Read_EnchantmentType(reader),
            };
        }
        
        public static global::ComponentType _Read_ComponentType(NetworkReader reader)
        {
            // Int-to-enum cast with no range check.
            return (global::ComponentType)reader.ReadInt();
        }
        
        public static global::OrderType _Read_OrderType(NetworkReader reader)
        {
            // Int-to-enum cast with no range check.
            return (global::OrderType)reader.ReadInt();
        }
        
        /// <summary>
        /// Unity calls a static method marked with this attribute once at startup, before the first
        /// scene loads. As a result, every slot below is filled before scene objects can serialize
        /// or deserialize anything.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void InitReadWriters()
        {
            // Each line stores a method in a static per-type slot; assigning a slot again replaces
            // the earlier method, so the last assignment for a type wins.
            Writer<byte>.write = NetworkWriterExtensions.WriteByte;
            Writer<sbyte>.write = NetworkWriterExtensions.WriteSByte;
            Writer<char>.write = NetworkWriterExtensions.WriteChar;
            Writer<bool>.write = NetworkWriterExtensions.WriteBool;
            Writer<ushort>.write = NetworkWriterExtensions.WriteUShort;
            Writer<short>.write = NetworkWriterExtensions.WriteShort;
            Writer<uint>.write = NetworkWriterExtensions.WriteUInt;
            Writer<int>.write = NetworkWriterExtensions.WriteInt;
            Writer<ulong>.write = NetworkWriterExtensions.WriteULong;
            Writer<long>.write = NetworkWriterExtensions.WriteLong;
            Writer<float>.write = NetworkWriterExtensions.WriteFloat;
            Writer<double>.write = NetworkWriterExtensions.WriteDouble;
            Writer<decimal>.write = NetworkWriterExtensions.WriteDecimal;
            Writer<string>.write = NetworkWriterExtensions.WriteString;
            Writer<byte[]>.write = NetworkWriterExtensions.WriteBytesAndSize;
            Writer<System.ArraySegment<byte>>.write = NetworkWriterExtensions.WriteBytesAndSizeSegment;
            Writer<UnityEngine.Vector2>.write = NetworkWriterExtensions.WriteVector2;
            Writer<UnityEngine.Vector3>.write = NetworkWriterExtensions.WriteVector3;
            Writer<UnityEngine.Vector4>.write = NetworkWriterExtensions.WriteVector4;
            Writer<UnityEngine.Vector2Int>.write = NetworkWriterExtensions.WriteVector2Int;
            Writer<UnityEngine.Vector3Int>.write = NetworkWriterExtensions.WriteVector3Int;
            Writer<UnityEngine.Color>.write = NetworkWriterExtensions.WriteColor;
            Writer<UnityEngine.Color32>.write = NetworkWriterExtensions.WriteColor32;
            Writer<UnityEngine.Quaternion>.write = NetworkWriterExtensions.WriteQuaternion;
            Writer<UnityEngine.Rect>.write = NetworkWriterExtensions.WriteRect;
            Writer<UnityEngine.Plane>.write = NetworkWriterExtensions.WritePlane;
            Writer<UnityEngine.Ray>.write = NetworkWriterExtensions.WriteRay;
            Writer<UnityEngine.Matrix4x4>.write = NetworkWriterExtensions.WriteMatrix4x4;
            Writer<System.Guid>.write = NetworkWriterExtensions.WriteGuid;
            // Networked object references and Transform/GameObject use the library's own
            // encodings; the game-type assignments below rely on these for arrays and fields of
            // those types.
            Writer<Mirror.NetworkIdentity>.write = NetworkWriterExtensions.WriteNetworkIdentity;
            Writer<Mirror.NetworkBehaviour>.write = NetworkWriterExtensions.WriteNetworkBehaviour;
            Writer<UnityEngine.Transform>.write = NetworkWriterExtensions.WriteTransform;
            Writer<UnityEngine.GameObject>.write = NetworkWriterExtensions.WriteGameObject;
            // Following this, the message and game types are mapped to the methods above. Ore
            // reuses WriteNetworkBehaviour, which compiles only because Ore derives from
            // NetworkBehaviour.
            Writer<System.Uri>.write = NetworkWriterExtensions.WriteUri;
            // Mirror.ReadyMessage
            Writer<Mirror.ReadyMessage>.write = _Write_Mirror_ReadyMessage;
            // Mirror.NotReadyMessage
            Writer<Mirror.NotReadyMessage>.write = _Write_Mirror_NotReadyMessage;
            // Mirror.AddPlayerMessage
            Writer<Mirror.AddPlayerMessage>.write = _Write_Mirror_AddPlayerMessage;
            // Mirror.SceneMessage
            Writer<Mirror.SceneMessage>.write = _Write_Mirror_SceneMessage;
            // Mirror.SceneOperation
            Writer<Mirror.SceneOperation>.write = _Write_Mirror_SceneOperation;
            // Mirror.CommandMessage
            Writer<Mirror.CommandMessage>.write = _Write_Mirror_CommandMessage;
            // Mirror.RpcMessage
            Writer<Mirror.RpcMessage>.write = _Write_Mirror_RpcMessage;
            // Mirror.SpawnMessage
            Writer<Mirror.SpawnMessage>.write = _Write_Mirror_SpawnMessage;
            // Mirror.ObjectSpawnStartedMessage
            Writer<Mirror.ObjectSpawnStartedMessage>.write = _Write_Mirror_ObjectSpawnStartedMessage;
            // Mirror.ObjectSpawnFinishedMessage
            Writer<Mirror.ObjectSpawnFinishedMessage>.write = _Write_Mirror_ObjectSpawnFinishedMessage;
            // Mirror.ObjectDestroyMessage
            Writer<Mirror.ObjectDestroyMessage>.write = _Write_Mirror_ObjectDestroyMessage;
            // Mirror.ObjectHideMessage
            Writer<Mirror.ObjectHideMessage>.write = _Write_Mirror_ObjectHideMessage;
            // Mirror.EntityStateMessage
            Writer<Mirror.EntityStateMessage>.write = _Write_Mirror_EntityStateMessage;
            // Mirror.NetworkPingMessage
            Writer<Mirror.NetworkPingMessage>.write = _Write_Mirror_NetworkPingMessage;
            // Mirror.NetworkPongMessage
            Writer<Mirror.NetworkPongMessage>.write = _Write_Mirror_NetworkPongMessage;
            // ItemData
            Writer<global::ItemData>.write = _Write_ItemData;
            // System.String[]
            Writer<string[]>.write = _Write_System_String3B_5D_;
            // Mirror.NetworkIdentity[]
            Writer<Mirror.NetworkIdentity[]>.write = _Write_Mirror_NetworkIdentity5B_5D_;
            // UnityEngine.ForceMode
            Writer<UnityEngine.ForceMode>.write = _Write_UnityEngine_ForceMode;
            // EnchantmentType
            Writer<global::EnchantmentType>.write = _Write_EnchantmentType;
            // Ore
            Writer<global::Ore>.write = NetworkWriterExtensions.WriteNetworkBehaviour;
            // RefinedMaterialType
            Writer<global::RefinedMaterialType>.write = _Write_RefinedMaterialType;
            // Customer/CustomerState
            Writer<global::Customer.CustomerState>.write = _Write_Customer_CustomerState;
            // Order
            Writer<global::Order>.write = _Write_Order;
            // ValidComponents
            Writer<global::ValidComponents>.write = _Write_ValidComponents;
            // ValidMaterials
            Writer<global::ValidMaterials>.write = _Write_ValidMaterials;
            // ValidEnchantments
            Writer<global::ValidEnchantments>.write = _Write_ValidEnchantments;
            // PlayerStats
            Writer<global::PlayerStats>.write = _Write_PlayerStats;
            // PlayerStats/PlayerStatistic
            Writer<global::PlayerStats.PlayerStatistic>.write = _Write_PlayerStats_PlayerStatistic;
            // OrderData
            Writer<global::OrderData>.write = _Write_OrderData;
            // CustomOrder
            Writer<global::CustomOrder>.write = _Write_CustomOrder;
            // GenericOrder
            Writer<global::GenericOrder>.write = _Write_GenericOrder;
            // GenericRequirements
            Writer<global::GenericRequirements>.write = _Write_GenericRequirements;
            // System.Collections.Generic.List<GenericRequirements.GenericRequirement>
            Writer<System.Collections.Generic.List<global::GenericRequirements.GenericRequirement>>.write = _Write_System_Collections_Generic_List_GenericRequirements_GenericRequirement_;
            // GenericRequirements/GenericRequirement
            Writer<global::GenericRequirements.GenericRequirement>.write = _Write_GenericRequirements_GenericRequirement;
            // ComponentType
            Writer<global::ComponentType>.write = _Write_ComponentType;
            // OrderType
            Writer<global::OrderType>.write = _Write_OrderType;
        
            // The reader slots mirror the writers. These assignments are independent of one
            // another, so their order does not matter; short and ushort, for example, are listed
            // in the opposite order from the writer list.
            Reader<byte>.read = NetworkReaderExtensions.ReadByte;
            Reader<sbyte>.read = NetworkReaderExtensions.ReadSByte;
            Reader<char>.read = NetworkReaderExtensions.ReadChar;
            Reader<bool>.read = NetworkReaderExtensions.ReadBool;
            Reader<short>.read = NetworkReaderExtensions.ReadShort;
            Reader<ushort>.read = NetworkReaderExtensions.ReadUShort;
            Reader<int>.read = NetworkReaderExtensions.ReadInt;
            Reader<uint>.read = NetworkReaderExtensions.ReadUInt;
            Reader<long>.read = NetworkReaderExtensions.ReadLong;
            Reader<ulong>.read = NetworkReaderExtensions.ReadULong;
            Reader<float>.read = NetworkReaderExtensions.ReadFloat;
            Reader<double>.read = NetworkReaderExtensions.ReadDouble;
            Reader<decimal>.read = NetworkReaderExtensions.ReadDecimal;
            Reader<string>.read = NetworkReaderExtensions.ReadString;
            Reader<byte[]>.read = NetworkReaderExtensions.ReadBytesAndSize;
            Reader<System.ArraySegment<byte>>.read = NetworkReaderExtensions.ReadBytesAndSizeSegment;
            Reader<UnityEngine.Vector2>.read = NetworkReaderExtensions.ReadVector2;
            Reader<UnityEngine.Vector3>.read = NetworkReaderExtensions.ReadVector3;
            Reader<UnityEngine.Vector4>.read = NetworkReaderExtensions.ReadVector4;
            Reader<UnityEngine.Vector2Int>.read = NetworkReaderExtensions.ReadVector2Int;
            Reader<UnityEngine.Vector3Int>.read = NetworkReaderExtensions.ReadVector3Int;
            Reader<UnityEngine.Color>.read = NetworkReaderExtensions.ReadColor;
            Reader<UnityEngine.Color32>.read = NetworkReaderExtensions.ReadColor32;
            Reader<UnityEngine.Quaternion>.read = NetworkReaderExtensions.ReadQuaternion;
            Reader<UnityEngine.Rect>.read = NetworkReaderExtensions.ReadRect;
            Reader<UnityEngine.Plane>.read = NetworkReaderExtensions.ReadPlane;
            Reader<UnityEngine.Ray>.read = NetworkReaderExtensions.ReadRay;
            Reader<UnityEngine.Matrix4x4>.read = NetworkReaderExtensions.ReadMatrix4x4;
            Reader<System.Guid>.read = NetworkReaderExtensions.ReadGuid;
            Reader<UnityEngine.Transform>.read = NetworkReaderExtensions.ReadTransform;
            Reader<UnityEngine.GameObject>.read = NetworkReaderExtensions.ReadGameObject;
            // The object-reference readers decode what the matching writers above encode.
            Reader<Mirror.NetworkIdentity>.read = NetworkReaderExtensions.ReadNetworkIdentity;
            Reader<Mirror.NetworkBehaviour>.read = NetworkReaderExtensions.ReadNetworkBehaviour;
            Reader<Mirror.NetworkBehaviour.NetworkBehaviourSyncVar>.read = NetworkReaderExtensions.ReadNetworkBehaviourSyncVar;
            // After this, the game types get their readers; Ore uses the generic
            // ReadNetworkBehaviour<Ore>, so the slot returns an Ore rather than a plain
            // NetworkBehaviour.
            Reader<System.Uri>.read = NetworkReaderExtensions.ReadUri;
            // Mirror.ReadyMessage
            Reader<Mirror.ReadyMessage>.read = _Read_Mirror_ReadyMessage;
            // Mirror.NotReadyMessage
            Reader<Mirror.NotReadyMessage>.read = _Read_Mirror_NotReadyMessage;
            // Mirror.AddPlayerMessage
            Reader<Mirror.AddPlayerMessage>.read = _Read_Mirror_AddPlayerMessage;
            // Mirror.SceneMessage
            Reader<Mirror.SceneMessage>.read = _Read_Mirror_SceneMessage;
            // Mirror.SceneOperation
            Reader<Mirror.SceneOperation>.read = _Read_Mirror_SceneOperation;
            // Mirror.CommandMessage
            Reader<Mirror.CommandMessage>.read = _Read_Mirror_CommandMessage;
            // Mirror.RpcMessage
            Reader<Mirror.RpcMessage>.read = _Read_Mirror_RpcMessage;
            // Mirror.SpawnMessage
            Reader<Mirror.SpawnMessage>.read = _Read_Mirror_SpawnMessage;
            // Mirror.ObjectSpawnStartedMessage
            Reader<Mirror.ObjectSpawnStartedMessage>.read = _Read_Mirror_ObjectSpawnStartedMessage;
            // Mirror.ObjectSpawnFinishedMessage
            Reader<Mirror.ObjectSpawnFinishedMessage>.read = _Read_Mirror_ObjectSpawnFinishedMessage;
            // Mirror.ObjectDestroyMessage
            Reader<Mirror.ObjectDestroyMessage>.read = _Read_Mirror_ObjectDestroyMessage;
            // Mirror.ObjectHideMessage
            Reader<Mirror.ObjectHideMessage>.read = _Read_Mirror_ObjectHideMessage;
            // Mirror.EntityStateMessage
            Reader<Mirror.EntityStateMessage>.read = _Read_Mirror_EntityStateMessage;
            // Mirror.NetworkPingMessage
            Reader<Mirror.NetworkPingMessage>.read = _Read_Mirror_NetworkPingMessage;
            // Mirror.NetworkPongMessage
            Reader<Mirror.NetworkPongMessage>.read = _Read_Mirror_NetworkPongMessage;
            // ItemData
            Reader<global::ItemData>.read = _Read_ItemData;
            // System.String[]
            Reader<string[]>.read = _Read_System_String3B_5D_;
            // Mirror.NetworkIdentity[]
            Reader<Mirror.NetworkIdentity[]>.read = _Read_Mirror_NetworkIdentity5B_5D_;
            // UnityEngine.ForceMode
            Reader<UnityEngine.ForceMode>.read = _Read_UnityEngine_ForceMode;
            // EnchantmentType
            Reader<global::EnchantmentType>.read = _Read_EnchantmentType;
            // Ore
            Reader<global::Ore>.read = NetworkReaderExtensions.ReadNetworkBehaviour<global::Ore>;
            // RefinedMaterialType
            Reader<global::RefinedMaterialType>.read = _Read_RefinedMaterialType;
            // Customer/CustomerState
            Reader<global::Customer.CustomerState>.read = _Read_Customer_CustomerState;
            // Order
            Reader<global::Order>.read = _Read_Order;
            // ValidComponents
            Reader<global::ValidComponents>.read = _Read_ValidComponents;
            // ValidMaterials
            Reader<global::ValidMaterials>.read = _Read_ValidMaterials;
            // ValidEnchantments
            Reader<global::ValidEnchantments>.read = _Read_ValidEnchantments;
            // PlayerStats
            Reader<global::PlayerStats>.read = _Read_PlayerStats;
            // PlayerStats/PlayerStatistic
            Reader<global::PlayerStats.PlayerStatistic>.read = _Read_PlayerStats_PlayerStatistic;
            // OrderData
            Reader<global::OrderData>.read = _Read_OrderData;
            // CustomOrder
            Reader<global::CustomOrder>.read = _Read_CustomOrder;
            // GenericOrder
            Reader<global::GenericOrder>.read = _Read_GenericOrder;
            // GenericRequirements
            Reader<global::GenericRequirements>.read = _Read_GenericRequirements;
            // System.Collections.Generic.List<GenericRequirements.GenericRequirement>
            Reader<System.Collections.Generic.List<global::GenericRequirements.GenericRequirement>>.read = _Read_System_Collections_Generic_List_GenericRequirements_GenericRequirement_;
            // GenericRequirements/GenericRequirement
            Reader<global::GenericRequirements.GenericRequirement>.read = _Read_GenericRequirements_GenericRequirement;
            // ComponentType
            Reader<global::ComponentType>.read = _Read_ComponentType;
            // OrderType
            Reader<global::OrderType>.read = _Read_OrderType;
        }
    }
}
