/*
 * Parses a reply whose second byte selects one of two shapes. When that byte casts to the zero
 * FriendListMode value, a uint32 result code follows. Otherwise the remaining data is decoded as
 * UTF-8 text into message. Each Handle call sets only one of resultCode and message.
 */
using System.Text;

namespace ResultPackets
{
    class ResultPacket : ServerPacketBase
    {
        #region Fields

        private uint resultCode;

        private FriendListMode valueKind;

        private string message;

        #endregion Fields

        #region Properties

        public uint GetResultCode()
        {
            return resultCode;
        }

        public void SetResultCode(uint value)
        {
            resultCode = value;
        }

        public FriendListMode GetValueKind()
        {
            return valueKind;
        }

        public void SetValueKind(FriendListMode value)
        {
            valueKind = value;
        }

        public string GetMessage()
        {
            return message;
        }

        public void SetMessage(string value)
        {
            message = value;
        }

        #endregion Properties

        #region Constructors

        public ResultPacket(ServerPacketBase packet)
            : base(PacketKind.OfflineFile, (ConnectionSender)packet)
        {
        }

        #endregion Constructors

        #region Operations

        public override void Handle()
        {
            var reader = new PacketBuffer(Data);

            reader.ReadByte();
            // Any byte value converts to FriendListMode by this cast, and only 0 is treated
            // specially below.
            SetValueKind((FriendListMode)reader.ReadByte());

            // A value of 0 reads exactly four more bytes as the result code and leaves message
            // unchanged.
            if (GetValueKind() == 0)
            {
                SetResultCode(reader.ReadUInt32());
                return;
            }

            // A nonzero kind, for example 1, decodes the bytes from ReadBytes as UTF-8 and leaves
            // resultCode at its earlier value.
            SetMessage(Encoding.UTF8.GetString(reader.ReadBytes()));
        }

        #endregion Operations
    }
}
