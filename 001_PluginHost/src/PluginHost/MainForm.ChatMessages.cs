/*
 * Handles incoming group and private chat messages for the main form and fills placeholders in
 * reply templates. Each handler first moves itself onto the UI thread. There it logs the message
 * and drops it if it was sent before the user's login time while offline messages are disabled. It
 * then asks ProcessCommand for a reply, passing a flag by reference that the call may change. A
 * non-blank reply is logged, sent with that flag, and the event's Cancel is set; otherwise a
 * closure method runs on a thread-pool task. The group handler also leaves any group where a
 * member listed in OtherQQRobots posts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ValdaRio.Framework;
using ValdaRio.Framework.Entities;
using ValdaRio.Framework.SDK;
using ValdaRio.Forms;

namespace PluginHost {
    
    sealed partial class MainForm:
    ValdaRio.Forms.
    FormBase {
        
        /// <summary>
        /// Group message handler; its result is a send, an exit from the group, a background task
        /// or only log entries, and it never throws, because failures are logged by the catch
        /// block.
        /// </summary>
        void OnClusterMessageReceived
        (
            object sender,
            
            ValdaRio.Framework.
            
            SDK.
            ReceiveClusterIMQQEventArgs args)
        {
            
			string
			reply;
			
			bool
			replyFlag;
			
			string
			result;
			// The closure carries sender, args and this, so work queued through BeginInvoke or
			// started as a task can reach them after this call returns.
			MainForm.ClusterEventClosure closure = new MainForm.ClusterEventClosure();
			closure.Sender = sender;
			closure.Args = args;
			closure.Owner = this;
			// When called off the UI thread, the handler queues the delegate with BeginInvoke and
			// returns at once; BeginInvoke does not wait, so nothing below runs on the calling
			// thread.
			if (InvokeRequired)
			{
			base.BeginInvoke(new System.Threading.ThreadStart(closure.ForwardClusterIM));
			
			return;
			}
			
			
			// Any exception from logging, the client or ProcessCommand is caught below and logged
			// with its message and stack trace instead of reaching the event source.
			try
			{
				
				object[] receivedArgs = new object[ResourceData.ReadInt32(7040)];
				receivedArgs[ResourceData.ReadInt32(7044)] = args.ClusterMember;
				receivedArgs[ResourceData.ReadInt32(7048)] = args.Cluster;
				receivedArgs[ResourceData.ReadInt32(7052)] = args.Message;
				
				Log
				(
					
					
					
					StringTable.
					GetString(10634),
					
					receivedArgs
				);
				
				
				
				
				// The robot check is skipped for the user's own messages, so listing the user's
				// own number in OtherQQRobots never makes the bot leave.
				if (args.ClusterMember.QQ != client.
				
				
				User.QQ)
				{
					
					
					if (client.
					
					
					Config.OtherQQRobots.Contains(args.ClusterMember.QQ))
					{
						
						object[] robotArgs = new object[ResourceData.ReadInt32(7056)];
						robotArgs[ResourceData.ReadInt32(7060)] = args.ClusterMember.QQ;
						
						Log(
						StringTable.
						
						GetString(10679),
						robotArgs);
						
						
						
						var exitResult = client.
						
						ExitCluster(args.Cluster.ExternalId);
						
						
						
						// After leaving the group the message is not logged as offline, answered
						// or dispatched.
						return;
					}
				}
				
				// Only when OfflineMessage is false are messages sent before LoginTime dropped;
				// otherwise they are handled like live ones.
				if (client.
				Config.OfflineMessage ==
				false)
				{
					if (args.SendTime < client.User.LoginTime)
					{
						
						object[] offlineArgs = new object[ResourceData.ReadInt32(7064)];
						offlineArgs[ResourceData.ReadInt32(7068)] = args.ClusterMember;
						offlineArgs[ResourceData.ReadInt32(7072)] = args.Cluster;
						offlineArgs[ResourceData.ReadInt32(7076)] = args.Message;
						
						Log
						(
						
						
						
						
						StringTable.
						GetString(10718),
						offlineArgs
						);
						
						
						
						return;
					}
				}
				reply = string.Empty;
				// The starting flag comes from ResourceData. ProcessCommand may overwrite it, and
				// the final value is passed twice to SendClusterMessage.
				replyFlag = ResourceData.
				ReadInt32(7080) != 
				0;
				// The group's ExternalId, the sender's number and the untrimmed message go to
				// ProcessCommand.
				reply = ProcessCommand
				(
				
				args.Cluster.ExternalId,args.ClusterMember.QQ,args.Message,ref replyFlag);
				
				// A null, empty or whitespace-only reply counts as no reply and leads to
				// background dispatch.
				if (
				string.IsNullOrWhiteSpace(
				
				
				reply) ==
				
				
				false)
				{
					
					object[] replyArgs = new object[ResourceData.ReadInt32(7084)];
					replyArgs[ResourceData.ReadInt32(7088)] = args.Cluster;
					replyArgs[ResourceData.ReadInt32(7092)] = args.ClusterMember;
					replyArgs[ResourceData.ReadInt32(7096)] = reply;
					
					Log
					(
						StringTable.
						GetString(10761),
						replyArgs
					);
					
					// The returned result string is then passed to Log as its first argument, with
					// an argument array sized from ResourceData.
					result = client.SendClusterMessage(args.Cluster
					,
					
					args.ClusterMember,
					
					reply,
					
					client.
					
					
					FontStyle,replyFlag,replyFlag);
					
					Log
					(
						result,
						
						new object[ResourceData.ReadInt32(7100)]
					);
					
					args.Cancel = ResourceData.
					
					
					ReadInt32(7104) != 
					0;
					
					
					
					
					
					
					// Returning here keeps an answered message from also reaching the background
					// task.
					return;
					
					
				}
				
				
				// An exception thrown inside the started task is captured by that task, not by
				// this catch block, and the task is not awaited.
				System.Threading.Tasks.Task.Factory.StartNew(new System.Action(closure.DispatchClusterIM));
				
				
				
				
				
			}
			
			catch (System.Exception ex)
			{
				
				object[] errorArgs = new object[ResourceData.ReadInt32(7108)];
				errorArgs[ResourceData.ReadInt32(7112)] = StringTable.GetString(10623);
				errorArgs[ResourceData.ReadInt32(7116)] = ex.Message;
				errorArgs[ResourceData.ReadInt32(7120)] = ex.StackTrace;
				
				Log(
					StringTable.
					GetString(8779),
					errorArgs);
				
				
				
				
			}
			
			
			
			}
        
        /// <summary>
        /// Private message handler, following the same order as the group handler but with no robot
        /// check and no group.
        /// </summary>
        void OnNormalMessageReceived
        (
            object sender,
            
            ValdaRio.Framework.
            
            SDK.
			ReceiveNormalIMQQEventArgs args)
        {
            
			bool
			replyFlag;
			
			string
			reply,result;
			MainForm.NormalEventClosure closure = new MainForm.NormalEventClosure();
			closure.Sender = sender;
			closure.Args = args;
			closure.Owner = this;
			if (InvokeRequired)
			{
			base.BeginInvoke(new System.Threading.ThreadStart(closure.RunNormalIM));
			
			return;
			}
			
			
			try
			{
				object[] receivedArgs = new object[ResourceData.ReadInt32(7124)];
				receivedArgs[ResourceData.ReadInt32(7128)] = args.QQ;
				receivedArgs[ResourceData.ReadInt32(7132)] = args.Message;
				
				Log
				(
					
					
					
					StringTable.
					GetString(10792),
					receivedArgs
				);
				
				if (client.
				Config.OfflineMessage ==
				false)
				{
					if (args.SendTime < client.User.LoginTime)
					{
						
						object[] offlineArgs = new object[ResourceData.ReadInt32(7136)];
						offlineArgs[ResourceData.ReadInt32(7140)] = args.QQ;
						offlineArgs[ResourceData.ReadInt32(7144)] = args.Message;
						
						Log
						(
						
						
						
						
						StringTable.
						GetString(10827),
						offlineArgs);
						
						
						
						return;
					}
				}
				replyFlag =
				ResourceData.
				
				
				ReadInt32(7148) != 
				0;
				// Unlike the group handler, this passes a group id read from ResourceData and the
				// trimmed message text.
				reply = ProcessCommand((uint)ResourceData.
				ReadInt32(7152)
				,args.QQ,
				
				args.Message.Trim(),ref replyFlag);
				
				
				if (
				string.IsNullOrWhiteSpace(
				
				
				reply) ==
				
				
				false)
				{
					
					object[] replyArgs = new object[ResourceData.ReadInt32(7156)];
					replyArgs[ResourceData.ReadInt32(7160)] = args.QQ;
					replyArgs[ResourceData.ReadInt32(7164)] = reply;
					
					Log
					(
						StringTable.
						GetString(10860),
						replyArgs
					);
					
					// The third argument is null, the first flag comes from ResourceData and the
					// last is the flag ProcessCommand left.
					result = client.SendQQMessage(args.QQ
					,
					reply,
					
					null
					
					
					
					
					,ResourceData.ReadInt32(7168) != 0,
					replyFlag
					);
					
					Log
					(
						result,
						
						new object[ResourceData.ReadInt32(7172)]
					);
					
					args.Cancel = ResourceData.
					
					
					ReadInt32(7176) != 
					0;
					
					
					
					
					
					
					return;
					
					
				}
				
				
				// Messages with no reply go to the closure's DispatchNormalIM on a thread-pool
				// task.
				System.Threading.Tasks.Task.Factory.StartNew(new System.Action(closure.DispatchNormalIM));
				
				
				
				
				
			}
			
			
			catch (System.Exception ex)
			{
				object[] errorArgs = new object[ResourceData.ReadInt32(7180)];
				errorArgs[ResourceData.ReadInt32(7184)] = StringTable.GetString(10893);
				errorArgs[ResourceData.ReadInt32(7188)] = ex.Message;
				errorArgs[ResourceData.ReadInt32(7192)] = ex.StackTrace;
				
				Log(
					StringTable.
					GetString(8779),
					errorArgs
				);
			}
			
			
			
			}
        
        
        /// <summary>
        /// Optional arguments let callers pass only the entities they have; each group of
        /// placeholders is replaced only when its entity is not null.
        /// </summary>
        string ReplacePlaceholders
        (
            string text,
            
            ValdaRio.Framework.Entities.
            
            Cluster cluster=null,
            
            ValdaRio.Framework.Entities.
            
            ClusterMember member=null,
            ValdaRio.Framework.Entities.
            ClusterMember target=null)
        {
            
            
            try
            {
                
                // Null or whitespace-only input returns an empty string before any entity is read.
                if (string.IsNullOrWhiteSpace(text))
                {
                    
                    return string.Empty;
                }
                
                
                if (cluster != null)
                {
                    // String.Replace removes the placeholder when the new value is null, so a
                    // missing Name, Nick or Card leaves nothing in its place.
                    text=text.Replace(
                    StringTable.
                    GetString(10902),cluster.Name).Replace(
                        
                    StringTable.
                        
                    GetString(10911),cluster.ExternalId.ToString());
                }
                
                
                if (member != null)
                {
                    
                    // Replacements run in order: group, then member, then target. Text inserted by
                    // an earlier replacement is scanned again by the later ones.
                    text=text.Replace(
                    StringTable.
                    GetString(10920),member.QQ.ToString()).Replace(
                        
                    StringTable.
                        
                    GetString(10929),member.Nick).Replace(
                    
                    StringTable.
                    GetString(10938),member.Card);
                }
                
                
                if (target != null)
                {
                    
                    text=text.Replace(
                    StringTable.
                    GetString(10947),target.QQ.ToString()).Replace(
                        
                    StringTable.
                        
                    GetString(10962),target.Nick).Replace(
                    
                    StringTable.
                        
                    GetString(10977),target.Card);
                }
                return text;
                
                
            }
            catch (System.Exception ex)
            {
                
                object[] errorArgs = new object[ResourceData.ReadInt32(7196)];
                errorArgs[ResourceData.ReadInt32(7200)] = ex.Message;
                errorArgs[ResourceData.ReadInt32(7204)] = ex.StackTrace;
                
                Log(
                    
                    
                StringTable.
                GetString(10992),
                    errorArgs
                );
            }
            
            // Null is returned only after an exception has been logged, so callers must handle
            // null as well as an empty string.
            return null;
            
            
        }
        
        
    }
    
    
}
