/*
 * Uploads one file's bytes to a server over a TCP connection and then builds a message describing
 * the stored file. The constructor loads the bytes from a download, an absolute path or a path
 * under a mapped directory, and computes their MD5 hash. BuildUploadRequest connects, sends the
 * first request and blocks on an AutoResetEvent. OnPacketReceived drives the rest from the
 * replies: it follows redirects, sends a header, streams the data and sets the event on the final
 * result. OnConnectionClosed also sets it, so the caller wakes either way and checks
 * uploadFinished to choose between a built message and null.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using System.Net;
using ValdaRio.Framework;
using ValdaRio.Framework.Utils;
using PacketEvents;

namespace FileTransfer
{
    internal class FileUploadSession
    {
        #region 字段
        /// <summary>
        /// MD5 of the whole file (16 bytes); it goes into every upload request, the header, and the
        /// key text of the built message.
        /// </summary>
        private byte[] fileHash;
        private uint fileSize;
        private byte[] fileData;
        private TcpConnection connection;
        /// <summary>
        /// Created anew by each BuildUploadRequest call before connecting; the receive and close
        /// handlers set it to release the waiting caller.
        /// </summary>
        private AutoResetEvent responseSignal;
        private uint senderId;
        private QQUser user;
        private string fileName;
        /// <summary>
        /// Holds the endpoint most recently passed to Connect; the redirect branch filters against
        /// it and BuildNotifyBody writes its address bytes.
        /// </summary>
        private IPEndPoint serverEndPoint;
        private QQClient client;
        /// <summary>
        /// Set only from an accepted redirect reply, so it stays 0 until the server supplies one.
        /// </summary>
        private uint fileId;
        /// <summary>
        /// Makes the data stream start once: after it is true, later non-final results are ignored.
        /// </summary>
        private bool uploadStarted;
        /// <summary>
        /// Set only by a final result; BuildUploadRequest checks it after waiting, and it stops
        /// OnConnectionClosed from signalling after success.
        /// </summary>
        private bool uploadFinished;
        /// <summary>
        /// Token and code come from the accepted redirect reply; both are copied into the body of
        /// the built message, and the token also goes into the trailer as hex.
        /// </summary>
        private byte[] uploadToken;
        private ushort transferCode;
        private PacketBuffer dataBuffer;
        private byte[] encryptedKey;
        private byte[] clientNonce;
        #endregion
        #region 内部属性
        public AutoResetEvent GetResponseSignal()
        {
            return this.responseSignal;
        }
        private void SetResponseSignal(AutoResetEvent value)
        {
            this.responseSignal = value;
        }
        public QQClient GetClient()
        {
            return this.client;
        }
        public void SetClient(QQClient value)
        {
            this.client = value;
        }
        public QQUser GetUser()
        {
            return this.user;
        }
        public void SetUser(QQUser value)
        {
            this.user = value;
        }
        public uint GetSenderId()
        {
            return this.senderId;
        }
        public void SetSenderId(uint value)
        {
            this.senderId = value;
        }
        public string GetFileName()
        {
            return this.fileName;
        }
        public void SetFileName(string value)
        {
            this.fileName = value;
        }
        public byte[] GetEncryptedKey()
        {
            return this.encryptedKey;
        }
        public void SetEncryptedKey(byte[] value)
        {
            this.encryptedKey = value;
        }
        public byte[] GetClientNonce()
        {
            return this.clientNonce;
        }
        public void SetClientNonce(byte[] value)
        {
            this.clientNonce = value;
        }
        public IPEndPoint GetServerEndPoint()
        {
            return this.serverEndPoint;
        }
        public void SetServerEndPoint(IPEndPoint value)
        {
            this.serverEndPoint = value;
        }
        public uint GetFileId()
        {
            return this.fileId;
        }
        private void SetFileId(uint value)
        {
            this.fileId = value;
        }
        #endregion
        #region 构造函数
        /// <summary>
        /// Loads the file and prepares session state. If the bytes cannot be obtained (a missing
        /// file, or a download failure that is logged), it returns before setting the hash, client,
        /// user, sender or nonce, and BuildUploadRequest then returns null.
        /// </summary>
        public FileUploadSession(QQClient client, uint senderId, string path)
        {
            #region 读取文件
            if (path.StartsWith(CodePageResolver.hsvXyzcINHu(635200)))
            {
                try
                {
                    this.fileData = new HttpWebClient().DownloadData(path);
                }
                catch (Exception ex)
                {
                    QQLog.Error(CodePageResolver.hsvXyzcINHu(635212), ex);
                }
            }
            else if (Path.IsPathRooted(path))
            {
                if (File.Exists(path))
                {
                    this.fileData = File.ReadAllBytes(path);
                }
            }
            else
            {
                // Relative paths are resolved under the directory Util.MapPath returns; path is
                // reassigned so the file name below comes from the combined path.
                string baseDirectory = Util.MapPath(CodePageResolver.hsvXyzcINHu(9684), true);
                path = Path.Combine(baseDirectory, path);
                if (File.Exists(path))
                {
                    this.fileData = File.ReadAllBytes(path);
                }
            }
            #endregion
            if (this.fileData == null)
            {
                return;
            }
            #region 初始化
            this.fileHash = System.Security.Cryptography.MD5.Create().ComputeHash(this.fileData);
            // For a downloaded file the name is whatever Path.GetFileName finds after the last
            // separator in the address text.
            this.SetFileName(Path.GetFileName(path));
            this.fileSize = (uint)this.fileData.Length;
            this.dataBuffer = new PacketBuffer(this.fileData);
            this.uploadFinished = false;
            this.SetClient(client);
            this.SetUser(client.User);
            this.SetSenderId(senderId);
            // One nonce per session; the same value goes into the first request, any request
            // resent after a redirect, and the header.
            this.SetClientNonce(Util.JCkX7LiIpLI(16));
            this.uploadStarted = false;
            #endregion
        }
        #endregion
        #region 公开函数
        #region BuildUploadRequest
        /// <summary>
        /// Runs the whole upload synchronously. It returns null without connecting when there are
        /// no bytes or fewer than 3 (a 2-byte file gives null). Otherwise it waits up to timeout
        /// ms; a timeout and a closed connection both leave uploadFinished false and give null.
        /// </summary>
        public byte[] BuildUploadRequest(int timeout)
        {
            if (this.fileData == null || this.fileData.Length < 3)
            {
                return null;
            }
            this.SetResponseSignal(new AutoResetEvent(false));
            // The first server is the first IPv4 address of the host, on port 443.
            this.Connect(new IPEndPoint(Array.Find(Dns.GetHostAddresses(CodePageResolver.hsvXyzcINHu(280968)), a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork), 443));
            UploadRequest request = new UploadRequest(this.GetClient());
            request.LiWX4Mnm0de(this.GetSenderId());
            request.LQfX438nsGo(this.GetClientNonce());
            request.yyUX45JhYng(this.fileHash);
            request.EsiX4rtmNVU(this.fileSize);
            this.connection.ciZgsInYp9(request);
            // The return value of WaitOne is not used; only uploadFinished decides the outcome, so
            // a signal from a close is treated like a timeout.
            this.GetResponseSignal().WaitOne(timeout);
            if (this.uploadFinished)
            {
                // On success, a notification built from BuildNotifyBody goes through the client
                // with a 60000 ms value before the message is assembled; its result is not
                // checked.
                ClientRequest notify = new ClientRequest(this.GetClient());
                notify.pOgXphCUkJh(this.BuildNotifyBody());
                this.GetClient().Ku6XeOcW3E7(notify, 60000);
                #region 文件标识
                // The Guid constructor parses the 32 hex digits of the 16-byte hash and throws
                // FormatException if the text does not fit a GUID format; the same key text is
                // rebuilt for the trailer.
                string fileKey = string.Format(CodePageResolver.hsvXyzcINHu(635232), new Guid(Util.ToHex(this.fileHash, "", CodePageResolver.hsvXyzcINHu(9674)).ToLower()));
                #endregion
                PacketBuffer message = new PacketBuffer();
                PacketBuffer body = new PacketBuffer();
                #region body
                // Each part of the body follows a HE1XYLke3cQ call with its own number (2, 4, 5,
                // 6, 8); parts 4 to 6 also get the ushort 4 written before their value.
                body.HE1XYLke3cQ(2);
                body.qQaXYTpygxH(System.Text.Encoding.UTF8.GetBytes(fileKey));
                body.HE1XYLke3cQ(4);
                body.hqhXY1XYW2A((ushort)4);
                body.RUXXY8rknlF(this.GetFileId());
                body.HE1XYLke3cQ(5);
                body.hqhXY1XYW2A((ushort)4);
                body.WXUXYwufp41(this.uploadToken);
                body.HE1XYLke3cQ(6);
                body.hqhXY1XYW2A((ushort)4);
                body.RUXXY8rknlF(this.transferCode);
                body.WXUXYwufp41(new byte[] { 7, 0, 1, 0 });
                body.HE1XYLke3cQ(8);
                body.qQaXYTpygxH(this.GetClient().User.E9bXTutM6mh());
                body.WXUXYwufp41(new byte[] { 9, 0, 1, 1 });
                #endregion
                PacketBuffer trailer = new PacketBuffer();
                #region trailer
                trailer.WXUXYwufp41(new byte[] { 22, 54, 32, 57, 50, 107, 65, 49, 0 });
                // PadLeft only adds zeros: a 5-character formatted id gains 3 leading zeros, and
                // text of 8 or more characters is kept whole.
                trailer.WMvXYaCIL2S(this.GetFileId().ToString(CodePageResolver.hsvXyzcINHu(281018)).PadLeft(8, '0'));
                trailer.WMvXYaCIL2S(Util.ToHex(this.uploadToken, "", CodePageResolver.hsvXyzcINHu(9674)).ToLower());
                trailer.WXUXYwufp41(new byte[] { 0x20, 0x20, 0x20, 0x20, 0x20, 0x66, 0x61, 0x31 });
                trailer.WXUXYwufp41(this.GetUser().E9bXTutM6mh());
                trailer.WMvXYaCIL2S(string.Format(CodePageResolver.hsvXyzcINHu(635232), new Guid(Util.ToHex(this.fileHash, "", CodePageResolver.hsvXyzcINHu(9674)).ToLower())));
                trailer.KytXYJAolsj(65);
                #endregion
                #region 组装
                // Order matters: the trailer is finished and nested into body under 0xff, then
                // body is nested into message under 0x0a, so each outer buffer holds the finished
                // bytes of the inner one.
                body.HE1XYLke3cQ(0xff).qQaXYTpygxH(trailer.GUJXYIRq61W());
                message.HE1XYLke3cQ(0x0a).qQaXYTpygxH(body.GUJXYIRq61W());
                #endregion
                return message.GUJXYIRq61W();
            }
            return null;
        }
        #endregion
        #endregion
        #region Connect
        /// <summary>
        /// Replaces the current connection with a new one to endPoint. The endpoint is stored first
        /// so later code sees the server actually connected to. Handlers are attached before
        /// P9OgatRPbN receives the endpoint, so events raised from that call on reach this session.
        /// </summary>
        private void Connect(IPEndPoint endPoint)
        {
            this.SetServerEndPoint(endPoint);
            // A connection left on a redirect no longer reports to this session.
            if (this.connection != null)
            {
                this.connection.Irngzq2ZKD -= new System.EventHandler<PacketEventArgs<ConnectionSender, OutboundMessage>>(this.OnPacketReceived);
                this.connection.I1cBjvgtJ1 -= new System.EventHandler<PacketEventArgs<ConnectionSender, OutboundMessage>>(this.OnConnectionClosed);
            }
            this.connection = new TcpConnection(this.GetClient(), System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            this.connection.Irngzq2ZKD += new System.EventHandler<PacketEventArgs<ConnectionSender, OutboundMessage>>(this.OnPacketReceived);
            this.connection.I1cBjvgtJ1 += new System.EventHandler<PacketEventArgs<ConnectionSender, OutboundMessage>>(this.OnConnectionClosed);
            this.connection.P9OgatRPbN(endPoint);
        }
        #endregion
        #region OnConnectionClosed
        private void OnConnectionClosed(object sender, PacketEventArgs<ConnectionSender, OutboundMessage> e)
        {
            // A closed connection wakes the waiting caller with a failed result, unless the final
            // result came first.
            if (this.uploadFinished)
            {
                return;
            }
            this.GetResponseSignal().Set();
        }
        #endregion
        #region OnPacketReceived
        /// <summary>
        /// Drives the protocol from server replies; Connect detaches these handlers from the
        /// previous connection, so only the current connection's replies are handled.
        /// </summary>
        private void OnPacketReceived(object sender, PacketEventArgs<ConnectionSender, OutboundMessage> e)
        {
            switch (e.GetInPacket().gn5BOapEum())
            {
                case CommandCode.UploadRedirect:
                    {
                        RedirectResponse redirect = (object)e.GetInPacket() as RedirectResponse;
                        // A zero from l1NX4NcJLYm accepts this server: the token, code and file id
                        // are kept and the header is sent on the same connection.
                        if (redirect.l1NX4NcJLYm() == 0)
                        {
                            this.uploadToken = redirect.BAaX4btL8NP();
                            this.transferCode = redirect.HwVX4JGwt06();
                            this.SetFileId(redirect.nCPX4SdfAYQ());
                            UploadPacket header = new UploadPacket(this.GetClient());
                            header.wCgX4t9JNec(this.GetSenderId());
                            header.S0EX4lKRqLH(this.GetFileName());
                            header.PvBX4Y23MVu(this.fileSize);
                            header.ukoX4ygICQY(this.fileHash);
                            header.BioX4f4O2Pw(this.GetClientNonce());
                            header.zCfX4PLB3HP(this.GetFileId());
                            this.connection.ciZgsInYp9(header);
                        }
                        else
                        {
                            // Addresses are compared as strings, so every entry on the current
                            // server's address is dropped regardless of port. With current server
                            // A and a list of [A, B], the session moves to B and repeats the first
                            // request there.
                            redirect.DAhX4FjLwu8().RemoveAll(u => u.Address.ToString() == this.GetServerEndPoint().Address.ToString());
                            this.Connect(redirect.DAhX4FjLwu8()[0]);
                            UploadRequest request = new UploadRequest(this.GetClient());
                            request.LiWX4Mnm0de(this.GetSenderId());
                            request.LQfX438nsGo(this.GetClientNonce());
                            request.yyUX45JhYng(this.fileHash);
                            request.EsiX4rtmNVU(this.fileSize);
                            this.connection.ciZgsInYp9(request);
                        }
                        break;
                    }
                case CommandCode.UploadResult:
                    {
                        UploadResponse response = (object)e.GetInPacket() as UploadResponse;
                        // A final result ends the wait in BuildUploadRequest.
                        if (response.Finish)
                        {
                            this.uploadFinished = true;
                            this.GetResponseSignal().Set();
                        }
                        else if (!this.uploadStarted)
                        {
                            this.uploadStarted = true;
                            ReportPacket report = new ReportPacket(this.GetClient());
                            report.GXKX53lr5TG(this.GetFileId());
                            this.connection.ciZgsInYp9(report);
                            // A fresh buffer over fileData is read from its start.
                            PacketBuffer reader = new PacketBuffer(this.fileData);
                            while (reader.yPRXZrfyFGb())
                            {
                                UploadPacket chunk = new UploadPacket(this.GetClient());
                                chunk.zCfX4PLB3HP(this.GetFileId());
                                // Each chunk takes at most 1024 bytes: if DWOXZjoKmng() gives 2500
                                // the read asks for 1024, and when it gives 452 the read asks for
                                // 452.
                                chunk.ypMX4K1EpSH(reader.aWAXYYLw2Qq((reader.DWOXZjoKmng() > 1024u) ? 1024u : reader.DWOXZjoKmng()));
                                this.connection.ciZgsInYp9(chunk);
                            }
                        }
                        break;
                    }
            }
        }
        #endregion
        #region 私有函数
        #region BuildNotifyBody
        /// <summary>
        /// Builds the notification payload: the sender id, the file size twice around a zero, then
        /// the address bytes of the last connected server, placed between fixed byte runs.
        /// GetAddressBytes gives 4 bytes for IPv4 and 16 for IPv6, so the payload length follows
        /// the server's address family.
        /// </summary>
        private byte[] BuildNotifyBody()
        {
            PacketBuffer buf = new PacketBuffer();
            buf.WXUXYwufp41(new byte[] { 0x13, 0x84, 0x01 });
            buf.RUXXY8rknlF(this.GetSenderId());
            buf.hqhXY1XYW2A((ushort)0x0102);
            buf.RUXXY8rknlF(this.fileSize);
            buf.RUXXY8rknlF(0u);
            buf.RUXXY8rknlF(this.fileSize);
            buf.WXUXYwufp41(new byte[] { 0x00, 0x00, 0x01, 0x47, 0x61, 0x6D, 0x72, 0, 0, 0, 0, 0, 0, 0 });
            buf.WXUXYwufp41(this.GetServerEndPoint().Address.GetAddressBytes());
            buf.WXUXYwufp41(new byte[] { 0x01, 0xBB, 0x00, 0x00, 0xDB, 0xB2, 0xAE, 0x9C });
            return buf.GUJXYIRq61W();
        }
        #endregion
        #endregion
    }
}
