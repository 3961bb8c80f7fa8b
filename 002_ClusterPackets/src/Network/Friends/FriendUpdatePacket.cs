/*
 * Decodes a friend status update received from the server. ParseBody reads the raw Data in order:
 * it skips one leading byte, reads the status byte and a 32-bit count, and only when that count is
 * nonzero reads a single Friend record, whose own Read call consumes the rest of the stream.
 * Callers read the results through GetStatus and GetFriend after ParseBody has run.
 */
namespace Network.Friends
{
	using ValdaRio.Framework;
	using ValdaRio.Framework.Entities;
	using System.Data.SQLite;

	internal class FriendUpdatePacket : GamePacket
	{
		/// <summary>
		/// Null until ParseBody sees a nonzero count; a zero count leaves any earlier value in
		/// place.
		/// </summary>
		private Friend friend;
		private byte status;
		private byte[] payload;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName] public Friend GetFriend()
		{
			return friend;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName] public void SetFriend(Friend value)
		{
			friend = value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName] public byte GetStatus()
		{
			return status;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName] public void SetStatus(byte value)
		{
			status = value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName] public byte[] GetPayload()
		{
			return payload;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName] public void SetPayload(byte[] value)
		{
			payload = value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public FriendUpdatePacket(QQUser user, ClientConnection connection, byte[] data) : base(user, connection, data)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void ParseBody()
		{
			PacketWriter reader = new PacketWriter(Data);
			reader.ReadByte();
			SetStatus(reader.ReadByte());
			// Only zero versus nonzero matters here: for a count of 3, just one Friend is still
			// read.
			uint count = reader.ReadUInt32();

			if (count == 0)
			{
				return;
			}

			this.SetFriend(new Friend());
			this.GetFriend().Read(reader);
		}
	}
}
