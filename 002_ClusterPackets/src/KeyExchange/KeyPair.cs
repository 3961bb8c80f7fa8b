/*
 * Holds two byte arrays, a public key and a secondary key, as one settable pair.
 */
using System.Security.Cryptography;

namespace KeyExchange
{
	internal class KeyPair
	{
		private byte[] publicKey;

		private byte[] secondaryKey;

		public byte[] PublicKey
		{
			get
			{
				return this.publicKey;
			}
			set
			{
				this.publicKey = value;
			}
		}

		public byte[] SecondaryKey
		{
			get
			{
				return this.secondaryKey;
			}
			set
			{
				this.secondaryKey = value;
			}
		}

		/// <summary>
		/// Keeps both arrays by reference, so a caller changing an array afterwards changes this
		/// pair too.
		/// </summary>
		public KeyPair(byte[] publicKey, byte[] secondaryKey)
		{
			this.PublicKey = publicKey;
			this.SecondaryKey = secondaryKey;
		}
	}
}
