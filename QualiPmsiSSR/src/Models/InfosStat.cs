/*
 * Plain counters for patients, stays, finished stays, RHS and days, plus stay tariff totals.
 */
namespace QualiPmsiSSR.Models
{
	public class InfosStat
	{
		public int NbPatient;
		public int NbSejour;
		public int TarifSejour;
		public int NbSejourFini;
		public int TarifSejourFini;
		public int NbRHS;
		public int NbJour;
	}
}
