/*
 * Builds the payload for PacketCommand 0x72 as three fields in a fixed order: the t6ZzTOS4pV byte,
 * the ewozMwJ0EP value and ExtraId.
 */
using ValdaRio.Framework;
using ValdaRio.Framework.Entities;
using QVylDTqMrZK4Zm62tTD;
using BnhSmOKeqsuVl4VIMyi;
using dL8SlJqzmHt5dNLAd5N;

using QzPE2VKXv70FdONSkFw.GqNlRqKgp4p1xfaIlAD;
using PsrlgGKp6GmU8CrZFTK;


namespace PlayerIdPackets
{
    class ExtraIdPacket : PacketBase
    {
        public uint ExtraId { get => this.extraId; set => this.extraId = value; }
		uint extraId;
        public ExtraIdPacket(QQUser user): base(user, (PacketCommand)0x72) //IM_JOIN_GROUP
        {
        }

        //构造发送加入群消息
        public override byte[] BuildPayload()
        {
            PacketWriter buf = new PacketWriter();
            buf.QDfCRuCjtP0((byte)t6ZzTOS4pV());
            buf.xcECRakoUFE(ewozMwJ0EP());
            // ExtraId is written as is, with 0 written when it was never set.
            buf.xcECRakoUFE(ExtraId);
            return buf.JEFCRTtnyZJ();
        }
    }
}
