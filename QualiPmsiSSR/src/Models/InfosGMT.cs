/*
 * Holds one GMT's code, its label, the flat-rate zone bounds, and the zone tariffs and
 * supplements.
 */
namespace QualiPmsiSSR.Models
{
	public class InfosGMT
	{
		public int Code;
		public string Libellé;
		public int DébutZoneForfaitaire;
		public int FinZoneForfaitaire;
		public double TarifZoneBasse;
		public double TarifZoneForfaitaire;
		public double SupplémentZoneBasse;
		public double SupplémentZoneHaute;
	}
}
