/*
 * An official notice, as the notice service sends it in JSON and as the local database stores it
 * in the ValdaRioMessage table. ToString joins the fields with '|'.
 */
using System;

namespace Dapper
{
	public class ValdaRioMessage
	{
		public long Id { get; set; }
		public string Title { get; set; }
		public string Content { get; set; }
		public DateTime AddTime { get; set; }

		public override string ToString()
		{
			return string.Format("{0}|{1}|{2}|{3}", Id, Title, Content, AddTime);
		}
	}
}
