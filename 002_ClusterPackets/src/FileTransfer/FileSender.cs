/*
 * Reads a named file from a folder found through Util.MapPath and uploads it in a
 * request-and-reply loop. UploadFile asks the client for an upload with the file's name, size and
 * MD5, keeps the returned server address, hex session token and payload, and opens a TCP
 * connection to that address on port 80. SendNextChunk and OnReceive then take turns on socket
 * callbacks: each non-empty reply sends another chunk until DWOXZjoKmng on the data buffer returns
 * zero, which sets completed and wakes the waiting caller. The socket is then closed, and a record
 * describing the file is built and returned only on completion; every other path returns null.
 */
namespace FileTransfer {
  using System;
  using System.Text;
  using System.Security.Cryptography;
  using u6vTLCjmofaUGRIyJ0K;
  using PJ6J5BY0lrn1pXtwju6;
  using ValdaRio.Framework;
  using fm75luDYTNbf9H0S5Zb;
  using ValdaRio.Framework.Utils;
  using System.Threading;
  using System.IO;
  using System.Net.Sockets;
  using System.Net;
  using zBvlbQ2KMcb6NFrAPe4;
  using eVPxokjGdsUKLOXjZNk;
  using cZ93lL2swMSydsgQpiM;
  using System.Runtime.CompilerServices;
  
  // 群文件上传
  internal class FileSender {
    /// <summary>
    /// Taken from the length of the file's bytes when they are read, and sent in the request, in
    /// every chunk header and in the final record.
    /// </summary>
    private uint fileSize;
    private byte[] fileData;
    /// <summary>
    /// Counts calls to SendNextChunk; only the first call, which sees zero, caps its chunk size.
    /// </summary>
    private ushort sendCount;
    /// <summary>
    /// Set only in OnReceive, and read by UploadFile after the wait to decide between the record
    /// and null.
    /// </summary>
    private bool completed;
    private PacketBuffer dataBuffer;
    private ClientSocket socket;
    private QQClient client;
    private QQUser user;
    /// <summary>
    /// One 10240-byte buffer reused by every receive; the reply's contents are never read, only its
    /// length.
    /// </summary>
    private byte[] receiveBuffer;
    /// <summary>
    /// Created anew on each UploadFile call and set by OnReceive when the transfer ends or the
    /// server closes the connection.
    /// </summary>
    private AutoResetEvent responseSignal;
    private IPAddress serverAddress;
    private string sessionToken;
    private string fileName;
    private byte[] serverPayload;
    private byte[] fileMd5;
    private uint userNumber;
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public AutoResetEvent GetResponseSignal() {
      return this.responseSignal;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetResponseSignal(AutoResetEvent value) {
      this.responseSignal = value;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IPAddress GetServerAddress() {
      return this.serverAddress;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetServerAddress(IPAddress value) {
      this.serverAddress = value;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetSessionToken() {
      return this.sessionToken;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetSessionToken(string value) {
      this.sessionToken = value;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetFileName() {
      return this.fileName;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetFileName(string value) {
      this.fileName = value;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] GetServerPayload() {
      return this.serverPayload;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetServerPayload(byte[] value) {
      this.serverPayload = value;
    }
    
    public byte[] md5 {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        return this.fileMd5;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set {
        this.fileMd5 = value;
      }
    }
    
    public uint UserNumber {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        return this.userNumber;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set {
        this.userNumber = value;
      }
    }

    // 构造函数，从某个指定文件上传
    [MethodImpl(MethodImplOptions.NoInlining)]
    public FileSender(QQClient client, uint userNumber, string fileName) {
      this.receiveBuffer = new byte[10240];
      string folder = Util.MapPath(CodePageResolver.hsvXyzcINHu(280796), true);
      string filePath = Path.Combine(folder, fileName);
      
      // On a missing file the constructor returns with fileData, client and user still null, and
      // UploadFile then returns null at once.
      if (!File.Exists(filePath)) {
        // 文件没找到
        return;
      }
      
      // 初始化
      this.fileData = File.ReadAllBytes(filePath);
      this.fileSize = (uint)this.fileData.Length;
      // The whole file's hash, kept as raw bytes and written out as hex with an empty separator
      // wherever it is sent.
      this.md5 = MD5.Create().ComputeHash(this.fileData);
      this.dataBuffer = new PacketBuffer(this.fileData);
      this.completed = false;
      
      this.client = client;
      this.user = client.User;
      
      this.UserNumber = userNumber;
      
      this.SetFileName(fileName);
    }

    // 向服务器提交写入请求等待回应并且通讯
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] UploadFile(int timeout) {
      // A sender made for a missing file has nothing to send.
      if (this.fileData == null) {
        return null;
      }
      this.SetResponseSignal(new AutoResetEvent(false));
      
      // 发送请求
      ClientRequest request = new ClientRequest(this.client);
      request.fQBXc2yimII(RequestType.Upload);
      request.DTgXcrrCCQ1(this.GetFileName());
      request.c2LXckQeO5J(this.fileSize);
      request.md5 = this.md5;
      request.QQ = this.UserNumber;
      
      // 接到响应
      ServerResponse response = this.client.Ku6XeOcW3E7(request, 60000) as ServerResponse;
      if (response == null) {
        return null;
      }
      
      // 初始化参数
      this.SetServerAddress(response.h06X9Ti2UTE());
      this.SetSessionToken(Util.ToHex(response.KloX9ZicVv4(), string.Empty, CodePageResolver.hsvXyzcINHu(9674)));
      this.SetServerPayload(response.tZ1X9WOLZyE());
      
      //发送请求
      this.socket = new ClientSocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
      
      // 连接服务器
      this.socket.Connect(this.GetServerAddress(), 80);
      // The receive is started before the first chunk goes out, so the server's reply to that
      // chunk reaches OnReceive.
      this.BeginReceiveResponse(this.socket);
      
      this.SendNextChunk();
      
      // 等待超时或者中断
      this.GetResponseSignal().WaitOne(timeout);
      this.socket.Close();
      
      if (this.completed) {
        // 校验工作
        PacketBuffer record = new PacketBuffer();
        record.KytXYJAolsj(6);
        // The body is built in its own buffer and appended to the record as a whole through
        // qQaXYTpygxH once its bytes are taken.
        PacketBuffer body = new PacketBuffer();
        body.KytXYJAolsj(2);
        
        // 填充文件名
        byte[] nameBytes = Encoding.UTF8.GetBytes(this.GetFileName());
        body.qQaXYTpygxH(nameBytes);
        body.WXUXYwufp41(new byte[]{3, 0, 4});
        body.RUXXY8rknlF(this.fileSize);
        body.KytXYJAolsj(4);
        body.qQaXYTpygxH(this.GetServerPayload());
        body.WXUXYwufp41(new byte[]{0x14, 0, 4, 0, 0, 0, 0});
        body.WXUXYwufp41(new byte[]{0xff, 0, 0x63, 0x16, 0x20, 0x20, 0x39, 0x39, 0x31, 0x30, 0x20, 0x38, 0x38, 0x31, 0x44, 0x42});
        body.WMvXYaCIL2S(string.Format(CodePageResolver.hsvXyzcINHu(340352), this.fileSize));
        body.KytXYJAolsj(0x65);
        // Writes the same hex form of the whole-file MD5 that the chunk headers carry.
        body.WMvXYaCIL2S(Util.ToHex(this.md5, "", CodePageResolver.hsvXyzcINHu(9674)));
        body.WMvXYaCIL2S(Path.GetExtension(this.GetFileName()));
        body.KytXYJAolsj(0x66);
        body.WXUXYwufp41(this.GetServerPayload());
        body.KytXYJAolsj(0x41);
        record.qQaXYTpygxH(body.GUJXYIRq61W());
        return record.GUJXYIRq61W();
      }
      return null;
    }

    // 接收返回值
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BeginReceiveResponse(ClientSocket socket) {
      if ((socket != null) && socket.Connected) {
        this.receiveBuffer.Initialize();
        socket.BeginReceive(this.receiveBuffer, 0, this.receiveBuffer.Length, SocketFlags.None, new AsyncCallback(this.OnReceive), socket);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnReceive(IAsyncResult result) {
      // Each non-empty reply sends the next chunk or ends the transfer, and receiving stops once it
      // ends. A zero-byte read means the server closed the connection and wakes the waiting caller.
      if ((this.socket != null) && this.socket.Connected) {
        // EndReceive gives the number of bytes read; zero means the server closed its side.
        int num = this.socket.EndReceive(result);
        
        if (num > 0) {
          // More to send means another chunk followed by a new receive; otherwise the upload is
          // marked complete and the caller woken without re-arming the receive.
          if (this.dataBuffer.DWOXZjoKmng() > 0) {
            this.SendNextChunk();
          } else {
            this.completed = true;
            this.GetResponseSignal().Set();
            return;
          }
        } else {
          this.GetResponseSignal().Set();
          return;
        }
        
        // Reached only after a chunk was sent, so exactly one receive waits for each chunk.
        this.BeginReceiveResponse(this.socket);
      }
    }

    // 继续发送
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SendNextChunk() {
      if ((this.socket != null) && this.socket.Connected) {
        // Read before aWAXYYLw2Qq takes the chunk, and goes into the header as the last format
        // argument.
        uint offset = this.dataBuffer.XrMXZ2PyLwW();
        byte[] data;
        // The post-increment means the first call sees zero: if DWOXZjoKmng returns 5000 it asks
        // for 1000 bytes, if it returns 600 it asks for 600; later calls ask for the full
        // DWOXZjoKmng value.
        if (this.sendCount++ == 0) {
          data = this.dataBuffer.aWAXYYLw2Qq(Math.Min(1000u, this.dataBuffer.DWOXZjoKmng()));
        } else {
          data = this.dataBuffer.aWAXYYLw2Qq(this.dataBuffer.DWOXZjoKmng());
        }
        
        // A hash of this chunk alone, separate from the whole-file md5 that is also placed in the
        // header.
        string datahash = Util.ToHex(MD5.Create().ComputeHash(data), string.Empty, CodePageResolver.hsvXyzcINHu(9674));
        string webStr = string.Format(CodePageResolver.hsvXyzcINHu(338916), new object[]{
          this.GetSessionToken(),
          Util.ToHex(md5, "", CodePageResolver.hsvXyzcINHu(9674)),
          this.fileSize,
          datahash,
          this.GetServerAddress(),
          data.Length,
          offset
        });
        
        // The formatted header text and the raw chunk bytes go out together in one send buffer.
        byte[] sendData = new PacketBuffer().WMvXYaCIL2S(webStr).WXUXYwufp41(data).GUJXYIRq61W();
        // OnSend only finishes the send; the next step is driven by the server's reply arriving in
        // OnReceive.
        this.socket.BeginSend(sendData, 0, sendData.Length, SocketFlags.None, new AsyncCallback(this.OnSend), null);
      }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSend(IAsyncResult result) {
      if ((this.socket != null) && this.socket.Connected) {
        this.socket.EndSend(result);
      }
    }
  }
}
