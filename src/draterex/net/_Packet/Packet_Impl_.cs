using draterex.core;
using haxe.lang;

namespace draterex.net._Packet
{
	/// <summary>
	/// Encoders of the lobby packets. Each one starts the buffer over at position 0.
	/// </summary>
	public sealed class Packet_Impl_
	{
		/// <summary>
		/// 240: game name, version, password, alias and a code: 0 to join, -1 to join through the
		/// hub, -2 to ask only for the slot counts (a hub list ping).
		/// </summary>
		public static void _auth(Buffer o, Null<int> code)
		{
			o.position = 0;
			o.writeByteUnsigned(240);
			o.writeString(MP.gameName);
			o.writeIntSigned(MP.gameVersion);
			o.writeString(NetCore.password);
			o.writeString(Player.localAlias);
			o.writeIntSigned(code.hasValue ? code.value : 0);
		}

		/// <summary>216: a ping carrying the send time, answered by 217 with the same time.</summary>
		public static void _rtt(Buffer o, NetLink link)
		{
			o.position = 0;
			o.writeByteUnsigned(216);
			o.writeIntSigned((int) MpTools.getTimer());
		}

		public static void _slot_release(Buffer o, int slot)
		{
			o.position = 0;
			o.writeByteUnsigned(201);
			o.writeByteUnsigned(slot);
		}

		public static void _slot_update(Buffer o, int slot)
		{
			Player p = (Player) Player.list[slot];
			o.position = 0;
			o.writeByteUnsigned(202);
			o.writeByteUnsigned(slot);
			o.writeIntSigned(p == null ? 0 : p.uid);
			o.writeString(p == null ? string.Empty : p.alias);
		}

		public static void _slot_count(Buffer o, int count)
		{
			o.position = 0;
			o.writeByteUnsigned(203);
			o.writeByteUnsigned(count);
		}

		public static void _slot_alias(Buffer o, int slot, string alias)
		{
			o.position = 0;
			o.writeByteUnsigned(204);
			o.writeByteUnsigned(slot);
			o.writeString(alias);
		}

		public static void _delay_change_write(Buffer o, int frames)
		{
			o.position = 0;
			o.writeByteUnsigned(252);
			o.writeByteUnsigned(frames);
		}

		public static void _delay_change_read(Buffer buf)
		{
			int frames = buf.readByteUnsigned();
			if (Flow.delay != frames)
			{
				int old = Flow.delay;
				Flow.delay = frames;
				if (Debug.state)
					Debug.log("State", "Input delay set to " + frames + ".");
			}
		}
	}
}
