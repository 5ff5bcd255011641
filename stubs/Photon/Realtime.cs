// Stand-in for Photon Realtime and its client library (Photon.Realtime, ExitGames.Client.Photon): players, rooms
// and their options, kept by the in-process Photon Cloud stand-in in PhotonNetwork.cs.
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Photon's Hashtable: a dictionary of objects whose indexer answers null for a missing key.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key] => TryGetValue(key, out object value) ? value : null;

        internal void Merge(Hashtable changes)
        {
            foreach (var change in changes)
            {
                if (change.Value == null) Remove(change.Key);
                else base[change.Key] = change.Value;
            }
        }
    }
}

namespace ExitGames.Client.Photon.StructWrapping
{
    internal static class Marker { }
}

namespace Photon.Realtime
{
    using ExitGames.Client.Photon;

    public class AppSettings
    {
        public string AppVersion;
        public string FixedRegion;
    }

    public enum DisconnectCause { None, ExceptionOnConnect, Exception, ServerTimeout, ClientTimeout, DisconnectByServerLogic, DisconnectByClientLogic }

    public class TypedLobby { }

    public class RoomOptions
    {
        public byte MaxPlayers;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby;
    }

    public class Player
    {
        public int ActorNumber { get; internal set; } = -1;
        public Hashtable CustomProperties { get; } = new Hashtable();

        /// <summary>
        /// Merges the properties into this player's; a null value removes that key.
        /// </summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            CustomProperties.Merge(propertiesToSet);
            return true;
        }
    }

    public class Room
    {
        internal readonly string appVersion, region;
        internal readonly string[] lobbyProperties;
        internal int masterClientId, lastActorNumber;

        internal Room(string name, string appVersion, string region, RoomOptions options)
        {
            Name = name;
            this.appVersion = appVersion;
            this.region = region;
            MaxPlayers = options.MaxPlayers;
            lobbyProperties = options.CustomRoomPropertiesForLobby ?? new string[0];
            if (options.CustomRoomProperties != null) CustomProperties.Merge(options.CustomRoomProperties);
        }

        public string Name { get; }
        public byte MaxPlayers { get; }
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public Hashtable CustomProperties { get; } = new Hashtable();
        public int PlayerCount => Players.Count;

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            CustomProperties.Merge(propertiesToSet);
            return true;
        }

        internal void Add(Player player)
        {
            player.ActorNumber = ++lastActorNumber;
            Players[player.ActorNumber] = player;
            if (Players.Count == 1) masterClientId = player.ActorNumber;
        }

        /// <summary>
        /// When the master client leaves, the player with the lowest actor number takes over.
        /// </summary>
        internal void Remove(Player player)
        {
            Players.Remove(player.ActorNumber);
            if (player.ActorNumber == masterClientId) masterClientId = Players.Keys.DefaultIfEmpty(0).Min();
        }

        /// <summary>
        /// Open to a random join: not full, the expected size (0: any), and every expected property listed for the
        /// lobby with an equal value.
        /// </summary>
        internal bool Matches(Hashtable expected, byte expectedMaxPlayers) =>
            (MaxPlayers == 0 || PlayerCount < MaxPlayers)
            && (expectedMaxPlayers == 0 || expectedMaxPlayers == MaxPlayers)
            && (expected == null || expected.All(e => lobbyProperties.Contains(e.Key) && Equals(CustomProperties[e.Key], e.Value)));
    }
}
