/*
 * Holds one game listed by the hub: its uid, title, endpoint, the socket the listing arrived on,
 * and round-trip and slot fields. It can also ping that endpoint. The remaining methods are Haxe
 * runtime reflection hooks. Each switches on a field-name hash to reach the matching typed field,
 * so dynamic get, set and invoke work on this object, and any hash it does not know goes to the
 * base class.
 */
using draterex.core;
using draterex.net;
using haxe.lang;
using haxe.root;
using System;

namespace draterex
{
	public class HubEntry : HxObject
	{
		/// <summary>
		/// Skips all initialisation, so every field keeps its C# default.
		/// </summary>
		public HubEntry(EmptyObject empty)
		{
		}
		public HubEntry(int uid, string title, string url, int port, object skt)
		{
			HubEntry.__hx_ctor_dp_HubEntry(this, uid, title, url, port, skt);
		}
		/// <summary>
		/// Counters and rtt start at zero; the given values are stored without checks.
		/// </summary>
		public static void __hx_ctor_dp_HubEntry(HubEntry __hx_this, int uid, string title, string url, int port, object skt)
		{
			__hx_this.slotsTotal = 0;
			__hx_this.slotsTaken = 0;
			__hx_this.rtt_time = 0;
			__hx_this.rtt = 0;
			__hx_this.uid = uid;
			__hx_this.title = title;
			__hx_this.url = url;
			__hx_this.port = port;
			__hx_this.socket = skt;
		}
		public int uid;
		public string title;
		public string url;
		public int port;
		/// <summary>
		/// The socket the listing packet arrived on; ping sends through it.
		/// </summary>
		public object socket;
		/// <summary>
		/// ping resets rtt to 0; rtt_time is the millisecond send time of the last ping, on the
		/// same clock as Hub.update.
		/// </summary>
		public int rtt;
		public double rtt_time;
		/// <summary>
		/// No shown method other than the reflection setters changes the slot counts after
		/// construction.
		/// </summary>
		public int slotsTaken;
		public int slotsTotal;
		/// <summary>
		/// Records the send time and clears rtt, then hole-punches once per uid through the hub
		/// link's socket. It then sends an auth packet, with -2 where joinPublic passes -1, through
		/// a temporary NetLink that is destroyed right away with false. That link is never added to
		/// Link.list, so pinging registers no connection.
		/// </summary>
		public virtual void ping()
		{
			this.rtt_time = ((int)((Sys.time() - MpTools.haxeTimeOffset) * 1000) - MpTools.timeOffset);
			this.rtt = 0;
			int uid = this.uid;
			object url = this.url;
			int port = this.port;
			if (!Hub.holepunched.ContainsKey(uid))
			{
				Hub.holepunch(( (string) (url) ), port, Hub.link.socket);
				Hub.holepunched[uid] = true;
			}
			Buffer out1 = MpTools.@out;
			NetLink target = new NetLink(this.socket, ( (string) (url) ), port);
			draterex.net._Packet.Packet_Impl_._auth(out1, new global::haxe.lang.Null<int>(-2, true));
			target.send(out1, default(global::haxe.lang.Null<int>));
			target.destroy(false);
		}

        /// <summary>
        /// Numeric setter. url and title have no case here and go to the base class. Values are
        /// cast with (int), which truncates, so 2.9 stores 2.
        /// </summary>
        public override double __hx_setField_f(string field, int hash, double value, bool handleProperties)
        {
            switch (hash)
            {
                case 642757327:
                    {
                        this.slotsTotal = ((int)(value));
                        return value;
                    }

                case 487056722:
                    {
                        this.slotsTaken = ((int)(value));
                        return value;
                    }

                case 832857146:
                    {
                        this.rtt_time = value;
                        return value;
                    }

                case 5695090:
                    {
                        this.rtt = ((int)(value));
                        return value;
                    }

                case 642157491:
                    {
                        this.socket = ((object)(value));
                        return value;
                    }

                case 1247576961:
                    {
                        this.port = ((int)(value));
                        return value;
                    }

                case 5841808:
                    {
                        this.uid = ((int)(value));
                        return value;
                    }

                default:
                    {
                        return base.__hx_setField_f(field, hash, value, handleProperties);
                    }

            }
        }

        public override object __hx_setField(string field, int hash, object value, bool handleProperties)
        {
            switch (hash)
            {
                case 642757327:
                    {
                        this.slotsTotal = global::haxe.lang.Runtime.toInt(value);
                        return value;
                    }

                case 487056722:
                    {
                        this.slotsTaken = global::haxe.lang.Runtime.toInt(value);
                        return value;
                    }

                case 832857146:
                    {
                        this.rtt_time = global::haxe.lang.Runtime.toDouble(value);
                        return value;
                    }

                case 5695090:
                    {
                        this.rtt = global::haxe.lang.Runtime.toInt(value);
                        return value;
                    }

                case 642157491:
                    {
                        this.socket = ((object)(value));
                        return value;
                    }

                case 1247576961:
                    {
                        this.port = global::haxe.lang.Runtime.toInt(value);
                        return value;
                    }

                case 5843823:
                    {
                        this.url = global::haxe.lang.Runtime.toString(value);
                        return value;
                    }

                case 272307608:
                    {
                        this.title = global::haxe.lang.Runtime.toString(value);
                        return value;
                    }

                case 5841808:
                    {
                        this.uid = global::haxe.lang.Runtime.toInt(value);
                        return value;
                    }

                default:
                    {
                        return base.__hx_setField(field, hash, value, handleProperties);
                    }

            }
        }

        /// <summary>
        /// The ping hash returns a Closure bound to this entry, so a later dynamic call runs ping
        /// on this object. Int fields come back boxed.
        /// </summary>
        public override object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
        {
            switch (hash)
            {
                case 1247277682:
                    {
                        return new global::haxe.lang.Closure(this, "ping", 1247277682);
                    }

                case 642757327:
                    {
                        return this.slotsTotal;
                    }

                case 487056722:
                    {
                        return this.slotsTaken;
                    }

                case 832857146:
                    {
                        return this.rtt_time;
                    }

                case 5695090:
                    {
                        return this.rtt;
                    }

                case 642157491:
                    {
                        return this.socket;
                    }

                case 1247576961:
                    {
                        return this.port;
                    }

                case 5843823:
                    {
                        return this.url;
                    }

                case 272307608:
                    {
                        return this.title;
                    }

                case 5841808:
                    {
                        return this.uid;
                    }

                default:
                    {
                        return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
                    }

            }
        }

        public override double __hx_getField_f(string field, int hash, bool throwErrors, bool handleProperties)
        {
            switch (hash)
            {
                case 642757327:
                    {
                        return ((double)(this.slotsTotal));
                    }

                case 487056722:
                    {
                        return ((double)(this.slotsTaken));
                    }

                case 832857146:
                    {
                        return this.rtt_time;
                    }

                case 5695090:
                    {
                        return ((double)(this.rtt));
                    }

                case 642157491:
                    {
                        return global::haxe.lang.Runtime.toDouble(this.socket);
                    }

                case 1247576961:
                    {
                        return ((double)(this.port));
                    }

                case 5841808:
                    {
                        return ((double)(this.uid));
                    }

                default:
                    {
                        return base.__hx_getField_f(field, hash, throwErrors, handleProperties);
                    }

            }
        }

        /// <summary>
        /// Only ping can be invoked; dynargs is not read because ping takes no arguments, and the
        /// call returns null.
        /// </summary>
        public override object __hx_invokeField(string field, int hash, global::haxe.root.Array dynargs)
        {
            switch (hash)
            {
                case 1247277682:
                    {
                        this.ping();
                        return null;
                    }

            }
            return base.__hx_invokeField(field, hash, dynargs);
        }

        /// <summary>
        /// Appends all nine own field names before the base class adds its own.
        /// </summary>
        public override void __hx_getFields(global::haxe.root.Array<object> baseArr)
        {
            baseArr.push("slotsTotal");
            baseArr.push("slotsTaken");
            baseArr.push("rtt_time");
            baseArr.push("rtt");
            baseArr.push("socket");
            baseArr.push("port");
            baseArr.push("url");
            baseArr.push("title");
            baseArr.push("uid");
            base.__hx_getFields(baseArr);
        }
    }
}
