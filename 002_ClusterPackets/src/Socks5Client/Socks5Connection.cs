namespace Socks5Client {
    using a6k4OfYtFtg12YOHUUe;
    using BittW5YiP5liTnTbBbq;
    using fm75luDYTNbf9H0S5Zb;
    using Hljnl6YGRlyGTp2ypdQ;
    using LK6pGAYag4X3MbNSPHx;
    using N0gEEwYm6jPdXkZXaDJ;
    using Q6wmMUyqGG6bdvqnYqX;
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Text;
    using zfJxy8Y13aUyJbs3oxW;

    /// <summary>
    /// SOCKS5 client over an existing socket, either blocking or callback-driven. The stored
    /// callback gets null on success or the exception on failure.
    /// </summary>
    internal sealed class Socks5Connection : ProxyClientBase {
        private string password;
        private byte[] requestBytes;

        /// <summary>
        /// User name and password default to empty strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Socks5Connection(System.Net.Sockets.Socket socket) : this(socket, "") {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Socks5Connection(System.Net.Sockets.Socket socket, string user) : this(socket, user, "") {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Socks5Connection(System.Net.Sockets.Socket socket, string user, string password) : base(socket, user) {
            this.SetPassword(password);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NegotiateAuthentication() {
            // Greeting: version 5, two methods offered, 0 (no authentication) and 2 (user name and
            // password). The proxy chooses, so it may pick 0 even when a password was given.
            base.GQBu6OQtLG().Send(new byte[]{
                    5,
                    2,
                    0,
                    2
                });
            byte[] array = base.kNCuRmmeAV(2);
            // 255 is the proxy's answer when none of the offered methods is acceptable.
            if (array[1] == 255) {
                throw new SocksException(CodePageResolver.hsvXyzcINHu(338246));
            }
            IAuthenticator authenticator = null;
            switch (array[1]) {
            case 0:
                authenticator = new NoAuthAuthenticator(base.GQBu6OQtLG());
                break;
            case 2:
                authenticator = new UsernamePasswordAuthenticator(base.GQBu6OQtLG(), base.Vbtuuygbh0(), this.GetPassword());
                break;
            default:
                throw new System.Net.ProtocolViolationException();
            }
            authenticator.qVuesVsJ2hn();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] BuildHostRequest(string host, int port) {
            if (host == null) {
                throw new System.ArgumentNullException();
            }
            // The name length must fit the single length byte, hence at most 255.
            if (port <= 0 || port > 65535 || host.Length > 255) {
                throw new System.ArgumentException();
            }
            // Layout is version 5, command 1 (connect), reserved 0, address type 3 (domain name),
            // length, name, then a two-byte port. "example.com" (11 chars) gives 7 + 11 = 18
            // bytes.
            byte[] array = new byte[7 + host.Length];
            array[0] = 5;
            array[1] = 1;
            array[2] = 0;
            array[3] = 3;
            array[4] = (byte)host.Length;
            // ASCII yields one byte per char, so the copied count matches the length byte.
            System.Array.Copy(System.Text.Encoding.ASCII.GetBytes(host), 0, array, 5, host.Length);
            System.Array.Copy(UKiuGQAvY0(port), 0, array, host.Length + 5, 2);
            return array;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] BuildEndPointRequest(System.Net.IPEndPoint endPoint) {
            if (endPoint == null) {
                throw new System.ArgumentNullException();
            }
            // Address type 1 (IPv4): 4 header bytes, 4 address bytes and 2 port bytes make 10.
            byte[] array = new byte[10];
            array[0] = 5;
            array[1] = 1;
            array[2] = 0;
            array[3] = 1;
            System.Array.Copy(endPoint.Address.GetAddressBytes(), 0, array, 4, 4);
            System.Array.Copy(UKiuGQAvY0(endPoint.Port), 0, array, 8, 2);
            return array;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BOFesnvUpKd(string host, int port) {
            SendConnectRequest(this.BuildHostRequest(host, port));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BOFesnvUpKd(System.Net.IPEndPoint endPoint) {
            SendConnectRequest(this.BuildEndPointRequest(endPoint));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendConnectRequest(byte[] request) {
            // The method exchange must complete before the request goes out, because the proxy
            // reads bytes in protocol order.
            NegotiateAuthentication();
            base.GQBu6OQtLG().Send(request);
            byte[] array = base.kNCuRmmeAV(4);
            // Byte 1 of the reply is the status. Any non-zero value is a refusal, and its code is
            // carried in the exception after the socket is closed.
            if (array[1] != 0) {
                base.GQBu6OQtLG().Close();
                throw new SocksException((int)array[1]);
            }
            // The bound address is read and discarded so the next read starts on tunnelled data.
            // Type 1 is 4 + 2 = 6 bytes, type 3 is a length byte then length + 2, and type 4 is 16
            // + 2 = 18.
            switch (array[3]) {
            case 1:
                array = base.kNCuRmmeAV(6);
                return;
            case 3:
                array = base.kNCuRmmeAV(1);
                array = base.kNCuRmmeAV(array[0] + 2);
                return;
            case 4:
                array = base.kNCuRmmeAV(18);
                return;
            default:
                base.GQBu6OQtLG().Close();
                throw new System.Net.ProtocolViolationException();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override PendingConnect BeginConnect2(string host, int port, ErrorCallback callback, System.Net.IPEndPoint proxyEndPoint) {
            // Callback and request are stored before BeginConnect, since the completion handlers
            // may run on another thread at once. Building the request first also makes a bad host
            // or port throw here, before any connection attempt.
            base.JEFgmlF0cV = callback;
            SetRequestBytes(BuildHostRequest(host, port));
            base.GQBu6OQtLG().BeginConnect(proxyEndPoint, new System.AsyncCallback(OnConnected), base.GQBu6OQtLG());
            base.JB6g2F1Jng(new PendingConnect());
            return base.d6buzLrWGr();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override PendingConnect BeginConnect3(System.Net.IPEndPoint endPoint, ErrorCallback callback, System.Net.IPEndPoint proxyEndPoint) {
            base.JEFgmlF0cV = callback;
            SetRequestBytes(BuildEndPointRequest(endPoint));
            base.GQBu6OQtLG().BeginConnect(proxyEndPoint, new System.AsyncCallback(OnConnected), base.GQBu6OQtLG());
            base.JB6g2F1Jng(new PendingConnect());
            return base.d6buzLrWGr();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConnected(System.IAsyncResult result) {
            try {
                base.GQBu6OQtLG().EndConnect(result);
            } catch (System.Exception ex) {
                base.JEFgmlF0cV.Invoke(ex);
                return;
            }
            try {
                base.GQBu6OQtLG().BeginSend(new byte[]{
                    5,
                    2,
                    0,
                    2
                }, 0, 4, System.Net.Sockets.SocketFlags.None, new System.AsyncCallback(this.OnGreetingSent), base.GQBu6OQtLG());
            } catch (System.Exception ex) {
                base.JEFgmlF0cV.Invoke(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnGreetingSent(System.IAsyncResult result) {
            try {
                base.GQBu6OQtLG().EndSend(result);
            } catch (System.Exception ex) {
                base.JEFgmlF0cV.Invoke(ex);
                return;
            }
            try {
                // The method reply is gathered into a fresh 1024-byte buffer with the count reset
                // to 0.
                yBkgjjUAZ9(new byte[1024]);
                GHqgodZTMf(0);
                base.GQBu6OQtLG().BeginReceive(DocgMfmaBq(), 0, DocgMfmaBq().Length, System.Net.Sockets.SocketFlags.None, new System.AsyncCallback(this.OnMethodReceived), base.GQBu6OQtLG());
            } catch (System.Exception ex) {
                base.JEFgmlF0cV.Invoke(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMethodReceived(System.IAsyncResult result) {
            try {
                base.GHqgodZTMf(base.eVGgrjImRv() + base.GQBu6OQtLG().EndReceive(result));
                // Zero bytes received means the proxy closed the connection, which is reported as
                // a SocketException.
                if (base.eVGgrjImRv() <= 0) {
                    throw new System.Net.Sockets.SocketException();
                }
            } catch (System.Exception ex) {
                base.JEFgmlF0cV.Invoke(ex);
                return;
            }
            try {
                // Keep receiving, appending after what already arrived, until both reply bytes are
                // in.
                if (base.eVGgrjImRv() < 2) {
                    base.GQBu6OQtLG().BeginReceive(base.DocgMfmaBq(), base.eVGgrjImRv(), base.DocgMfmaBq().Length - base.eVGgrjImRv(), System.Net.Sockets.SocketFlags.None, new System.AsyncCallback(this.OnMethodReceived), base.GQBu6OQtLG());
                } else {
                    IAuthenticator authenticator = null;
                    switch (base.DocgMfmaBq()[1]) {
                    case 0:
                        authenticator = new NoAuthAuthenticator(base.GQBu6OQtLG());
                        break;
                    case 2:
                        authenticator = new UsernamePasswordAuthenticator(base.GQBu6OQtLG(), base.Vbtuuygbh0(), this.GetPassword());
                        break;
                    // Any other method, including 255, is reported through the callback instead of
                    // thrown.
                    default:
                        base.JEFgmlF0cV.Invoke(new System.Net.Sockets.SocketException());
                        return;
                    }
                    authenticator.T4ies48g7D1(new ErrorCallback(this.OnAuthenticated));
                }
            } catch (System.Exception ex) {
                base.JEFgmlF0cV.Invoke(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAuthenticated(System.Exception error) {
            if (error != null) {
                base.JEFgmlF0cV.Invoke(error);
                return;
            }
            try {
                base.GQBu6OQtLG().BeginSend(this.GetRequestBytes(), 0, this.GetRequestBytes().Length, System.Net.Sockets.SocketFlags.None, new System.AsyncCallback(this.OnRequestSent), base.GQBu6OQtLG());
            } catch (System.Exception ex) {
                base.JEFgmlF0cV.Invoke(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRequestSent(System.IAsyncResult result) {
            try {
                base.GQBu6OQtLG().EndSend(result);
            } catch (System.Exception ex) {
                base.JEFgmlF0cV.Invoke(ex);
                return;
            }
            try {
                // Five bytes: the four-byte header plus the first address byte, which for a domain
                // name is its length.
                yBkgjjUAZ9(new byte[5]);
                GHqgodZTMf(0);
                base.GQBu6OQtLG().BeginReceive(DocgMfmaBq(), 0, DocgMfmaBq().Length, System.Net.Sockets.SocketFlags.None, new System.AsyncCallback(this.OnReplyHeaderReceived), base.GQBu6OQtLG());
            } catch (System.Exception ex) {
                base.JEFgmlF0cV.Invoke(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnReplyHeaderReceived(System.IAsyncResult result) {
            try {
                base.GHqgodZTMf(base.eVGgrjImRv() + base.GQBu6OQtLG().EndReceive(result));
            } catch (System.Exception ex) {
                base.JEFgmlF0cV.Invoke(ex);
                return;
            }
            try {
                // Repeats until exactly 5 bytes are in, with partial reads appended at the current
                // count.
                if (base.eVGgrjImRv() == DocgMfmaBq().Length) {
                    ProcessReplyHeader(this.DocgMfmaBq());
                } else {
                    base.GQBu6OQtLG().BeginReceive(base.DocgMfmaBq(), base.eVGgrjImRv(), base.DocgMfmaBq().Length - base.eVGgrjImRv(), System.Net.Sockets.SocketFlags.None, new System.AsyncCallback(this.OnReplyHeaderReceived), base.GQBu6OQtLG());
                }
            } catch (System.Exception ex) {
                base.JEFgmlF0cV.Invoke(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessReplyHeader(byte[] header) {
            // Remaining bytes after the 5 already read: IPv4 is 3 + 2 = 5, a domain name is
            // header[4] + 2, and IPv6 is 15 + 2 = 17.
            switch (header[3]) {
            case 1:
                base.yBkgjjUAZ9(new byte[5]);
                break;
            case 3:
                base.yBkgjjUAZ9(new byte[header[4] + 2]);
                break;
            case 4:
                base.yBkgjjUAZ9(new byte[17]);
                break;
            default:
                // This exception reaches the caller's catch and from there the callback.
                throw new System.Net.ProtocolViolationException();
            }
            base.GHqgodZTMf(0);
            base.GQBu6OQtLG().BeginReceive(base.DocgMfmaBq(), 0, base.DocgMfmaBq().Length, System.Net.Sockets.SocketFlags.None, new System.AsyncCallback(this.OnReplyAddressReceived), base.GQBu6OQtLG());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnReplyAddressReceived(System.IAsyncResult result) {
            try {
                base.GHqgodZTMf(base.eVGgrjImRv() + base.GQBu6OQtLG().EndReceive(result));
            } catch (System.Exception ex) {
                base.JEFgmlF0cV.Invoke(ex);
                return;
            }
            try {
                if (base.eVGgrjImRv() == DocgMfmaBq().Length) {
                    // Null tells the callback the tunnel is ready.
                    base.JEFgmlF0cV.Invoke(null);
                } else {
                    base.GQBu6OQtLG().BeginReceive(base.DocgMfmaBq(), base.eVGgrjImRv(), base.DocgMfmaBq().Length - base.eVGgrjImRv(), System.Net.Sockets.SocketFlags.None, new System.AsyncCallback(this.OnReplyAddressReceived), base.GQBu6OQtLG());
                }
            } catch (System.Exception ex) {
                base.JEFgmlF0cV.Invoke(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        private string GetPassword() {
            return this.password;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        private void SetPassword(string value) {
            // Null is rejected; the shorter constructors pass an empty string instead.
            if (value == null) {
                throw new System.ArgumentNullException();
            }
            this.password = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        private byte[] GetRequestBytes() {
            return this.requestBytes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        private void SetRequestBytes(byte[] value) {
            this.requestBytes = value;
        }
    }
}
