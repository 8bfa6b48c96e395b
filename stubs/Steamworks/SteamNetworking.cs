// Stand-in for Steamworks.NET, not the library.
// Steam's peer-to-peer relay is a server this machine lacks. Here each user started with SteamAPI.Init
// receives on a UDP socket on 127.0.0.1 and names its port in <user>.user in the folder where the users
// of this machine meet (see SteamMatchmaking.cs); a packet goes to that port with the sender's id
// before it. Packets of a user whose session is not accepted wait, and P2PSessionRequest_t asks for it.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Steamworks
{
    public static class SteamNetworking
    {
        static Socket socket;
        static readonly byte[] recv = new byte[65536];
        static readonly HashSet<CSteamID> sessions = new HashSet<CSteamID>();
        static readonly Dictionary<CSteamID, List<byte[]>> unaccepted = new Dictionary<CSteamID, List<byte[]>>();
        static readonly Queue<KeyValuePair<CSteamID, byte[]>> packets = new Queue<KeyValuePair<CSteamID, byte[]>>();

        internal static void Open()
        {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            socket.Blocking = false;
            LocalSteam.Write(SteamUser.local + ".user", ((IPEndPoint)socket.LocalEndPoint).Port.ToString());
        }

        internal static void Close()
        {
            if (socket == null) return;
            socket.Close();
            socket = null;
            LocalSteam.Delete(SteamUser.local + ".user");
            sessions.Clear();
            unaccepted.Clear();
            packets.Clear();
        }

        // Takes in what arrived: packets of accepted sessions queue up, others wait for their session.
        internal static void Pump()
        {
            while (socket != null && socket.Available > 0) {
                int n = socket.Receive(recv);
                if (n < 8) continue;
                var from = new CSteamID(BitConverter.ToUInt64(recv, 0));
                byte[] data = recv.AsSpan(8, n - 8).ToArray();
                List<byte[]> waiting;
                if (sessions.Contains(from)) packets.Enqueue(new KeyValuePair<CSteamID, byte[]>(from, data));
                else if (unaccepted.TryGetValue(from, out waiting)) waiting.Add(data);
                else {
                    unaccepted[from] = new List<byte[]> { data };
                    Dispatcher.Post(new P2PSessionRequest_t { m_steamIDRemote = from });
                }
            }
        }

        // Sending to a user opens the session with it. Delivery is as plain as UDP's; the caller keeps order and resends.
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
        {
            int port;
            if (socket == null || !int.TryParse(LocalSteam.Read(steamIDRemote + ".user"), out port)) return false;
            AcceptP2PSessionWithUser(steamIDRemote);
            var datagram = new byte[8 + cubData];
            BitConverter.TryWriteBytes(datagram, SteamUser.local.m_SteamID);
            Array.Copy(pubData, 0, datagram, 8, cubData);
            try { return socket.SendTo(datagram, new IPEndPoint(IPAddress.Loopback, port)) == datagram.Length; }
            catch (SocketException) { return false; }
        }

        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0)
        {
            Pump();
            pcubMsgSize = packets.Count > 0 ? (uint)packets.Peek().Value.Length : 0;
            return packets.Count > 0;
        }

        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
        {
            pcubMsgSize = 0;
            psteamIDRemote = CSteamID.Nil;
            if (packets.Count == 0) return false;
            KeyValuePair<CSteamID, byte[]> p = packets.Dequeue();
            psteamIDRemote = p.Key;
            pcubMsgSize = Math.Min(cubDest, (uint)p.Value.Length);
            Array.Copy(p.Value, pubDest, pcubMsgSize);
            return true;
        }

        public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote)
        {
            List<byte[]> waiting;
            if (!sessions.Add(steamIDRemote) || !unaccepted.TryGetValue(steamIDRemote, out waiting)) return true;
            unaccepted.Remove(steamIDRemote);
            foreach (byte[] data in waiting) packets.Enqueue(new KeyValuePair<CSteamID, byte[]>(steamIDRemote, data));
            return true;
        }
    }
}
