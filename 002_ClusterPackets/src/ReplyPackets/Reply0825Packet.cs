/*
 * Wraps one server reply as a GamePacket built from the user, connection and raw data. JoaFJOige5o
 * is overridden with an empty body and does nothing.
 */
using ValdaRio.Framework;
using nniQ3kK84JiKd4pB9Sf;
using XgJXPiK7nFonoqYpDyr;

namespace ReplyPackets
{
    /// <summary>
    /// 回复0825
    /// </summary>
    class Reply0825Packet : GamePacket
    {
        public Reply0825Packet(QQUser user, ClientConnection connection, byte[] data) : base(user, connection, data) { }

        public override void JoaFJOige5o()
        {
        }
    }
}
