namespace PacketBuilders {
    using domd9Nyky4kT1kGCEfe;
    using iKHmwejBoC2yFW0CJ9f;
    using QRygCVjOOSJQrEUCTsM;
    using System.Runtime.CompilerServices;
    using System.Text;
    using u6vTLCjmofaUGRIyJ0K;

    /// <summary>
    /// One client packet whose body layout depends on the packet type.
    /// </summary>
    internal class ClientPacket : PacketBase {
        private PacketType packetType;
        private byte[] sessionKey;
        private uint uin;
        private string accountName;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public PacketType GetPacketType() {
            return this.packetType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetPacketType(PacketType value) {
            this.packetType = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public byte[] GetSessionKey() {
            return this.sessionKey;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetSessionKey(byte[] value) {
            this.sessionKey = value;
        }

        public uint Uin {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return this.uin;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                this.uin = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public string GetAccountName() {
            return this.accountName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetAccountName(string value) {
            this.accountName = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ClientPacket(ValdaRio.Framework.QQClient client) : base(client, (PacketKind)8) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override byte[] BuildPayload() {
            // A null name becomes empty so the UTF-8 encoding calls below do not throw.
            if (this.GetAccountName() == null) {
                this.SetAccountName(string.Empty);
            }
            PacketBuffer buffer = new PacketBuffer();
            buffer.KytXYJAolsj((byte)this.ts6X2dlv8cD());
            buffer.RUXXY8rknlF(this.WgwX2pysAty());
            // The type byte is written for every type. A type outside the cases below gets only
            // this common header.
            buffer.KytXYJAolsj((byte)this.GetPacketType());
            switch (this.GetPacketType()) {
            case (PacketType)1:
                // Type 1 body: session key, three zero bytes, the account name, then a fixed
                // nine-byte trailer written as is.
                buffer.qQaXYTpygxH(this.GetSessionKey());
                buffer.WXUXYwufp41(new byte[3]);
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(this.GetAccountName());
                buffer.qQaXYTpygxH(bytes);
                buffer.WXUXYwufp41(new byte[]{
                    1,
                    0,
                    1,
                    0,
                    4,
                    0,
                    107,
                    0,
                    0
                });
                break;
            // Types 2 and 12 share one layout, as do 3 and 13.
            case (PacketType)2:
            case (PacketType)12:
                buffer.RUXXY8rknlF(this.Uin);
                buffer.KytXYJAolsj(0);
                buffer.qQaXYTpygxH(this.GetSessionKey());
                break;
            case (PacketType)3:
            case (PacketType)13:
                buffer.RUXXY8rknlF(this.Uin);
                byte[] nameBytes = System.Text.Encoding.UTF8.GetBytes(this.GetAccountName());
                // The one-byte prefix counts UTF-8 bytes, not characters, so it matches the name
                // only up to 255 bytes. "abc" gives 3.
                buffer.KytXYJAolsj((byte)nameBytes.Length);
                buffer.WXUXYwufp41(nameBytes);
                buffer.qQaXYTpygxH(this.GetSessionKey());
                break;
            }
            return buffer.GUJXYIRq61W();
        }
    }
}
