/*
 * Passes a received packet, its paired outgoing packet and the user to event handlers. The
 * constructor sets all three through private setters, so handlers can read them but cannot replace
 * them.
 */
namespace PacketEvents {
  using System;
  using ValdaRio.Framework;
  using System.Runtime.CompilerServices;
  
  // 包接收事件参数
  internal class PacketEventArgs<I, O>: EventArgs
      where I: class
      where O: class {
    private I inPacket;
    private O outPacket;
    private QQUser user;
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public I GetInPacket() {
      return this.inPacket;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetInPacket(I value) {
      this.inPacket = value;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public O GetOutPacket() {
      return this.outPacket;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetOutPacket(O value) {
      this.outPacket = value;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public QQUser GetUser() {
      return this.user;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetUser(QQUser value) {
      this.user = value;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PacketEventArgs(QQUser user, I inPacket, O outPacket) {
      this.SetUser(user);
      this.SetInPacket(inPacket);
      this.SetOutPacket(outPacket);
    }
  }
}
