/*
 * Defines the protobuf-net messages exchanged with the logic server; a PlayerPackage bundles a
 * player's data, world items and collection counters. Members are identified on the wire by their
 * ProtoMember numbers, not their names, so renumbering breaks stored data while renaming does not.
 * Collection members start empty, so a message without such entries decodes to an empty list or
 * dictionary rather than null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace gameProtobuf
{
    [ProtoContract]
    public class PlayerPackage
    {
        [ProtoMember(1)] public PlayerData PlayerData { get; set; }
        [ProtoMember(2)] public WorldItems WorldItems { get; set; }
        [ProtoMember(3)] public Collections Collections { get; set; }
    }

    [ProtoContract]
    public class PlayerData
    {
        [ProtoMember(1)] public string Id { get; set; }
        [ProtoMember(2)] public string Name { get; set; }
        [ProtoMember(3)] public TransformData Transform { get; set; }
        [ProtoMember(4)] public List<long> Inventory { get; set; } = new List<long>();
        [ProtoMember(5)] public List<string> PasswordManager { get; set; } = new List<string>();
    }

    [ProtoContract]
    public class TransformData
    {
        [ProtoMember(1)] public string CurrentScene { get; set; }
        [ProtoMember(2)] public List<double> Position { get; set; } = new List<double>();
    }

    [ProtoContract]
    public class WorldItems
    {
        [ProtoMember(1)] public List<WorldItem> List { get; set; } = new List<WorldItem>();
    }

    [ProtoContract]
    public class WorldItem
    {
        [ProtoMember(1)] public ulong Type { get; set; }
        [ProtoMember(2)] public string Name { get; set; }
        [ProtoMember(3)] public string TargetName { get; set; }
        [ProtoMember(4)] public TransformData Transform { get; set; }
        [ProtoMember(5)] public bool HasCoords { get; set; }
        [ProtoMember(6)] public bool Enabled { get; set; }
        [ProtoMember(7)] public string Question { get; set; }
        /// <summary>
        /// These are named strings, and the UI reads "password", "body", "message" and "answer"
        /// from them.
        /// </summary>
        [ProtoMember(8)] public Dictionary<string, string> Dialog { get; set; } = new Dictionary<string, string>();
    }

    [ProtoContract]
    public class Collections
    {
        [ProtoMember(1)] public List<Collection> List { get; set; } = new List<Collection>();
    }

    [ProtoContract]
    public class Collection
    {
        [ProtoMember(1)] public ulong Type { get; set; }
        /// <summary>
        /// CollectionManager shows Ammount over Total.
        /// </summary>
        [ProtoMember(2)] public ulong Ammount { get; set; }
        [ProtoMember(3)] public ulong Total { get; set; }
        [ProtoMember(4)] public bool Enabled { get; set; }
    }
}
