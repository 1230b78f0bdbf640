// Stand-in for XNA's Microsoft.Xna.Framework.Net, offline: no session is ever found, created or joined.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        PlayerMatch,
        Ranked
    }

    public enum NetworkSessionState
    {
        Creating,
        Lobby,
        Playing,
        Ended
    }

    public enum SendDataOptions
    {
        None,
        Reliable,
        ReliableInOrder
    }

    public class NetworkSessionProperties : List<int?>
    {
    }

    public class NetworkGamer : Gamer
    {
        internal NetworkGamer()
        {
        }

        public bool IsReady { get; set; }
        public bool IsLocal { get; }
    }

    public sealed class LocalNetworkGamer : NetworkGamer
    {
        LocalNetworkGamer()
        {
        }

        /// <summary>
        /// The body is empty, so no packet goes anywhere, unlike XNA, which sends the data to the
        /// recipient or to every gamer when the recipient is null.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
        }

        public void SendPartyInvites()
        {
        }
    }

    public sealed class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        GamerCollection() : base(new List<T>())
        {
        }
    }

    // Never instantiated: there is no session offline.
    public sealed class NetworkSession : IDisposable
    {
        NetworkSession()
        {
        }

        public int BytesPerSecondSent { get; }
        public GamerCollection<NetworkGamer> RemoteGamers { get; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; }
        public bool IsEveryoneReady { get; }
        public bool IsHost { get; }
        public NetworkGamer Host { get; }
        public NetworkSessionState SessionState { get; }

        /// <summary>
        /// Does nothing, unlike XNA, where Update sends and receives pending network data and
        /// raises the session's events.
        /// </summary>
        public void Update()
        {
        }

        public void EndGame()
        {
        }

        public void Dispose()
        {
        }
    }

    public sealed class AvailableNetworkSession
    {
        AvailableNetworkSession()
        {
        }

        public string HostGamertag { get; }
    }

    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        AvailableNetworkSessionCollection() : base(new List<AvailableNetworkSession>())
        {
        }

        public void Dispose()
        {
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public NetworkGamer Gamer { get; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
    }

    public class HostChangedEventArgs : EventArgs
    {
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream())
        {
        }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream())
        {
        }
    }
}
