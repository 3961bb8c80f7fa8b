/*
 * Builds a group chat message payload for PacketCommand 0x2A from two writers. The outer writer
 * holds the t6ZzTOS4pV byte and the ewozMwJ0EP value. The inner writer holds the request bytes,
 * two ClusterIm values, a 14-byte constant, the current time, ContactId, the font settings and the
 * ClusterIm body, and the whole inner block goes to the outer writer last.
 */
using System;
using ValdaRio.Framework;
using ValdaRio.Framework.Entities;
using QVylDTqMrZK4Zm62tTD;
using BnhSmOKeqsuVl4VIMyi;
using dL8SlJqzmHt5dNLAd5N;

using QzPE2VKXv70FdONSkFw.GqNlRqKgp4p1xfaIlAD;
using PsrlgGKp6GmU8CrZFTK;


namespace ClusterChatPackets
{
    class ClusterImPacket : PacketBase
    {

        public uint ContactId { get => this.contactId; set => this.contactId = value; }
		uint contactId;
		public ClusterIM ClusterIm { get => this.clusterIm; set => this.clusterIm = value; }
		ClusterIM clusterIm;
		public FontStyle FontStyle { get => this.fontStyle; set => this.fontStyle = value; }
		FontStyle fontStyle;

        public ClusterImPacket(QQUser user): base(user,(PacketCommand)0x2A) { }

        //发群消息
        public override byte[] BuildPayload()
        {
            // A null FontStyle is replaced with a default one and stored back in the property, so
            // sAMhZ7jrpc is never called on null.
            if (FontStyle == null)//字体类型
                FontStyle = new FontStyle();

            PacketWriter outer = new PacketWriter();
            outer.QDfCRuCjtP0((byte)t6ZzTOS4pV());
            outer.xcECRakoUFE(ewozMwJ0EP());
            // ClusterIm must be set before building, because it is read three times below.
            PacketWriter inner = new PacketWriter();
            inner.dAACRxweFUy(new byte[2] { 0, 1 });//req类型
            inner.QDfCRuCjtP0(ClusterIm.oUFV8BU0vd()); //分片
            inner.QDfCRuCjtP0(ClusterIm.EiXVf9GTTf());
            inner.dAACRxweFUy(new byte[14] { 0, 0, 0, 0, 0, 0, 0x4D, 0x53, 0x47, 0, 0, 0, 0, 0 });//返回消息包头
            inner.aKACRAfnp2o(DateTime.Now);//时间
            inner.xcECRakoUFE(ContactId);
            FontStyle.sAMhZ7jrpc(inner);
            inner.dAACRxweFUy(ClusterIm.OmjVYpHB9g());
            // The inner bytes are finished before being handed to xAVCRtKkOgX. The outer layout is
            // therefore the two header fields followed by the inner block.
            outer.xAVCRtKkOgX(inner.JEFCRTtnyZJ());
            return outer.JEFCRTtnyZJ();
        }
    }
}
