/*
 * Parses a server reply that carries one external member record and stores it in the contact
 * list's external members. After the skipped byte and the status byte, only status 0 proceeds. A
 * new ExternalMember then reads itself from the buffer, and any matching existing entries are
 * removed before it is added. Handle never sets clusterId or ExternalId.
 */
using ValdaRio.Framework;

namespace ExternalMemberPackets
{
    class ExternalMemberPacket : ServerPacketBase
    {
        #region Fields

        private byte status;

        private uint clusterId;

        private ExternalMember memberEntry;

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

        public uint GetClusterId()
        {
            return clusterId;
        }

        public void SetClusterId(uint value)
        {
            clusterId = value;
        }

        public uint ExternalId { get; set; }

        public ExternalMember GetMemberEntry()
        {
            return memberEntry;
        }

        public void SetMemberEntry(ExternalMember value)
        {
            memberEntry = value;
        }

        #endregion Properties

        #region Constructors

        public ExternalMemberPacket(ServerPacketBase packet)
            : base(PacketKind.VerifySecurityQuestion, (ConnectionSender)packet)
        {
        }

        #endregion Constructors

        #region Operations

        public override void Handle()
        {
            PacketBuffer buf = new PacketBuffer(Data);
            buf.ReadByte();
            SetStatus(buf.ReadByte());

            if (GetStatus() != 0) return;

            SetMemberEntry(new ExternalMember());
            GetMemberEntry().Read(buf);
            // RemoveAll must run before Add. The predicate compares against GetMemberEntry, so
            // adding first would also remove the new entry whenever its flag is 512.
            GetContactList().GetExternalMembers().RemoveAll(MatchesMemberEntry);
            GetContactList().GetExternalMembers().Add(GetMemberEntry());
        }

        private bool MatchesMemberEntry(ExternalMember member)
        {
            // A member matches only when its flag is 512 and both its group id and its uin equal
            // the new entry's. For example, an entry with the same group and uin but flag 0 is
            // kept.
            return member.GetFlag() == 512 && member.GetGroupId() == GetMemberEntry().GetGroupId() && member.GetUin() == GetMemberEntry().GetUin();
        }

        #endregion Operations
    }
}
