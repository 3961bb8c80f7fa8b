/*
 * One row of the local points table: the points an account holds in one group, in the ten
 * columns Extcredits0..Extcredits9. The property names are the column names, so Dapper maps the
 * rows straight onto this class.
 */
namespace Dapper
{
	public class Extcredits
	{
		public long Id { get; set; }

		/// <summary>The group's external id; 0 for points credited outside any group.</summary>
		public long ExternalId { get; set; }

		public long QQ { get; set; }

		public long Extcredits0 { get; set; }
		public long Extcredits1 { get; set; }
		public long Extcredits2 { get; set; }
		public long Extcredits3 { get; set; }
		public long Extcredits4 { get; set; }
		public long Extcredits5 { get; set; }
		public long Extcredits6 { get; set; }
		public long Extcredits7 { get; set; }
		public long Extcredits8 { get; set; }
		public long Extcredits9 { get; set; }
	}
}
