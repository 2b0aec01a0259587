/*
 * Defines the protobuf messages of the P2P battle. They carry a board layout of ship and item
 * positions sent when a client is ready, a battle-ready id, each round's attack cells with an
 * item, and a surrender flag. PBuffer puts the protocol number in front of the body. A receiver
 * can then read the first four bytes to pick the message type and pass the whole array to
 * DeSerialize for the body.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace P2PBattle.Public
{
    [System.Serializable, ProtoContract]
    public class vector2
    {
        /// <summary>
        /// ProtoMember numbers are the wire tags, so changing one breaks messages exchanged with
        /// peers using the old numbers.
        /// </summary>
        [ProtoMember(1)] public int _X;
        [ProtoMember(2)] public int _Y;
    }

    [System.Serializable, ProtoContract]
    public class InGameShip
    {
        [ProtoMember(1)] public int ShipID;
        [ProtoMember(2)] public int Direction;
        [ProtoMember(3)] public vector2 ShipPos;
    }

    [System.Serializable, ProtoContract]
    public class InGameItem
    {
        [ProtoMember(1)] public int ItemID;
        [ProtoMember(2)] public vector2 ItemPos;
    }

    [System.Serializable, ProtoContract]
    public class InGameData
    {
        [ProtoMember(1)] public List<InGameShip> Ships = new List<InGameShip>();
        [ProtoMember(2)] public List<InGameItem> Items = new List<InGameItem>();
    }

    [ProtoContract]
    public class C2S_ClientReady
    {
        [ProtoMember(1)] public InGameData BattleData;
    }

    [ProtoContract]
    public class C2S_BattleReady
    {
        [ProtoMember(1)] public int ID;
    }

    [ProtoContract]
    public class C2C_RoundMotion
    {
        [ProtoMember(1)] public List<vector2> AttackPos = new List<vector2>();
        [ProtoMember(2)] public int Item;
    }

    [ProtoContract]
    public class C2C_Surrender
    {
        [ProtoMember(1)] public bool IsSurrender;
    }

    public class P2PBattleDefine
    {
        public class C2C
        {
            public enum Protocol
            {
                /// <summary>
                /// These numbers go into each message's four-byte head; no value here uses 3.
                /// </summary>
                Protocol_ClientReady = 1,
                Protocol_BattleReady = 2,
                Protocol_RoundMotion = 4,
                Protocol_Surrender = 5,
            }
        }
    }

    /// <summary>
    /// A message is its protocol number as a 4-byte little-endian int, then the protobuf body.
    /// </summary>
    public static class PBuffer
    {
        public static byte[] Serialize<T>(int protocol, T message)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                var head = new byte[4];
                // Little-endian puts the low byte first, so protocol 4 is written as 04 00 00 00.
                System.Buffers.Binary.BinaryPrimitives.WriteInt32LittleEndian(head, protocol);
                stream.Write(head, 0, 4);
                Serializer.Serialize(stream, message);
                return stream.ToArray();
            }
        }

        public static T DeSerialize<T>(byte[] bytes)
        {
            // Reading from offset 4 skips the protocol head; an array shorter than four bytes
            // gives a negative count, and the MemoryStream constructor throws.
            using (var stream = new System.IO.MemoryStream(bytes, 4, bytes.Length - 4))
            {
                return Serializer.Deserialize<T>(stream);
            }
        }
    }
}
