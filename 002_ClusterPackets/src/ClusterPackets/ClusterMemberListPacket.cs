/*
 * Builds the payload for PacketCommand 0xC. It writes the t6ZzTOS4pV byte and the ewozMwJ0EP
 * value. After those it writes either TargetId alone or up to 30 member QQ numbers taken from the
 * matching cluster.
 */
using System.Collections.Generic;
using System.Linq;
using ValdaRio.Framework;
using ValdaRio.Framework.Entities;
using QVylDTqMrZK4Zm62tTD;
using BnhSmOKeqsuVl4VIMyi;
using dL8SlJqzmHt5dNLAd5N;

using QzPE2VKXv70FdONSkFw.GqNlRqKgp4p1xfaIlAD;
using PsrlgGKp6GmU8CrZFTK;


namespace ClusterPackets
{
    class ClusterMemberListPacket: PacketBase
    {
        public uint TargetId { get => this.targetId; set => this.targetId = value; }
		uint targetId;
		public ClusterMemberListPacket(QQUser user): base(user, (PacketCommand)0xC)
        {
        }

        //构造群成员列表
        public override byte[] BuildPayload()
        {
            PacketWriter buf = new PacketWriter();
            buf.QDfCRuCjtP0((byte)t6ZzTOS4pV());
            buf.xcECRakoUFE(ewozMwJ0EP());
           
            // A TargetId of 0 counts as unset, so the member list is written in its place.
            if (TargetId > 0)
            {
            	buf.xcECRakoUFE(TargetId);
            }
            else
            {
	            // Takes the first cluster whose vD1pPRO0Id() equals ewozMwJ0EP() and keeps the
	            // members with a null Nick. These are sorted by QQ ascending and cut to 30, so 45
	            // such members yield the 30 lowest QQ numbers. With no such cluster yet, none are
	            // written.
	            List<ClusterMember> members = (zQSQwxrPJe().Clusters.FirstOrDefault(c => c.vD1pPRO0Id() == ewozMwJ0EP())?.members ?? new List<ClusterMember>())
	            	.Where(m => m.Nick == null)
	                .OrderBy(m => m.QQ)
	                .Take(30)
	                .ToList();
	            // Each QQ is written in sorted order, and an empty list adds nothing after the
	            // first two fields.
	            members.ForEach(m => buf.xcECRakoUFE(m.QQ));
            }
			return buf.JEFCRTtnyZJ();
        }
    }
}
