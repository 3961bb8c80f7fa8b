/*
 * Builds a fixed-layout payload made of the kind byte, a constant byte 1, a zero uint32, and then
 * the counter value.
 */
using System.Linq;
using ValdaRio.Framework;

namespace CounterPackets
{
    class CounterRequestPacket : PacketBase
    {
        private uint counter;

        public uint GetCounter()
        {
            return counter;
        }

        public void SetCounter(uint value)
        {
            counter = value;
        }

        public CounterRequestPacket(QQClient client)
            : base(client, PacketKind.Counter)
        {
        }

        public override byte[] BuildPayload()
        {
            PacketBuffer buf = new PacketBuffer();
            buf.Write((byte)GetKind());
            buf.Write((byte)1);
            buf.Write(0u);
            // The counter should be set with SetCounter before building. If it never is, the
            // field's default 0 is written.
            buf.Write(GetCounter());
            return buf.ToArray();
        }
    }
}
