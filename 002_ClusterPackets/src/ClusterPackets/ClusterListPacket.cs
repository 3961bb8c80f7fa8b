/*
 * Builds an outgoing request payload in a fixed order. It writes the kind byte and the packet
 * number, then the optional member QQ values, cluster ids and QqNumber. Each optional part is
 * appended only when it has been set, so a null list adds nothing.
 */
using System.Collections.Generic;
using System.Linq;
using ValdaRio.Framework;
using ValdaRio.Framework.Entities;

namespace ClusterPackets
{
    class ClusterListPacket : PacketBase
    {
        #region Fields

        private List<uint> clusterIds;

        private List<ClusterMember> clusterMembers;

        #endregion Fields

        #region Properties

        public uint QqNumber { get; set; }

        public List<uint> GetClusterIds()
        {
            return clusterIds;
        }

        public void SetClusterIds(List<uint> value)
        {
            clusterIds = value;
        }

        public List<ClusterMember> GetClusterMembers()
        {
            return clusterMembers;
        }

        public void SetClusterMembers(List<ClusterMember> value)
        {
            clusterMembers = value;
        }

        #endregion Properties

        #region Constructors

        public ClusterListPacket(QQClient client)
            : base(client, PacketKind.GetClusterNameCards)
        {
        }

        #endregion Constructors

        #region Operations

        public override byte[] BuildPayload()
        {
            // No count or separator is written between the parts, so the only sign of how many
            // values follow the number is the total payload length.
            PacketBuffer buf = new PacketBuffer();

            buf.Write((byte)GetKind());

            buf.Write(GetNumber());

            // Both null and empty lists add nothing. For example, two members and three ids add
            // five values after the number, with the members first.
            if (GetClusterMembers() != null)
            {
                GetClusterMembers().ForEach(m => buf.Write(m.QQ));
            }

            if (GetClusterIds() != null)
            {
                GetClusterIds().ForEach(t => buf.Write(t));
            }

            // QqNumber is appended only when it is above 10000. The default 0 and 10000 itself add
            // nothing, while 10001 is written.
            if (QqNumber > 10000u)
            {
                buf.Write(QqNumber);
            }

            return buf.ToArray();
        }

        #endregion Operations
    }
}
