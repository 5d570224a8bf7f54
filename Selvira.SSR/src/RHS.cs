namespace Selvira.SSR
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Représente un bloc M09 d'un RHS de SSR.
	/// </summary>
	public class RHS
	{
		#region Propriétés

		/// <summary>
		/// Semaine du RHS.
		/// </summary>
		public int Semaine;

		/// <summary>
		/// Année du RHS.
		/// </summary>
		public int Annee;

		public Groupage Groupage;

		/// <summary>
		/// Date d'entrée du patient.
		/// </summary>
		public DateTime DateEntree;

		/// <summary>
		/// Mode d'entrée du patient.
		/// </summary>
		public char ModeEntree = ' ';

		/// <summary>
		/// Provenance du patient (dans le cas d'un mode d'entrée = mutation).
		/// </summary>
		public char Provenance = ' ';

		/// <summary>
		/// Date de sortie du patient.
		/// </summary>
		public DateTime DateSortie;

		/// <summary>
		/// Mode de sortie du patient.
		/// </summary>
		public char ModeSortie = ' ';

		/// <summary>
		/// Destination du patient (dans le cas d'un mode de sortie = mutation).
		/// </summary>
		public char Destination = ' ';

		/// <summary>
		/// Tableau de booleen ayant pour valeur true si le patient a été présent le jour de la semaine concerné,
		/// false dans le cas contraire.
		/// </summary>
		public BitArray Presences = new BitArray(7);

		/// <summary>
		/// Code de l'unité médicale ayant pris en charge le patient durant la semaine.
		/// </summary>
		public string UM;

		/// <summary>
		/// Code d'autorisation UM : les premiers caractères de gauche à droite
		/// correspondant au minimum d'accueil, les derniers correspondant au maximum d'accueil.
		/// </summary>
		public string Autorisation;

		/// <summary>
		/// Code de l'unité médicale ayant consacré au patient durant la semaine le plus de temps de présence par un personnel non médical.
		/// </summary>
		public string FPP;

		/// <summary>
		/// Code de l'unité médicale ayant consacré au patient durant la semaine le plus de temps de présence par un médecin.
		/// </summary>
		public string MMP;

		/// <summary>
		/// Code de l'unité médicale de la semaine dont la discipline paraît la plus adaptée à l'état du patient.
		/// </summary>
		public string AE;

		/// <summary>
		/// Degré de dépendance physique de "0" à "3" : dépendance à l'habillage.
		/// </summary>
		public byte DependanceHabillage;

		/// <summary>
		/// Degré de dépendance physique de "0" à "3" : dépendance à la locomotion.
		/// </summary>
		public byte DependanceDeplacement;

		/// <summary>
		/// Degré de dépendance physique de "0" à "3" : dépendance à l'alimentation.
		/// </summary>
		public byte DependanceAlimentation;

		/// <summary>
		/// Degré de dépendance physique de "0" à "3" : dépendance à la continence.
		/// </summary>
		public byte DependanceContinence;

		/// <summary>
		/// Degré de dépendance cognitive de "0" à "3" : dépendance au comportement adapté.
		/// </summary>
		public byte DependanceComportement;

		/// <summary>
		/// Degré de dépendance cognitive de "0" à "3" : dépendance à la relation.
		/// </summary>
		public byte DependanceRelation;

		/// <summary>
		/// Permet de savoir si le patient est dans une situation de soin palliatif
		/// mais avec un potentiel de récupération.
		/// </summary>
		public bool LitSoinPalliatif = false;

		/// <summary>
		/// Code des diagnostics.
		/// </summary>
		public List<string> Diagnostics = new List<string>();

		/// <summary>
		/// Code des actes CSARR.
		/// </summary>
		public List<ActeCSARR> ActesCSARR = new List<ActeCSARR>();

		/// <summary>
		/// Code des actes CCAM.
		/// </summary>
		public List<ActeCCAM> ActesCCAM = new List<ActeCCAM>();

		#endregion

		/// <summary>
		/// Contructeur par défaut.
		/// </summary>
		public RHS()
		{
		}

		/// <summary>
		/// Instancie un objet RHS à partir d'un ligne du fichier RHS du PMSI.
		/// </summary>
		/// <param name="ligne"></param>
		public RHS(string ligne)
		{
			// A grouped line ("M1" at offset 10) carries 13 extra leading characters: GME at 54
			// and return code at 60 are read first, then the line is cut so every later offset
			// matches an ungrouped line.
			if (ligne.Substring(10, 2) == "M1")
			{
                this.Groupage = new Groupage();
				this.Groupage.GME = ligne.Substring(54, 6).Trim();
				// short.Parse throws on a blank or non-numeric return code, so a grouped line must
				// carry three digits here.
				this.Groupage.CodeRetour = short.Parse(ligne.Substring(60, 3));

				ligne = ligne.Substring(13);
			}
			this.DateEntree = Date.FromString(ligne.Substring(82, 8));
			this.ModeEntree = ligne[90];
			this.Provenance = ligne[91];
			this.DateSortie = Date.FromString(ligne.Substring(92, 8));
			this.ModeSortie = ligne[100];
			this.Destination = ligne[101];
			this.Semaine = int.Parse(ligne.Substring(102, 2));
			this.Annee = int.Parse(ligne.Substring(104, 4));
			// Presence flags run Monday to Sunday; any character other than '1' counts as absent.
			this.Presences[0] = ligne[108] == '1' ? true : false;
			this.Presences[1] = ligne[109] == '1' ? true : false;
			this.Presences[2] = ligne[110] == '1' ? true : false;
			this.Presences[3] = ligne[111] == '1' ? true : false;
			this.Presences[4] = ligne[112] == '1' ? true : false;
			this.Presences[5] = ligne[113] == '1' ? true : false;
			this.Presences[6] = ligne[114] == '1' ? true : false;
			this.UM = ligne.Substring(115, 4).Trim();
			this.Autorisation = ligne.Substring(119, 3).Trim();
			this.FPP = ligne.Substring(130, 8).Trim();
			this.MMP = ligne.Substring(138, 8).Trim();
			this.AE = ligne.Substring(146, 8).Trim();
			// TryParse leaves the score at 0 when the character is blank or not a digit, so a
			// missing dependency reads as no dependency.
			byte.TryParse(ligne.Substring(154, 1), out this.DependanceHabillage);
			byte.TryParse(ligne.Substring(155, 1), out this.DependanceDeplacement);
			byte.TryParse(ligne.Substring(156, 1), out this.DependanceAlimentation);
			byte.TryParse(ligne.Substring(157, 1), out this.DependanceContinence);
			byte.TryParse(ligne.Substring(158, 1), out this.DependanceComportement);
			byte.TryParse(ligne.Substring(159, 1), out this.DependanceRelation);

			// Variable parts start at 168; on "M0A" lines three more characters come first, with
			// the palliative flag in the last two, so they start at 171.
			int indiceActe = 168;

			if (ligne.Substring(9, 3) == "M0A")
			{
				indiceActe = 171;
				this.LitSoinPalliatif = ligne.Substring(169, 2) == "08";
			}

			// Counts at 160 (2 digits), 162 (3) and 165 (2) fix how many 8-, 35- and 23-character
			// entries follow in that order; a count larger than the line holds makes Substring
			// throw.
			for (int i = int.Parse(ligne.Substring(160, 2)); i > 0; i--)
			{
				this.Diagnostics.Add(ligne.Substring(indiceActe, 8).Trim());
				indiceActe += 8;
			}
			for (int i = int.Parse(ligne.Substring(162, 3)); i > 0; i--)
			{
				this.ActesCSARR.Add(new ActeCSARR(ligne.Substring(indiceActe, 35)));
				indiceActe += 35;
			}
			for (int i = int.Parse(ligne.Substring(165, 2)); i > 0; i--)
			{
				this.ActesCCAM.Add(new ActeCCAM(ligne.Substring(indiceActe, 23)));
				indiceActe += 23;
			}
		}

		/// <summary>
		/// Calcule le score de RR du RHS.
		/// </summary>
		/// <returns></returns>
		public int ScoreRR()
		{
			// Points are averaged over weekday presence, falling back to weekend days when no
			// weekday is present. Example: 120 points over 4 weekdays give 30; integer division
			// truncates.
			int points = 0;
			int nbJourPresent;

			foreach (ActeCSARR acte in ActesCSARR)
			{
				points += acte.Ponderation();
			}
			foreach (ActeCCAM acte in ActesCCAM)
			{
				points += acte.Ponderation();
			}
			nbJourPresent = NbJoursPresentSemaine();
			if (nbJourPresent == 0)
			{
				nbJourPresent = NbJoursPresentWeekend();
			}
			if (nbJourPresent == 0)
			{
				// With no presence at all the raw point total is returned rather than dividing by
				// zero.
				return points;
			}
			return points / nbJourPresent;
		}

		/// <summary>
		/// Calcule le score de dépendance physique du RHS.
		/// </summary>
		/// <returns></returns>
		public int ScorePhysique()
		{
			// Four items of 0 to 3 give a physical score of 0 to 12.
			return this.DependanceHabillage + this.DependanceDeplacement + this.DependanceAlimentation + this.DependanceContinence;
		}

		/// <summary>
		/// Calcule le score de dépendance cognitive du RHS.
		/// </summary>
		/// <returns></returns>
		public int ScoreCognitif()
		{
			// Two items of 0 to 3 give a cognitive score of 0 to 6.
			return this.DependanceComportement + this.DependanceRelation;
		}

		/// <summary>
		/// Retourne le nombre de jour présent lors de la semaine.
		/// </summary>
		/// <returns></returns>
		public int NbJoursPresentSemaine()
		{
			// Indices 0 to 4 are the weekdays; 5 and 6 are the weekend.
			return (Presences[0] ? 1 : 0) +
				(Presences[1] ? 1 : 0) +
				(Presences[2] ? 1 : 0) +
				(Presences[3] ? 1 : 0) +
				(Presences[4] ? 1 : 0);
		}

		/// <summary>
		/// Retourne le nombre de jour présent lors du weekend.
		/// </summary>
		/// <returns></returns>
		public int NbJoursPresentWeekend()
		{
			return (Presences[5] ? 1 : 0) + (Presences[6] ? 1 : 0);
		}

		/// <summary>
		/// Retourne le tableau de présence en une chaîne de caractère.
		/// </summary>
		/// <returns></returns>
		public string PresencesToString()
		{
			// Seven characters in the same order as the line being read.
			return	(Presences[0] ? "1" : "0") +
					(Presences[1] ? "1" : "0") +
					(Presences[2] ? "1" : "0") +
					(Presences[3] ? "1" : "0") +
					(Presences[4] ? "1" : "0") +
					(Presences[5] ? "1" : "0") +
					(Presences[6] ? "1" : "0");	
		}

		/// <summary>
		/// Retourne les scores de dépendance du RHS en une chaîne de caractère de 6 chiffres.
		/// </summary>
		/// <returns></returns>
		public string DependancesToString()
		{
			// Six single digits, matching the six one-character positions read at 154 to 159; a
			// value above 9 would shift every following field.
			return	this.DependanceHabillage.ToString() +
					this.DependanceDeplacement.ToString() +
					this.DependanceAlimentation.ToString() +
					this.DependanceContinence.ToString() +
					this.DependanceComportement.ToString() +
					this.DependanceRelation.ToString();
		}

		public bool ContientPrestationInterEtablissement()
		{
			// "Z7580" in any of FPP, MMP, AE or the diagnosis list marks an inter-establishment
			// service.
			if(FPP == "Z7580" || MMP == "Z7580" || Diagnostics.Contains("Z7580"))
			{
				return true;
			}
			if(!string.IsNullOrEmpty(AE) && AE == "Z7580")
			{
				return true;
			}
			return false;
		}

		public int Version()
		{
			// Weeks 1 to 8 belong to the previous year's version. Example: week 5 of 2018 gives
			// 2017.
			return Semaine < 9 ? Annee - 1 : Annee;
		}

		public void SetGMTsoinPalliatif(int gmt1, int gmt2)
		{
			// Creates a grouping when none was read, so a GMT can be stored on an ungrouped
			// record.
			if(Groupage == null)
			{
				Groupage = new Groupage();
			}
			// A palliative bed keeps the larger of the two GMTs, otherwise the smaller.
			if (LitSoinPalliatif)
			{
				Groupage.GMT = gmt1 > gmt2 ? gmt1 : gmt2;
			}
			else
			{
				Groupage.GMT = gmt1 < gmt2 ? gmt1 : gmt2;
			}
		}

		/// <summary>
		/// Retourne le RHS en format chaîne de caractère au format standardisé M09.
		/// </summary>
		/// <param name="sejour"></param>
		/// <returns></returns>
		public string ToString(Séjour sejour)
		{
			System.Text.StringBuilder ligne = new System.Text.StringBuilder(168);

			string maj_m09 = "M0A";
			string maj_m19 = "M1A";
			// Records before week 9 of 2017 are written as "M09"/"M19" and lack the
			// three-character palliative block, so the layout must match what the reader expects
			// from the marker.
			if (Annee < 2017 || (Annee == 2017 && Semaine < 9))
			{
				maj_m09 = "M09";
				maj_m19 = "M19";
			}

			// A grouped record starts with ten blanks and the "M1" marker, the 13 characters the
			// reader strips off.
			if (this.Groupage != null)
			{
				ligne.Append("          ");
				ligne.Append(maj_m19);
			}
			ligne.Append(sejour.FinessEtab.ToString().PadLeft(9));
			ligne.Append(maj_m09);
			ligne.Append(sejour.Numero.ToString().PadRight(7, ' '));
			ligne.Append(sejour.NumAdmin.ToString().PadRight(20, ' '));

			if (this.Groupage == null)
			{
				ligne.Append("            ");
			}
			else
			{
				ligne.Append(this.Groupage.ToString());
			}

			ligne.Append(Date.ToString(sejour.DateDebut));
			ligne.Append(Date.ToString(sejour.DateFin));
			ligne.Append(Date.ToString(sejour.DateNaissance));
			// Casting to short writes the enum's number as a single digit.
			ligne.Append((short)sejour.Sexe);
			ligne.Append(sejour.CodePostal.ToString().PadLeft(5, '0'));
			ligne.Append((short)sejour.TypeHospi);
			ligne.Append(Date.ToString(DateEntree));
			ligne.Append(this.ModeEntree);
			ligne.Append(this.Provenance);
			ligne.Append(Date.ToString(DateSortie));
			ligne.Append(this.ModeSortie);
			ligne.Append(this.Destination);
			ligne.Append(this.Semaine.ToString().PadLeft(2, '0'));
			ligne.Append(this.Annee);
			ligne.Append(PresencesToString());
			ligne.Append(this.UM.PadRight(4));
			ligne.Append(this.Autorisation.PadRight(3));
			ligne.Append(Date.ToString(sejour.DateInterChir));
			ligne.Append(this.FPP.PadRight(8));
			ligne.Append(this.MMP.PadRight(8));
			ligne.Append(this.AE.PadRight(8));
			ligne.Append(this.DependanceHabillage);
			ligne.Append(this.DependanceDeplacement);
			ligne.Append(this.DependanceAlimentation);
			ligne.Append(this.DependanceContinence);
			ligne.Append(this.DependanceComportement);
			ligne.Append(this.DependanceRelation);
			// The counts are written before the entries and must match the list sizes exactly, or
			// a reader misplaces every later field.
			ligne.Append(this.Diagnostics.Count.ToString().PadLeft(2, '0'));
			ligne.Append(this.ActesCSARR.Count.ToString().PadLeft(3, '0'));
			ligne.Append(this.ActesCCAM.Count.ToString().PadLeft(2, '0'));
			ligne.Append(sejour.ProjetTherapeutique ? "1" : "2");

			if (maj_m09 == "M0A")
			{
				ligne.Append(" ");
				ligne.Append(LitSoinPalliatif ? "08" : "  ");
			}
			foreach (string diag in this.Diagnostics)
			{
				ligne.Append(diag.PadRight(8));
			}
			foreach (ActeCSARR acte in this.ActesCSARR)
			{
				ligne.Append(acte.ToString());
			}
			foreach (ActeCCAM acte in this.ActesCCAM)
			{
				ligne.Append(acte.ToString());
			}
			return ligne.ToString();
		}
	}
}
