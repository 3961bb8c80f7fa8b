/*
 * Parses one group-chat notification packet from Data. JoaFJOige5o first reads a fixed header:
 * cluster id, request id, source id, a 4-byte token, a member count and the command. It then
 * switches on the command to read the rest of the body. Most branches look up the cluster, member
 * or friend named in the packet in the collections on the object returned by zQSQwxrPJe(), and
 * build a new object when none is found. Results are left on fields for callers to read through
 * the Get methods, so JoaFJOige5o must run first, and fields the chosen command never touches keep
 * their defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using ValdaRio.Framework;
using ValdaRio.Framework.Entities;
using ValdaRio.Framework.SDK;
namespace ClusterCommandPackets
{
	/// <summary>
	/// Holds every parsed value as a plain field with a Get/Set pair; the fields are written only
	/// by JoaFJOige5o or by callers through the setters.
	/// </summary>
	internal class ClusterCommandPacket : GamePacket
	{
		/// <summary>
		/// JoaFJOige5o never assigns this field; it changes only through SetHeaderFlag.
		/// </summary>
		private byte headerFlag;
		/// <summary>
		/// Taken from the header, this is the key most branches use to find the cluster in
		/// Clusters, and the id given to any Cluster created here.
		/// </summary>
		private uint clusterId;
		private uint requestId;
		private uint sourceId;
		private byte[] token;
		private ushort memberCount;
		private ClusterCommand command;
		/// <summary>
		/// Set only for Speak and SpeakEcho.
		/// </summary>
		private AppearanceData responder;
		private ClusterIM clusterMessage;
		private Friend currentFriend;
		private string announcement;
		/// <summary>
		/// Reused by several branches: the friend id for CheckFriendChatSetting, the first id for
		/// MemberListSync, and the last id read for PrepareLocalizeCluster.
		/// </summary>
		private uint qq;
		private string clusterName;
		private ClusterMember currentMember;
		private Cluster currentCluster;
		private ClusterMember operatorMember;
		/// <summary>
		/// Written only by the PrepareLocalizeCluster branch.
		/// </summary>
		private uint counter;
		private uint senderQq;
		private string remark;
		private string description;
		private byte[] image;
		private string alias;
		private byte[] extraData;
		/// <summary>
		/// Written only by the TipOffFailed branch, where the value 3 means one more member id
		/// follows.
		/// </summary>
		private byte role;
		private string location;
		private IPAddress localAddress;
		private IPAddress remoteAddress;
		private byte[] messageBody;
		private byte[] messageExtra;
		/// <summary>
		/// Created only by the TipOffSendPic1 branch.
		/// </summary>
		private ClusterEventArgs clusterEvent;
		private byte subCommand;
		private DateTime timestamp;
		/// <summary>
		/// Filled only by MemberListSync with sub-command 3; for every other command it keeps its
		/// default of null.
		/// </summary>
		private List<uint> memberIds;
		public byte GetHeaderFlag()
		{
			return this.headerFlag;
		}
		public void SetHeaderFlag(byte value)
		{
			this.headerFlag = value;
		}
		public uint GetClusterId()
		{
			return this.clusterId;
		}
		public void SetClusterId(uint value)
		{
			this.clusterId = value;
		}
		public uint GetRequestId()
		{
			return this.requestId;
		}
		public void SetRequestId(uint value)
		{
			this.requestId = value;
		}
		public uint GetSourceId()
		{
			return this.sourceId;
		}
		public void SetSourceId(uint value)
		{
			this.sourceId = value;
		}
		public byte[] GetToken()
		{
			return this.token;
		}
		public void SetToken(byte[] value)
		{
			this.token = value;
		}
		public ushort GetMemberCount()
		{
			return this.memberCount;
		}
		public void SetMemberCount(ushort value)
		{
			this.memberCount = value;
		}
		public ClusterCommand GetCommand()
		{
			return this.command;
		}
		public void SetCommand(ClusterCommand value)
		{
			this.command = value;
		}
		public AppearanceData GetResponder()
		{
			return this.responder;
		}
		public void SetResponder(AppearanceData value)
		{
			this.responder = value;
		}
		public ClusterIM GetClusterMessage()
		{
			return this.clusterMessage;
		}
		public void SetClusterMessage(ClusterIM value)
		{
			this.clusterMessage = value;
		}
		public Friend GetCurrentFriend()
		{
			return this.currentFriend;
		}
		public void SetCurrentFriend(Friend value)
		{
			this.currentFriend = value;
		}
		public string GetAnnouncement()
		{
			return this.announcement;
		}
		public void SetAnnouncement(string value)
		{
			this.announcement = value;
		}
		public uint QQ
		{
			get
			{
				return this.qq;
			}
			set
			{
				this.qq = value;
			}
		}
		public string GetClusterName()
		{
			return this.clusterName;
		}
		public void SetClusterName(string value)
		{
			this.clusterName = value;
		}
		public ClusterMember GetCurrentMember()
		{
			return this.currentMember;
		}
		public void SetCurrentMember(ClusterMember value)
		{
			this.currentMember = value;
		}
		public Cluster GetCurrentCluster()
		{
			return this.currentCluster;
		}
		public void SetCurrentCluster(Cluster value)
		{
			this.currentCluster = value;
		}
		public ClusterMember GetOperatorMember()
		{
			return this.operatorMember;
		}
		public void SetOperatorMember(ClusterMember value)
		{
			this.operatorMember = value;
		}
		/// <summary>
		/// Only hands its arguments to the base class; nothing is parsed until JoaFJOige5o runs.
		/// </summary>
		public ClusterCommandPacket(QQUser user, ClientConnection peer, byte[] data) : base(user, peer, data)
		{
		}
		/// <summary>
		/// Reads the header, then the command-specific body, filling fields and in some branches
		/// changing the Clusters, members or XpEC6YOOHMd collections reached through zQSQwxrPJe().
		/// </summary>
		public override void JoaFJOige5o()
		{
			// Every read below is taken from this reader in sequence, so reads whose value is
			// dropped must stay in place or every later field comes from the wrong position.
			PacketWriter r = new PacketWriter(this.Data);
			this.SetClusterId(r.G9nCR52YiYJ());
			this.SetRequestId(r.G9nCR52YiYJ());
			this.SetSourceId(r.G9nCR52YiYJ());
			this.SetToken(r.HejCRS67DAi(4u));
			this.SetMemberCount(r.S50CRmxENIs());
			// The command is cast from the same kind of read as the member count; a value with no
			// case reaches default and the body is left unread.
			this.SetCommand((ClusterCommand)r.S50CRmxENIs());
			switch (this.GetCommand())
			{
				case ClusterCommand.Speak:
				case ClusterCommand.SpeakEcho:
					// The two bytes read first are dropped, then the new AppearanceData reads
					// itself from the same reader through RKbqlkbZcA, which also receives
					// x7nQLnXhQB().
					r.HejCRS67DAi(2u);
					this.SetResponder(new AppearanceData());
					this.GetResponder().RKbqlkbZcA(r, this.x7nQLnXhQB());
					return;

				case ClusterCommand.SpeakConfirm:
					{
						uint memberQq;
						// Like most branches, the body opens with an S50CRmxENIs read and an
						// iOZCLEj9cLK read whose values are not kept.
						r.S50CRmxENIs();
						r.iOZCLEj9cLK();
						uint externalId = r.G9nCR52YiYJ();
						// If the header id is not in Clusters, the new Cluster gets that id and
						// externalId but is not added to Clusters, so it exists only on this
						// packet.
						this.SetCurrentCluster(this.zQSQwxrPJe().Clusters.FirstOrDefault(c => c.vD1pPRO0Id() == this.GetClusterId()));
						if (this.GetCurrentCluster() == null)
						{
							Cluster cluster = new Cluster();
							cluster.v9FpKCRigE(this.GetClusterId());
							cluster.ExternalId = externalId;
							this.SetCurrentCluster(cluster);
						}
						r.hLxCRkBGNsT();
						memberQq = r.G9nCR52YiYJ();
						// A member missing from the cluster is added to its members list, which
						// may belong to the cluster just created above rather than to a stored
						// one.
						this.SetCurrentMember(this.GetCurrentCluster().members.FirstOrDefault(m => m.QQ == memberQq));
						if (this.GetCurrentMember() == null)
						{
							ClusterMember member = new ClusterMember();
							member.QQ = memberQq;
							this.SetCurrentMember(member);
							this.GetCurrentCluster().members.Add(this.GetCurrentMember());
						}
						r.hLxCRkBGNsT();
						memberQq = r.G9nCR52YiYJ();
						// Unlike the current member, an operator made here is not added to the
						// cluster's members.
						this.SetOperatorMember(this.GetCurrentCluster().members.FirstOrDefault(m => m.QQ == memberQq));
						if (this.GetOperatorMember() == null)
						{
							ClusterMember operatorMember = new ClusterMember();
							operatorMember.QQ = memberQq;
							this.SetOperatorMember(operatorMember);
						}
						break;
					}

				case ClusterCommand.TipOffFailed:
					{
						uint memberQq;
						r.S50CRmxENIs();
						r.iOZCLEj9cLK();
						uint externalId = r.G9nCR52YiYJ();
						r.hLxCRkBGNsT();
						this.SetCurrentCluster(this.zQSQwxrPJe().Clusters.FirstOrDefault(c => c.vD1pPRO0Id() == this.GetClusterId()));
						if (this.GetCurrentCluster() == null)
						{
							Cluster cluster = new Cluster();
							cluster.v9FpKCRigE(this.GetClusterId());
							cluster.ExternalId = externalId;
							this.SetCurrentCluster(cluster);
						}
						memberQq = r.G9nCR52YiYJ();
						this.SetRole(r.hLxCRkBGNsT());
						this.SetCurrentMember(this.GetCurrentCluster().members.FirstOrDefault(cm => cm.QQ == memberQq));
						// Checking for the account's own QQ comes first: if it matches, the whole
						// cluster leaves Clusters; otherwise a known member is removed from the
						// cluster, and an unknown id just gets a new ClusterMember to carry it.
						if (memberQq == this.zQSQwxrPJe().QQ)
						{
							this.zQSQwxrPJe().Clusters.Remove(this.GetCurrentCluster());
						}
						else if (this.GetCurrentMember() != null)
						{
							this.GetCurrentCluster().members.Remove(this.GetCurrentMember());
						}
						else
						{
							ClusterMember member = new ClusterMember();
							member.QQ = memberQq;
							this.SetCurrentMember(member);
						}
						// Only role 3 reads another id for the operator; with any other role
						// operatorMember stays null.
						if (this.GetRole() == 3)
						{
							memberQq = r.G9nCR52YiYJ();
							this.SetOperatorMember(this.GetCurrentCluster().members.FirstOrDefault(cm => cm.QQ == memberQq));
							if (this.GetOperatorMember() == null)
							{
								ClusterMember operatorMember = new ClusterMember();
								operatorMember.QQ = memberQq;
								this.SetOperatorMember(operatorMember);
							}
						}
						break;
					}

				case ClusterCommand.TipOffPicSucceed:
					{
						r.S50CRmxENIs();
						r.iOZCLEj9cLK();
						ClusterIM message = new ClusterIM();
						message.PvuV3rsU0S(this.GetClusterId());
						this.SetClusterMessage(message);
						// Mb4V0NXXlD fills the message from the reader, and the cluster is then
						// looked up by hmsViNBur7() instead of the header id; a missing cluster is
						// still created with the header id and is not stored.
						this.GetClusterMessage().Mb4V0NXXlD(r);
						this.SetCurrentCluster(this.zQSQwxrPJe().Clusters.FirstOrDefault(c => c.vD1pPRO0Id() == this.GetClusterMessage().hmsViNBur7()));
						if (this.GetCurrentCluster() == null)
						{
							Cluster cluster = new Cluster();
							cluster.v9FpKCRigE(this.GetClusterId());
							this.SetCurrentCluster(cluster);
						}
						// The sender is matched by the message's Sender; a ClusterMember made on a
						// miss is not added to members.
						this.SetCurrentMember(this.GetCurrentCluster().members.FirstOrDefault(m => m.QQ == this.GetClusterMessage().Sender));
						if (this.GetCurrentMember() == null)
						{
							ClusterMember member = new ClusterMember();
							member.QQ = this.GetClusterMessage().Sender;
							this.SetCurrentMember(member);
						}
						break;
					}

				case ClusterCommand.TipOffPicFailed:
					{
						r.S50CRmxENIs();
						r.iOZCLEj9cLK();
						uint externalId = r.G9nCR52YiYJ();
						this.SetCurrentCluster(this.zQSQwxrPJe().Clusters.FirstOrDefault(c => c.vD1pPRO0Id() == this.GetClusterId()));
						if (this.GetCurrentCluster() == null)
						{
							Cluster cluster = new Cluster();
							cluster.v9FpKCRigE(this.GetClusterId());
							cluster.ExternalId = externalId;
							this.SetCurrentCluster(cluster);
						}
						r.hLxCRkBGNsT();
						// The first of these two bytes is dropped; the second chooses how the
						// member's value is updated below.
						byte flag = r.hLxCRkBGNsT();
						uint memberQq = r.G9nCR52YiYJ();
						this.SetCurrentMember(this.GetCurrentCluster().members.FirstOrDefault(cm => cm.QQ == memberQq));
						if (this.GetCurrentMember() == null)
						{
							ClusterMember newMember = new ClusterMember();
							newMember.QQ = memberQq;
							this.SetCurrentMember(newMember);
						}
						// With flag 1 the bit is ORed into the ct3V1dTWQo value, so 0x04 becomes
						// 0x05; any other flag is ANDed in, so flag 0 turns any value into 0 and
						// flag 2 keeps only that bit.
						if (flag == 1)
						{
							ClusterMember member = this.GetCurrentMember();
							member.h9dVmk5GnM((byte)(member.ct3V1dTWQo() | flag));
						}
						else
						{
							ClusterMember member = this.GetCurrentMember();
							member.h9dVmk5GnM((byte)(member.ct3V1dTWQo() & flag));
						}
						// A trailing byte is read and dropped.
						r.hLxCRkBGNsT();
						break;
					}

				case ClusterCommand.TipOffSendPic1:
					{
						r.S50CRmxENIs();
						r.iOZCLEj9cLK();
						uint externalId = r.G9nCR52YiYJ();
						// The event object exists before the cluster lookup and gets the resolved
						// cluster right after it.
						this.SetClusterEvent(new ClusterEventArgs());
						this.SetCurrentCluster(this.zQSQwxrPJe().Clusters.FirstOrDefault(c => c.vD1pPRO0Id() == this.GetClusterId()));
						if (this.GetCurrentCluster() == null)
						{
							Cluster cluster = new Cluster();
							cluster.v9FpKCRigE(this.GetClusterId());
							cluster.ExternalId = externalId;
							this.SetCurrentCluster(cluster);
						}
						this.GetClusterEvent().Cluster = this.GetCurrentCluster();
						// Five bytes are skipped before the date and five more before the QQ
						// number.
						r.HejCRS67DAi(5u);
						this.GetClusterEvent().DateTime = r.hSrCLCilvAN();
						r.HejCRS67DAi(5u);
						this.GetClusterEvent().QQ = r.G9nCR52YiYJ();
						// The length read counts two bytes that the next, dropped read accounts
						// for: a length of 10 decodes 8 bytes as UTF-8, while 0, 1 or 2 read
						// nothing and give an empty string, which also keeps length - 2u from
						// wrapping below zero.
						uint length = r.S50CRmxENIs();
						r.S50CRmxENIs();
						this.GetClusterEvent().XML = length > 2u ? Encoding.UTF8.GetString(r.HejCRS67DAi(length - 2u)) : string.Empty;
						break;
					}

				// This branch only resolves the cluster; like most branches, a cluster it creates
				// is not stored.
				case ClusterCommand.NewClusterInvite3_1:
					{
						r.S50CRmxENIs();
						r.iOZCLEj9cLK();
						uint externalId = r.G9nCR52YiYJ();
						this.SetCurrentCluster(this.zQSQwxrPJe().Clusters.FirstOrDefault(c => c.vD1pPRO0Id() == this.GetClusterId()));
						if (this.GetCurrentCluster() == null)
						{
							Cluster cluster = new Cluster();
							cluster.v9FpKCRigE(this.GetClusterId());
							cluster.ExternalId = externalId;
							this.SetCurrentCluster(cluster);
						}
						break;
					}

				case ClusterCommand.TipOffPicSendPic2:
					{
						r.S50CRmxENIs();
						r.iOZCLEj9cLK();
						r.hLxCRkBGNsT();
						// The byte just read is passed straight to gdGCRyemh2T when reading the
						// location string.
						byte locationLen = r.hLxCRkBGNsT();
						this.SetLocation(r.gdGCRyemh2T(locationLen));
						// Each uint is widened to long for the IPAddress(long) constructor, which
						// takes the lowest byte as the first octet, so 0x0100007F gives 127.0.0.1.
						this.SetLocalAddress(new IPAddress((long)r.G9nCR52YiYJ()));
						this.SetRemoteAddress(new IPAddress((long)r.G9nCR52YiYJ()));
						break;
					}

				case ClusterCommand.CheckFriendChatSetting:
					{
						r.S50CRmxENIs();
						r.iOZCLEj9cLK();
						this.QQ = r.G9nCR52YiYJ();
						// A friend created on a miss is not added to Friends; its Signature is
						// then filled from the reader by JpyGU8WBrq.
						this.SetCurrentFriend(this.zQSQwxrPJe().Friends.FirstOrDefault(f => f.QQ == this.QQ));
						if (this.GetCurrentFriend() == null)
						{
							Friend friend = new Friend();
							friend.QQ = this.QQ;
							this.SetCurrentFriend(friend);
						}
						this.GetCurrentFriend().Signature.JpyGU8WBrq(r);
						break;
					}

				case ClusterCommand.SendImage1:
					{
						r.S50CRmxENIs();
						r.iOZCLEj9cLK();
						ClusterIM message = new ClusterIM();
						message.PvuV3rsU0S(this.GetClusterId());
						this.SetClusterMessage(message);
						// G6ZVoa6Qmp receives both the reader and the SaveImage value, and fills
						// the message before the cluster lookup relies on hmsViNBur7().
						this.GetClusterMessage().G6ZVoa6Qmp(r, this.zQSQwxrPJe().SaveImage);
						// Holding the lock on Clusters keeps the lookup and the add together
						// against other code that locks the same list, so this branch stores a
						// missing cluster instead of keeping it local.
						lock (this.zQSQwxrPJe().Clusters)
						{
							this.SetCurrentCluster(this.zQSQwxrPJe().Clusters.FirstOrDefault(c => c.vD1pPRO0Id() == this.GetClusterMessage().hmsViNBur7()));
							if (this.GetCurrentCluster() == null)
							{
								Cluster cluster = new Cluster();
								cluster.v9FpKCRigE(this.GetClusterId());
								this.SetCurrentCluster(cluster);
								this.zQSQwxrPJe().Clusters.Add(this.GetCurrentCluster());
							}
						}
						// A sender missing from members gets a new ClusterMember that is not added
						// to the cluster.
						this.SetCurrentMember(this.GetCurrentCluster().members.FirstOrDefault(m => m.QQ == this.GetClusterMessage().Sender));
						if (this.GetCurrentMember() == null)
						{
							ClusterMember member = new ClusterMember();
							member.QQ = this.GetClusterMessage().Sender;
							this.SetCurrentMember(member);
						}
						break;
					}

				case ClusterCommand.SendImage2:
					r.S50CRmxENIs();
					r.iOZCLEj9cLK();
					// This message gets no cluster id, and no cluster or member lookup follows;
					// gIfVFFe2Tq fills it from the reader and SaveImage.
					this.SetClusterMessage(new ClusterIM());
					this.GetClusterMessage().gIfVFFe2Tq(r, this.zQSQwxrPJe().SaveImage);
					break;

				case ClusterCommand.NewClusterCreate:
					{
						r.S50CRmxENIs();
						r.iOZCLEj9cLK();
						// The cluster found or created here is not added to Clusters.
						this.SetCurrentCluster(this.zQSQwxrPJe().Clusters.FirstOrDefault(c => c.vD1pPRO0Id() == this.GetClusterId()));
						if (this.GetCurrentCluster() == null)
						{
							Cluster cluster = new Cluster();
							cluster.v9FpKCRigE(this.GetClusterId());
							this.SetCurrentCluster(cluster);
						}
						uint createTime = r.G9nCR52YiYJ();
						r.hLxCRkBGNsT();
						this.SetSenderQq(r.G9nCR52YiYJ());
						// A titleLen of 0 gives an empty remark without reading; a titleLen of 6
						// decodes the next 6 bytes as UTF-8.
						byte titleLen = r.hLxCRkBGNsT();
						if (titleLen > 0)
						{
							this.SetRemark(Encoding.UTF8.GetString(r.HejCRS67DAi(titleLen)));
						}
						else
						{
							this.SetRemark(string.Empty);
						}
						this.SetDescription(Encoding.UTF8.GetString(r.iOZCLEj9cLK()));
						this.SetImage(r.iOZCLEj9cLK());
						// The appended record carries the value 2 set through m4uGwr9VSp, the
						// cluster's id, the createTime read above as ExternalId, the sender and
						// the same image array.
						List<ClusterRecord> records = this.zQSQwxrPJe().XpEC6YOOHMd;
						ClusterRecord record = new ClusterRecord();
						record.m4uGwr9VSp(2);
						record.nCEG1Fbdix(this.GetCurrentCluster().vD1pPRO0Id());
						record.ExternalId = createTime;
						record.QQ = this.GetSenderQq();
						record.IAfGzOT1Th(this.GetImage());
						records.Add(record);
						break;
					}

				case ClusterCommand.NewClusterInvite:
					{
						r.S50CRmxENIs();
						r.iOZCLEj9cLK();
						uint newClusterCreateTime = r.G9nCR52YiYJ();
						r.hLxCRkBGNsT();
						// The lookup-and-add runs under the Clusters lock, so a missing cluster is
						// stored with the read time as its ExternalId.
						lock (this.zQSQwxrPJe().Clusters)
						{
							this.SetCurrentCluster(this.zQSQwxrPJe().Clusters.FirstOrDefault(c => c.vD1pPRO0Id() == this.GetClusterId()));
							if (this.GetCurrentCluster() == null)
							{
								Cluster cluster = new Cluster();
								cluster.v9FpKCRigE(this.GetClusterId());
								cluster.ExternalId = newClusterCreateTime;
								this.SetCurrentCluster(cluster);
								this.zQSQwxrPJe().Clusters.Add(this.GetCurrentCluster());
							}
						}
						// The current member is built from the account's own QQ and NickName, not
						// looked up in members, and the operator is a new ClusterMember holding
						// only the id read next.
						ClusterMember inviteMemberSelf = new ClusterMember();
						inviteMemberSelf.QQ = this.zQSQwxrPJe().QQ;
						inviteMemberSelf.Nick = this.zQSQwxrPJe().NickName;
						this.SetCurrentMember(inviteMemberSelf);
						ClusterMember inviteMemberOther = new ClusterMember();
						inviteMemberOther.QQ = r.G9nCR52YiYJ();
						this.SetOperatorMember(inviteMemberOther);
						r.hLxCRkBGNsT();
						this.SetClusterName(Encoding.UTF8.GetString(r.iOZCLEj9cLK()));
						break;
					}

				case ClusterCommand.NewClusterInvite2:
					{
						// This branch never consults Clusters: it always builds a new Cluster from
						// the header id and the ExternalId read here.
						r.HejCRS67DAi(2u);
						r.iOZCLEj9cLK();
						Cluster inviteCluster = new Cluster();
						inviteCluster.v9FpKCRigE(this.GetClusterId());
						inviteCluster.ExternalId = r.G9nCR52YiYJ();
						this.SetCurrentCluster(inviteCluster);
						ClusterMember inviteMemberSelf = new ClusterMember();
						inviteMemberSelf.QQ = this.zQSQwxrPJe().QQ;
						inviteMemberSelf.Nick = this.zQSQwxrPJe().NickName;
						this.SetCurrentMember(inviteMemberSelf);
						r.hLxCRkBGNsT();
						ClusterMember inviteMemberOther = new ClusterMember();
						inviteMemberOther.QQ = r.G9nCR52YiYJ();
						this.SetOperatorMember(inviteMemberOther);
						// The byte just read is passed straight to gdGCRyemh2T when reading the
						// alias.
						byte aliasLen = r.hLxCRkBGNsT();
						this.SetAlias(r.gdGCRyemh2T(aliasLen));
						this.SetExtraData(r.iOZCLEj9cLK());
						break;
					}

				case ClusterCommand.NewClusterKickPack:
				case ClusterCommand.NewClusterKickPack2:
					{
						r.HejCRS67DAi(2u);
						r.iOZCLEj9cLK();
						uint externalIdKickPack = r.G9nCR52YiYJ();
						r.hLxCRkBGNsT();
						this.SetCurrentCluster(this.zQSQwxrPJe().Clusters.FirstOrDefault(c => c.vD1pPRO0Id() == this.GetClusterId()));
						if (this.GetCurrentCluster() == null)
						{
							Cluster cluster = new Cluster();
							cluster.v9FpKCRigE(this.GetClusterId());
							cluster.ExternalId = externalIdKickPack;
							this.SetCurrentCluster(cluster);
						}
						// With type 4 the current member is the account itself; with type 5 the id
						// comes from the packet after the four skipped bytes; any other type reads
						// no id and leaves currentMember null.
						byte kickPackType = r.hLxCRkBGNsT();
						r.HejCRS67DAi(4u);
						if (kickPackType == 4)
						{
							ClusterMember kickMember = new ClusterMember();
							kickMember.QQ = this.zQSQwxrPJe().QQ;
							kickMember.Nick = this.zQSQwxrPJe().NickName;
							this.SetCurrentMember(kickMember);
						}
						else if (kickPackType == 5)
						{
							ClusterMember kickMember = new ClusterMember();
							kickMember.QQ = r.G9nCR52YiYJ();
							this.SetCurrentMember(kickMember);
						}
						// The operator is taken from members or created, and a created one is not
						// added.
						uint otherQq = r.G9nCR52YiYJ();
						this.SetOperatorMember(this.GetCurrentCluster().members.FirstOrDefault(cm => cm.QQ == otherQq));
						if (this.GetOperatorMember() == null)
						{
							ClusterMember kickOtherMember = new ClusterMember();
							kickOtherMember.QQ = otherQq;
							this.SetOperatorMember(kickOtherMember);
						}
						r.hLxCRkBGNsT();
						this.SetMessageBody(r.iOZCLEj9cLK());
						this.SetMessageExtra(r.iOZCLEj9cLK());
						// A record is stored only for types 4 and 5, and they differ in which id
						// it holds: type 4 stores the operator's QQ, type 5 stores the current
						// member's QQ, both with the message body.
						if (kickPackType == 4)
						{
							List<ClusterRecord> records = this.zQSQwxrPJe().XpEC6YOOHMd;
							ClusterRecord record = new ClusterRecord();
							record.m4uGwr9VSp(2);
							record.nCEG1Fbdix(this.GetCurrentCluster().vD1pPRO0Id());
							record.ExternalId = externalIdKickPack;
							record.QQ = this.GetOperatorMember().QQ;
							record.IAfGzOT1Th(this.GetMessageBody());
							records.Add(record);
						}
						else if (kickPackType == 5)
						{
							List<ClusterRecord> records = this.zQSQwxrPJe().XpEC6YOOHMd;
							ClusterRecord record = new ClusterRecord();
							record.m4uGwr9VSp(2);
							record.nCEG1Fbdix(this.GetCurrentCluster().vD1pPRO0Id());
							record.ExternalId = externalIdKickPack;
							record.QQ = this.GetCurrentMember().QQ;
							record.IAfGzOT1Th(this.GetMessageBody());
							records.Add(record);
						}
						break;
					}

				case ClusterCommand.GroupUploadPack:
					{
						r.HejCRS67DAi(2u);
						r.iOZCLEj9cLK();
						r.hLxCRkBGNsT();
						// The byte just read is passed straight to gdGCRyemh2T when reading the
						// announcement.
						byte announcementLen = r.hLxCRkBGNsT();
						this.SetAnnouncement(r.gdGCRyemh2T(announcementLen));
						return;
					}

				case ClusterCommand.GroupSessionKey:
					// Seven bytes and then sixteen are read and neither is kept, so this command
					// sets no fields past the header.
					r.HejCRS67DAi(7u);
					r.HejCRS67DAi(16u);
					return;

				case ClusterCommand.LocalizeCluster:
					{
						r.HejCRS67DAi(2u);
						r.iOZCLEj9cLK();
						r.HejCRS67DAi(3u);
						uint externalId = r.G9nCR52YiYJ();
						// This lookup matches ExternalId rather than the header id; with no match
						// currentCluster is null and nothing is created.
						this.SetCurrentCluster(this.zQSQwxrPJe().Clusters.FirstOrDefault(c => c.ExternalId == externalId));
						return;
					}

				case ClusterCommand.MemberListSync:
					{
						r.HejCRS67DAi(2u);
						r.iOZCLEj9cLK();
						r.G9nCR52YiYJ();
						this.SetSubCommand(r.hLxCRkBGNsT());
						this.QQ = r.G9nCR52YiYJ();
						// Only sub-command 3 reads the timestamp and id list; other values set
						// just the sub-command and QQ.
						if (this.GetSubCommand() == 3)
						{
							this.SetTimestamp(r.hSrCLCilvAN());
							ushort count = r.S50CRmxENIs();
							this.SetMemberIds(new List<uint>());
							this.GetMemberIds().Add(this.QQ);
							// The list starts with QQ and the loop stops after count ids or once
							// DJTCLH5dMqe() falls below 4, whichever is first: with count 5 and
							// DJTCLH5dMqe() below 4 after two reads, the list holds three ids.
							for (int i = 0; r.DJTCLH5dMqe() >= 4u && i < count; i++)
							{
								this.GetMemberIds().Add(r.G9nCR52YiYJ());
							}
						}
						return;
					}

				case ClusterCommand.PrepareLocalizeCluster:
					{
						r.HejCRS67DAi(2u);
						r.iOZCLEj9cLK();
						uint externalId = r.G9nCR52YiYJ();
						// The cluster is matched by ExternalId and never created, so both member
						// lookups below check for null and give a null member when the cluster is
						// unknown.
						this.SetCurrentCluster(this.zQSQwxrPJe().Clusters.FirstOrDefault(c => c.ExternalId == externalId));
						r.HejCRS67DAi(2u);
						this.QQ = r.G9nCR52YiYJ();
						Cluster localizeCluster = this.GetCurrentCluster();
						// The operator comes from the first id; QQ is then overwritten by the
						// second id, so after parsing it holds the current member's id.
						this.SetOperatorMember(localizeCluster != null ? localizeCluster.members.FirstOrDefault(m => m.QQ == this.QQ) : null);
						// The date read here goes to iTJQAAyC7h and is not kept in a field of this
						// class.
						this.iTJQAAyC7h(r.hSrCLCilvAN());
						r.HejCRS67DAi(2u);
						this.QQ = r.G9nCR52YiYJ();
						this.SetCurrentMember(localizeCluster != null ? localizeCluster.members.FirstOrDefault(m => m.QQ == this.QQ) : null);
						this.SetCounter(r.G9nCR52YiYJ());
						break;
					}

				// Unlisted commands stop after the header and leave every body field at its
				// default.
				default:
					return;
			}
		}
		/// <summary>
		/// Holds the final number read by the PrepareLocalizeCluster branch; zero for other
		/// commands.
		/// </summary>
		public uint GetCounter()
		{
			return this.counter;
		}
		public void SetCounter(uint value)
		{
			this.counter = value;
		}
		/// <summary>
		/// Set only by the NewClusterCreate branch, which also copies it into the stored record.
		/// </summary>
		public uint GetSenderQq()
		{
			return this.senderQq;
		}
		public void SetSenderQq(uint value)
		{
			this.senderQq = value;
		}
		/// <summary>
		/// Empty rather than null when NewClusterCreate reads a zero title length.
		/// </summary>
		public string GetRemark()
		{
			return this.remark;
		}
		public void SetRemark(string value)
		{
			this.remark = value;
		}
		public string GetDescription()
		{
			return this.description;
		}
		public void SetDescription(string value)
		{
			this.description = value;
		}
		/// <summary>
		/// The same array is handed to the stored ClusterRecord through IAfGzOT1Th.
		/// </summary>
		public byte[] GetImage()
		{
			return this.image;
		}
		public void SetImage(byte[] value)
		{
			this.image = value;
		}
		public string GetAlias()
		{
			return this.alias;
		}
		public void SetAlias(string value)
		{
			this.alias = value;
		}
		public byte[] GetExtraData()
		{
			return this.extraData;
		}
		public void SetExtraData(byte[] value)
		{
			this.extraData = value;
		}
		/// <summary>
		/// Read by the parser itself to decide whether an operator id follows.
		/// </summary>
		public byte GetRole()
		{
			return this.role;
		}
		public void SetRole(byte value)
		{
			this.role = value;
		}
		public string GetLocation()
		{
			return this.location;
		}
		public void SetLocation(string value)
		{
			this.location = value;
		}
		/// <summary>
		/// Set, with the remote address, only by the TipOffPicSendPic2 branch.
		/// </summary>
		public IPAddress GetLocalAddress()
		{
			return this.localAddress;
		}
		public void SetLocalAddress(IPAddress value)
		{
			this.localAddress = value;
		}
		public IPAddress GetRemoteAddress()
		{
			return this.remoteAddress;
		}
		public void SetRemoteAddress(IPAddress value)
		{
			this.remoteAddress = value;
		}
		/// <summary>
		/// For kick types 4 and 5 this body is also handed to the stored record.
		/// </summary>
		public byte[] GetMessageBody()
		{
			return this.messageBody;
		}
		public void SetMessageBody(byte[] value)
		{
			this.messageBody = value;
		}
		public byte[] GetMessageExtra()
		{
			return this.messageExtra;
		}
		public void SetMessageExtra(byte[] value)
		{
			this.messageExtra = value;
		}
		public ClusterEventArgs GetClusterEvent()
		{
			return this.clusterEvent;
		}
		public void SetClusterEvent(ClusterEventArgs value)
		{
			this.clusterEvent = value;
		}
		/// <summary>
		/// Set for every MemberListSync packet, whatever its value.
		/// </summary>
		public byte GetSubCommand()
		{
			return this.subCommand;
		}
		public void SetSubCommand(byte value)
		{
			this.subCommand = value;
		}
		/// <summary>
		/// Set only when MemberListSync carries sub-command 3.
		/// </summary>
		public DateTime GetTimestamp()
		{
			return this.timestamp;
		}
		public void SetTimestamp(DateTime value)
		{
			this.timestamp = value;
		}
		/// <summary>
		/// When filled, the first entry is always the QQ read before the count, so the list holds
		/// up to count plus one ids.
		/// </summary>
		public List<uint> GetMemberIds()
		{
			return this.memberIds;
		}
		public void SetMemberIds(List<uint> value)
		{
			this.memberIds = value;
		}
	}
}
