namespace draterex.net
{
	/// <summary>
	/// One reliable fragment kept for resending (sent/unsent) or for reading in order (unread).
	/// </summary>
	public class LinkRelPacket : haxe.lang.HxObject
	{
		public Buffer buffer;
		public int length;

		public LinkRelPacket(Buffer buffer, int length)
		{
			this.buffer = buffer;
			this.length = length;
		}

		public void destroy()
		{
			if (buffer != null)
				buffer.destroy();
			buffer = null;
		}
	}
}
