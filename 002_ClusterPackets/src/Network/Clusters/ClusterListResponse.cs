/*
 * Builds the request that lists the user's groups: a fixed eight-byte header, a 16-bit group
 * count, then each group id as 32 bits in ascending order.
 */
namespace Network.Clusters
{
	using ValdaRio.Framework;
	using ValdaRio.Framework.Entities;
	using System;
	using System.Linq;

	internal class ClusterListResponse : ClientConnection
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public ClusterListResponse(QQUser user) : base(user, PacketOpcode.PacketId.ClusterList, false)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override byte[] BuildPayload()
		{
			PacketWriter buf = new PacketWriter();
			buf.WriteBytes(new byte[]
			{
				0x00,
				0x01,
				0x01,
				0x00,
				0x00,
				0x00,
				0x00,
				0x04
			});
			// The cast keeps only the low 16 bits, so 65,536 groups would be sent as a count of 0.
			buf.WriteUInt16((ushort)GetUser().Clusters.Count());
			// For group ids 30, 7 and 12, the ids follow the count as 7, 12, 30.
			GetUser().Clusters.OrderBy(cluster => cluster.GetId()).ToList().ForEach(delegate(Cluster c)
			{
				buf.WriteUInt32(c.GetId());
			});
			return buf.ToArray();
		}
	}
}
