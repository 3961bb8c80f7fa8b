/*
 * A saved account of the settings file: its number, password hash (md5 hex), last sign-in time
 * and whether the program signs it in at start.
 */
using System;

namespace Dapper
{
	public class Account
	{
		public uint QQ { get; set; }

		public string Password { get; set; }

		public DateTime LastTime { get; set; }

		public bool AutoLogin { get; set; }
	}
}
