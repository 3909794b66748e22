/*
 * Holds six values that the constructor stores exactly as passed, with no checks: two integer ids
 * and four strings, each exposed as a settable property.
 */
namespace dorvatra.common
{
	public class GraphInfo
	{
		public int cmid { get; set; }
		public string method { get; set; }
		public string charnm { get; set; }
		public string unitnm { get; set; }
		public string mnemo { get; set; }
		public int ctid { get; set; }

		public GraphInfo(int pcmid, string pmethod, string pcharnm, string punitnm, string pmnemo, int pctid)
		{
			this.cmid = pcmid;
			this.method = pmethod;
			this.charnm = pcharnm;
			this.unitnm = punitnm;
			this.mnemo = pmnemo;
			this.ctid = pctid;
		}
	}
}
