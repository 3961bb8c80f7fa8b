/*
 * Builds a PacketId.GroupRequest packet from a writer supplied by the caller. The header holds
 * only SessionId. The payload holds CommandCode followed by the bytes that HejCRS67DAi on that
 * writer returns for ItemIndex.
 */
using ValdaRio.Framework;
using dL8SlJqzmHt5dNLAd5N;
using IJ69o1o8onqowyPMhno;
using GemvxGq0Hmg1ea1oKHa;
using DGoA0KOENXK9OSYFxA3;

namespace BufferPackets
{
    /// <summary>
    ///群临时会话协议
    /// </summary>
    class BufferedDataPacket : IPacketBuilder
    {
        /// <summary>
        /// Set once in the constructor and read again on every BuildPayload call.
        /// </summary>
        private PacketWriter source;
        public uint SessionId { get => this.sessionId; set => this.sessionId = value; }
        uint sessionId;
        public ushort CommandCode { get => this.commandCode; set => this.commandCode = value; }
        ushort commandCode;
        public uint ItemIndex { get => this.itemIndex; set => this.itemIndex = value; }
        uint itemIndex;

        public BufferedDataPacket(QQUser user, PacketWriter source) : base(user, PacketId.GroupRequest, false)
        {
            this.source = source;
        }

        /// <summary>
        /// 构造群临时会话协议
        /// </summary>
        public override byte[] BuildPayload()
        {
            PacketWriter buf = new PacketWriter();
            buf.lMnCRONZH5I(CommandCode);
            // The result depends on the contents of source and on ItemIndex at call time, so
            // ItemIndex must be set before building.
            buf.dAACRxweFUy(source.HejCRS67DAi(ItemIndex));
            return buf.JEFCRTtnyZJ();
        }

        /// <summary>
        /// 构造获取群成员临时会话token
        /// </summary>
        public override byte[] BuildHeader()
        {
            PacketWriter buf = new PacketWriter();
            // SessionId is the only header field, and its default 0 is written if it was never
            // set.
            buf.xcECRakoUFE(SessionId);
            return buf.JEFCRTtnyZJ();
        }
    }
}
