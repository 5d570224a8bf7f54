using System;
using System.Collections.Generic;

namespace Selvira.SSR
{
	/// <summary>
	/// Représente un séjour SSR, composé d'un ou plusieurs RHS.
	/// </summary>
	public class Séjour
	{
		#region Propriétés

		public int FinessEtab;

		/// <summary>
		/// Numéro anonymisé du séjour.
		/// </summary>
		public int Numero;

		/// <summary>
		/// Numéro administratif du séjour.
		/// </summary>
		public int NumAdmin;

		/// <summary>
		/// Date de début du séjour.
		/// </summary>
		public DateTime DateDebut;

		/// <summary>
		/// Date de fin du séjour.
		/// </summary>
		public DateTime DateFin;

		/// <summary>
		/// Date de naissance du patient.
		/// </summary>
		public DateTime DateNaissance;

		/// <summary>
		/// Sexe du patient.
		/// </summary>
		public Sexe Sexe;

		/// <summary>
		/// Code postal du patient.
		/// </summary>
		public int CodePostal;

		/// <summary>
		/// Type d'hospitalisation du séjour.
		/// </summary>
		public TypeHospitalisation TypeHospi;

		/// <summary>
		/// Date d'intervention chirurgical dans le cas du chirurgical fracturé.
		/// </summary>
		public DateTime DateInterChir;

		/// <summary>
		/// Booléen indiquant si le séjour concerne un patient en situation de soin palliatif.
		/// </summary>
		public bool ProjetTherapeutique;

		public double Tarif;

		/// <summary>
		/// Liste de RHS.
		/// </summary>
		public List<RHS> RHS = new List<RHS>();

		#endregion

		/// <summary>
		/// Constructeur par défaut.
		/// </summary>
		public Séjour()
		{
		}

		/// <summary>
		/// Instancie un objet séjour à partir d'une ligne du fichier RHS du PMSI.
		/// </summary>
		/// <param name="ligne"></param>
		public Séjour(string ligne)
		{
			// The first RHS is built from the raw line before the grouped prefix is stripped,
			// because the RHS constructor strips it itself.
			this.RHS.Add(new RHS(ligne));

			// Same 13-character grouped prefix as in RHS; the stay fields below use ungrouped
			// offsets.
			if (ligne.Substring(10, 2) == "M1")
			{
				ligne = ligne.Substring(13);
			}
			this.FinessEtab = int.Parse(ligne.Substring(0, 9));
			this.Numero = int.Parse(ligne.Substring(12, 7));
			this.NumAdmin = int.Parse(ligne.Substring(19, 20));
			this.DateDebut = Date.FromString(ligne.Substring(51, 8));
			this.DateFin = Date.FromString(ligne.Substring(59, 8));
			this.DateNaissance = Date.FromString(ligne.Substring(67, 8));
			// Any code other than '1' or '2' leaves Sexe at Inconnu.
			if (ligne[75] == '1')
			{
				this.Sexe = Sexe.Masculin;
			}
			else if (ligne[75] == '2')
			{
				this.Sexe = Sexe.Féminin;
			}
			this.CodePostal = int.Parse(ligne.Substring(76, 5));
			// An unknown code leaves TypeHospi at Inconnu.
			switch (ligne[81])
			{
				case '1': this.TypeHospi = TypeHospitalisation.Complète; break;
				case '2': this.TypeHospi = TypeHospitalisation.PartielleJour; break;
				case '3': this.TypeHospi = TypeHospitalisation.PartielleNuit; break;
				case '4': this.TypeHospi = TypeHospitalisation.Séance; break;
			}
			this.DateInterChir = Date.FromString(ligne.Substring(122, 8));
			this.ProjetTherapeutique = ligne[167] == '1' ? true : false;
		}		

		/// <summary>
		/// Fusionne le séjour avec le séjour paramètre, En recalculant 
		/// les bornes du séjour à partir des RHS et en ajoutant la liste de RHS du paramètre au séjour.
		/// </summary>
		/// <param name="sejour"></param>
		public void Fusionner(Séjour sejour)
		{
			// Merging widens the dates to the earliest start and latest end; the surgery date
			// takes the later one, and a true project flag is never reset.
			if (sejour.DateDebut < this.DateDebut)
			{
				this.DateDebut = sejour.DateDebut;
			}
			if (sejour.DateFin > this.DateFin)
			{
				this.DateFin = sejour.DateFin;
			}
			if (sejour.DateInterChir > this.DateInterChir)
			{
				this.DateInterChir = sejour.DateInterChir;
			}
			if (sejour.ProjetTherapeutique)
			{
				this.ProjetTherapeutique = sejour.ProjetTherapeutique;
			}
			this.RHS.AddRange(sejour.RHS);
		}

		/// <summary>
		/// Calcul un tarif selon les règles de tarification des séjours d'un type d'hospitalisation à temps complet.
		/// </summary>
		/// <param name="dzf"></param>
		/// <param name="fzf"></param>
		/// <param name="tzb"></param>
		/// <param name="tzf"></param>
		/// <param name="szb"></param>
		/// <param name="szh"></param>
		public void CalculTarifHospiComplète(
			int dzf, int fzf,
			double tzb,
			double tzf,
			double szb,
			double szh
			)
		{
			// Base tarif tzf applies between the bounds. One present day with fzf > 0 gives tzb.
			// Above fzf, each extra day adds szh: fzf 30, 35 days gives tzf + 5 × szh. Below dzf,
			// tzb plus szb per further day: 3 days gives tzb + 2 × szb.
			this.Tarif = tzf;
			int jours = NbJoursPresent();

			if (jours == 1 && fzf > 0)
			{
				this.Tarif = tzb;
			}
			else if (fzf > 0 && jours > fzf)
			{
				this.Tarif = tzf + (jours - fzf) * szh;
			}
			else if (jours < dzf)
			{
				this.Tarif = tzb + (jours - 1) * szb;
			}
			// Exit mode '9' never pays less than tzf.
			if (ModeSortie() == '9' && this.Tarif < tzf)
			{
				this.Tarif = tzf;
			}
		}

		/// <summary>
		/// Calcul un tarif selon les règles de tarification des séjours d'un type d'hospitalisation à temps partiel.
		/// </summary>
		/// <param name="rhs"></param>
		/// <param name="tzb"></param>
		/// <param name="tzf"></param>
		public void CalculTarifHospiPartielle(
			RHS rhs,
			double tzb,
			double tzf
			)
		{
			// Tarif per present day uses tzb when positive, otherwise tzf; it is added to Tarif,
			// so repeated calls per RHS accumulate.
			double tarif = 0;

			if (tzb > 0)
			{
				tarif = (rhs.NbJoursPresentSemaine() + rhs.NbJoursPresentWeekend()) * tzb;
			}
			else
			{
				tarif = (rhs.NbJoursPresentSemaine() + rhs.NbJoursPresentWeekend()) * tzf;
			}
			if (rhs.ModeSortie == '9' && tarif < tzf)
			{
				tarif = tzf;
			}
			this.Tarif += tarif;
		}

		/// <summary>
		/// Calcule le score de RR du séjour.
		/// </summary>
		/// <returns></returns>
		public int ScoreRR()
		{
			int points = 0;
			int nbJourPresent = 0;

			foreach (RHS rhs in this.RHS)
			{
				foreach (ActeCSARR acte in rhs.ActesCSARR)
				{
					points += acte.Ponderation();
				}
				foreach (ActeCCAM acte in rhs.ActesCCAM)
				{
					points += acte.Ponderation();
				}
				// Per RHS, weekdays count, or weekend days when no weekday is present; the total
				// divides the summed points.
				int nbJourPresentSemaine = rhs.NbJoursPresentSemaine();
				if (nbJourPresentSemaine == 0)
				{
					nbJourPresentSemaine = rhs.NbJoursPresentWeekend();
				}
				nbJourPresent += nbJourPresentSemaine;
			}
			if (nbJourPresent == 0)
			{
				return points;
			}
			return points / nbJourPresent;
		}

		public int AgePatient()
		{
			// Age at stay start: one less when the birthday is still ahead. Born 15 June 1950,
			// start 1 March 2020: 70, then 69.
			int age = this.DateDebut.Year - this.DateNaissance.Year;

			if (this.DateNaissance > this.DateDebut.AddYears(-age))
			{
				age--;
			}
			return age;
		}

		public int NbJoursPresent()
		{
			int nb = 0;

			foreach (RHS rhs in this.RHS)
			{
				nb += rhs.NbJoursPresentSemaine() + rhs.NbJoursPresentWeekend();
			}
			return nb;
		}
		
		public char ModeSortie()
		{
			// The last RHS in the list gives the exit mode; an empty list throws.
			return this.RHS[this.RHS.Count - 1].ModeSortie;
		}
	}
}
