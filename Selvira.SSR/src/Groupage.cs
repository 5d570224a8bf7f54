namespace Selvira.SSR
{
	using System.Collections.Generic;

	/// <summary>
	/// Résultat du groupage.
	/// </summary>
	public class Groupage
	{
		/// <summary>
		/// Groupe Médico-Economique.
		/// </summary>
		public string GME;

		/// <summary>
		/// Groupe Médico-Tarifaire.
		/// </summary>
		public int GMT;

		/// <summary>
		/// Code retour du groupage.
		/// </summary>
		public short CodeRetour;

		/// <summary>
		/// Liste des codes des diagnostics principaux.
		/// </summary>
		public List<string> CodesPrincipaux = new List<string>();

		/// <summary>
		/// Instancie un groupage à partir d'un GME, du code du diagnostic principal.
		/// </summary>
		/// <param name="gme"></param>
		/// <param name="codePrincipal"></param>
		public Groupage(string gme, string codePrincipal)
		{
			// Each constructor stores the GME and the principal diagnosis codes in the order
			// given; GMT stays 0 until it is set separately.
			this.GME = gme;
			this.CodesPrincipaux.Add(codePrincipal);
		}

		/// <summary>
		/// Instancie un groupage à partir d'un GME et des codes des diagnostics principaux.
		/// </summary>
		/// <param name="gme"></param>
		/// <param name="codePrincipal1"></param>
		/// <param name="codePrincipal2"></param>
		public Groupage(string gme, string codePrincipal1, string codePrincipal2)
		{
			this.GME = gme;
			this.CodesPrincipaux.Add(codePrincipal1);
			this.CodesPrincipaux.Add(codePrincipal2);
		}

		/// <summary>
		/// Instancie un groupage à partir d'un Groupe Médico-Economique et des codes des diagnostics principaux.
		/// </summary>
		/// <param name="gme"></param>
		/// <param name="codePrincipal1"></param>
		/// <param name="codePrincipal2"></param>
		/// <param name="codePrincipal3"></param>
		public Groupage(string gme, string codePrincipal1, string codePrincipal2, string codePrincipal3)
		{
			this.GME = gme;
			this.CodesPrincipaux.Add(codePrincipal1);
			this.CodesPrincipaux.Add(codePrincipal2);
			this.CodesPrincipaux.Add(codePrincipal3);
		}

		/// <summary>
		/// Création d'un groupage s'étant soldé par un code retour à partir de son code retour.
		/// </summary>
		/// <param name="codeRetour"></param>
		public Groupage(short codeRetour)
		{
			// A grouping that ended in a return code carries no GME; ToString then writes "20", six
			// blanks and the padded code.
			CodeRetour = codeRetour;
        }

        public Groupage()
        {

        }
		
		/// <summary>
		/// Retourne le Groupe Médico-Tarifaire résultat du groupage.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// A zero return code means grouping succeeded: the result is "20", the GME, "000" and
			// a trailing space; otherwise the three-digit return code and "X" follow instead. The GME
			// takes six characters, blank when there is none, so the length stays fixed at 12,
			// matching the twelve blanks written when no grouping exists.
			string gme = (GME ?? "").PadRight(6);
			if (CodeRetour == 0)
			{
				return "20" + gme + "000 ";
			}
			else
			{
				return "20" + gme + CodeRetour.ToString().PadLeft(3, '0') + "X";
			}
		}
	}
}
