/*
 * Every socket opened by host or join is kept in one list, which send, update, destroySocket and
 * localPort all check. A socket taken off that list is no longer read or written through this
 * adapter. Each incoming datagram is received into one shared array and copied into its own Buffer
 * before packet() gets it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using draterex.core;

namespace draterex.net.adapters
{
	/// <summary>
	/// Plain UDP transport: one non-blocking socket per host or join; update() reads every waiting
	/// datagram and hands it to packet(). The socket object is what links keep as their socket.
	/// </summary>
	public class AdpUdp : Adapter
	{
		readonly List<Socket> sockets = new List<Socket>();
		/// <summary>
		/// At 65536 bytes, this single reusable array holds any UDP datagram payload.
		/// </summary>
		readonly byte[] recv = new byte[65536];

		Socket open(int port)
		{
			var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			try
			{
				s.Blocking = false;
				s.Bind(new IPEndPoint(IPAddress.Any, port));
			}
			catch (SocketException e)
			{
				if (Debug.warnings)
					Debug.log("Warning", "Can't open UDP port " + port + ": " + e.Message);
				// If the bind fails, the socket is closed and null is returned, and the list is
				// left unchanged.
				s.Close();
				return null;
			}
			sockets.Add(s);
			return s;
		}

		public override object host(int port, int capacity)
		{
			return open(port);
		}

		public override object join(string url, int port)
		{
			// Port 0 lets the system pick a free local port, which localPort can report
			// afterwards.
			return open(0);
		}

		static IPEndPoint endpoint(string url, int port)
		{
			IPAddress addr;
			// A non-literal url is resolved by DNS to its first IPv4 address. No IPv4 result, or a
			// failed lookup, yields null.
			if (!IPAddress.TryParse(url, out addr))
			{
				try
				{
					addr = Array.Find(Dns.GetHostAddresses(url), a => a.AddressFamily == AddressFamily.InterNetwork);
				}
				catch (SocketException)
				{
					addr = null;
				}
			}
			// Only ports 1 to 65535 make an endpoint.
			return addr == null || port <= 0 || port > 65535 ? null : new IPEndPoint(addr, port);
		}

		public override bool send(object skt, string url, int port, Buffer buffer, int size)
		{
			var s = skt as Socket;
			var ep = endpoint(url, port);
			if (s == null || ep == null || !sockets.Contains(s))
				return false;
			try
			{
				// The send succeeds only if the whole datagram went out.
				return s.SendTo(buffer.b, 0, size, SocketFlags.None, ep) == size;
			}
			catch (SocketException)
			{
				return false;
			}
		}

		public override void update()
		{
			// The loop runs over a copy, because packet() can lead to sockets being destroyed and
			// removed mid-loop. The inner check stops reading a socket once it is gone.
			foreach (var s in sockets.ToArray())
			{
				while (sockets.Contains(s))
				{
					EndPoint from = new IPEndPoint(IPAddress.Any, 0);
					int n;
					try
					{
						// When nothing is waiting, this socket's drain ends without blocking.
						if (s.Available <= 0)
							break;
						n = s.ReceiveFrom(recv, ref from);
					}
					catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
					{
						break;
					}
					var ip = (IPEndPoint) from;
					var buf = new Buffer(n);
					Array.Copy(recv, buf.b, n);
					// IPv4-mapped IPv6 addresses are turned back into plain IPv4, so a peer
					// reports the same url string either way.
					var addr = ip.Address.IsIPv4MappedToIPv6 ? ip.Address.MapToIPv4() : ip.Address;
					packet(addr.ToString(), ip.Port, s, buf, n);
				}
			}
		}

		public override void destroyServer(object skt)
		{
			destroySocket(skt);
		}

		public override void destroySocket(object skt)
		{
			var s = skt as Socket;
			// Remove fails for an unknown or already-removed socket, so a second destroy closes
			// nothing.
			if (s != null && sockets.Remove(s))
				s.Close();
		}

		/// <summary>Port the socket listens on, 0 if it is not one of this adapter's.</summary>
		public int localPort(object skt)
		{
			var s = skt as Socket;
			return s != null && sockets.Contains(s) ? ((IPEndPoint) s.LocalEndPoint).Port : 0;
		}
	}
}
