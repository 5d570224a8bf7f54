namespace Selvira.SSR
{
	/// <summary>
	/// Représente le type d'hospitalisation d'un séjour.
	/// </summary>
	public enum TypeHospitalisation : byte
	{
		/// <summary>
		/// Values 1 to 4 match the digits read and written for hospitalisation type.
		/// </summary>
		Inconnu = 0,
		Complète = 1,
		PartielleJour = 2,
		PartielleNuit = 3,
		Séance = 4
	}
}
