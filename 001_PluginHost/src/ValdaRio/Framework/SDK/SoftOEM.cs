/*
 * The product's own name, author and icon (a blank placeholder).
 */
namespace ValdaRio.Framework.SDK
{
	public class SoftOEM
	{
		public static readonly SoftOEM Instance = new SoftOEM();

		public string SoftName = "PluginHost";

		public string Author = "PluginHost";

		public string ICON = "AAABAAEAEBACAAEAAQCwAAAAFgAAACgAAAAQAAAAIAAAAAEAAQAAAAAAgAAAAAAAAAAAAAAAAgAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAD//wAA//8AAP//AAD//wAA//8AAP//AAD//wAA//8AAP//AAD//wAA//8AAP//AAD//wAA//8AAP//AAD//wAA";
	}
}
