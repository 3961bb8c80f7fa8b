/*
 * Builds an outgoing file-transfer packet whose layout depends on the state set before
 * BuildPayload is called. The first byte is always the state. Offer then describes a file on disk
 * through its content blocks, size, name, hash and full path. Message carries text for UserId, and
 * Accept carries UserId plus a fixed trailer. Callers fill the fields their state needs through
 * the accessors, and the other fields are not read.
 */
namespace FileTransfer
{
	using ValdaRio.Framework;
	using System.IO;
	using System.Text;

	internal class FileTransferRequest : ClientConnection
	{
		/// <summary>
		/// Chooses both the leading byte and the branch of BuildPayload that runs; a value outside
		/// the three handled cases yields a one-byte payload.
		/// </summary>
		private FileState state;
		private uint userId;
		/// <summary>
		/// Only the Offer branch reads this, and it writes the content as two consecutive blocks.
		/// </summary>
		private byte[] fileContent;
		/// <summary>
		/// Read from disk in the Offer branch, so it must name an existing file or
		/// File.ReadAllBytes throws.
		/// </summary>
		private string filePath;
		private string text;
		private byte[] fileMd5;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName] public FileState GetState()
		{
			return state;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName] public void SetState(FileState value)
		{
			state = value;
		}

		public uint UserId
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return userId;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				userId = value;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName] public byte[] GetFileContent()
		{
			return fileContent;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName] public void SetFileContent(byte[] value)
		{
			fileContent = value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName] public string GetFilePath()
		{
			return filePath;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName] public void SetFilePath(string value)
		{
			filePath = value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName] public string GetText()
		{
			return text;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName] public void SetText(string value)
		{
			text = value;
		}

		public byte[] md5
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return fileMd5;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				fileMd5 = value;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public FileTransferRequest(QQUser user) : base(user, PacketOpcode.PacketId.FileTransfer, false)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override byte[] BuildPayload()
		{
			PacketWriter buf = new PacketWriter();
			buf.WriteByte((byte)this.GetState());

			switch (this.GetState())
			{
				case FileState.Offer:
					buf.WriteUInt32(0);
					buf.WriteBlock(this.GetFileContent());
					buf.WriteBlock(this.GetFileContent());
					buf.WriteBytes(new byte[]
					{
						0x00,
						0x00
					});
					// The bytes are read here only to get the file's size, which is written as 32
					// bits.
					byte[] fileBytes = File.ReadAllBytes(this.GetFilePath());
					buf.WriteUInt32((uint)fileBytes.Length);
					// Only the last path segment is sent here, so C:\docs\a.txt gives a.txt; the
					// full path is written at the end of the packet.
					string fileName = Path.GetFileName(this.GetFilePath());
					byte[] nameBytes = Encoding.UTF8.GetBytes(fileName);
					buf.WriteBlock(nameBytes);
					byte[] fileData = File.ReadAllBytes(this.GetFilePath());
					// Each of the two copies of md5 is preceded by the byte 16.
					buf.WriteByte(16);
					buf.WriteBytes(this.md5);
					buf.WriteByte(16);
					buf.WriteBytes(this.md5);
					byte[] pathBytes = Encoding.UTF8.GetBytes(this.GetFilePath());
					buf.WriteBlock(pathBytes);
					break;
				case FileState.Message:
					// The layout is a zero byte, the recipient id, then the text as a UTF-8 block;
					// GetText must not return null, because Encoding.UTF8.GetBytes throws on null.
					buf.WriteByte(0);
					buf.WriteUInt32(this.UserId);
					buf.WriteBlock(Encoding.UTF8.GetBytes(this.GetText()));
					break;
				case FileState.Accept:
					// The layout is the id of the user whose transfer is accepted, followed by
					// eight fixed bytes that end in 1.
					buf.WriteUInt32(this.UserId);
					buf.WriteBytes(new byte[]
					{
						0x00,
						0x00,
						0x00,
						0x00,
						0x00,
						0x00,
						0x00,
						0x01
					});
					break;
			}
			return buf.ToArray();
		}
	}
}
