namespace Selvira.SSR
{
	/// <summary>
	/// Représente le sexe d'un patient.
	/// </summary>
	public enum Sexe : byte
	{
		/// <summary>
		/// The values are written directly as the sex digit.
		/// </summary>
		Inconnu = 0,
		Masculin = 1,
		Féminin = 2
	}
}
