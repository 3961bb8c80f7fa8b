/*
 * Parses a server reply about one cluster and refreshes the matching cluster in the contact list.
 * Handle skips a leading byte and reads a status byte, and continues only when the status is 0. It
 * then reads a cluster id and looks it up among the contact list's clusters. If the cluster is
 * found, the next uint32 and the rest of the buffer go to that cluster's two Update overloads, and
 * the capacity and the returned member list are stored on the packet. When the status is nonzero
 * or the id is unknown, the later fields keep whatever values they already had.
 */
using System.Collections.Generic;
using System.Linq;
using ValdaRio.Framework;
using ValdaRio.Framework.Entities;

namespace ClusterJoinPackets
{
    class ClusterJoinPacket : ServerPacketBase
    {
        #region Fields

        private byte status;

        private Cluster cluster;

        private uint clusterId;

        private uint memberId;

        private uint capacity;

        private List<ClusterMember> members;

        #endregion Fields

        #region Properties

        public byte GetStatus()
        {
            return status;
        }

        public void SetStatus(byte value)
        {
            status = value;
        }

        public Cluster GetCluster()
        {
            return cluster;
        }

        public void SetCluster(Cluster value)
        {
            cluster = value;
        }

        public uint GetClusterId()
        {
            return clusterId;
        }

        public void SetClusterId(uint value)
        {
            clusterId = value;
        }

        public uint GetMemberId()
        {
            return memberId;
        }

        public void SetMemberId(uint value)
        {
            memberId = value;
        }

        public uint GetCapacity()
        {
            return capacity;
        }

        public void SetCapacity(uint value)
        {
            capacity = value;
        }

        public List<ClusterMember> GetMembers()
        {
            return members;
        }

        public void SetMembers(List<ClusterMember> value)
        {
            members = value;
        }

        #endregion Properties

        #region Constructors

        public ClusterJoinPacket(ServerPacketBase packet)
            : base(PacketKind.GetCluster, (ConnectionSender)packet)
        {
        }

        #endregion Constructors

        #region Operations

        public override void Handle()
        {
            PacketBuffer buf = new PacketBuffer(Data);

            // The first byte is read only to move past it, so the status is taken from the second
            // byte.
            buf.ReadByte();
            SetStatus(buf.ReadByte());

            // Any nonzero status ends parsing before the cluster id, so cluster, capacity and
            // members are not touched.
            if (GetStatus() != 0)
            {
                return;
            }

            SetClusterId(buf.ReadUInt32());
            // FirstOrDefault yields null when no known cluster has this id, for example id 42 with
            // no cluster 42 in the list.
            SetCluster(GetContactList().Clusters.FirstOrDefault(a => a.GetClusterId() == GetClusterId()));

            // Returning here leaves the rest of the buffer unread and the contact list unchanged.
            if (GetCluster() == null)
            {
                return;
            }

            // The order of reads matters: this uint32 must be consumed before capacity, because
            // Update(buf) reads whatever follows capacity.
            GetCluster().Update(buf.ReadUInt32());
            SetCapacity(buf.ReadUInt32());

            // The members field holds the list returned by the cluster's buffer-reading Update.
            SetMembers(GetCluster().Update(buf));
        }

        #endregion Operations
    }
}
