/*
 * Loads one stay and everything attached to it for display: the Sejour row, its RHS ordered by
 * week, and each RHS's diagnostics and CSARR and CCAM acts. Along the way it converts stored
 * integers and strings into the Selvira.SSR types. The choice lists (autorisations, modes,
 * provenances, destinations, diagnostic types and intervenants) and the label dictionaries for
 * CIM10, CSARR and CCAM live in static fields. They are filled by the first instance and then
 * shared by all instances. The constructor does all the loading and sets Séjour, GME and GMT,
 * while GetInfosGMT, GetLibCodeRetour and GetTypeHospitalisation look up descriptions on demand.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Selvira.SSR;

namespace QualiPmsiSSR.Models
{
    public class SejourModel
    {
        /// <summary>
        /// Static fields, filled once and shared by every instance through the read-only properties
        /// below.
        /// </summary>
        private static string[] autorisations;
        private static string[] modesEntree;
        private static string[] provenances;
        private static string[] modesSortie;
        private static string[] destinations;
        private static string[] diagTypes;
        private static string[] intervenants;
        /// <summary>
        /// Code-to-label maps. Each is presized with count(*) on the matching table.
        /// </summary>
        private static Dictionary<string, string> cim10;
        private static Dictionary<string, string> csarr;
        private static Dictionary<string, string> ccam;

        public Selvira.SSR.Séjour Séjour;
        /// <summary>
        /// GME and GMT are set only in the constructor, from the Sejour row, and are kept on the
        /// model rather than on Séjour.
        /// </summary>
        public readonly string GME;
        public readonly int GMT;

        private DataAccess dao;

		#region accesseurs
		/// <summary>
		/// These properties return the shared arrays and dictionaries themselves, not copies.
		/// </summary>
		public string[] Autorisations { get { return autorisations; } }
        public string[] ModesEntree { get { return modesEntree; } }
        public string[] Provenances { get { return provenances; } }
        public string[] ModesSortie { get { return modesSortie; } }
        public string[] Destinations { get { return destinations; } }
        public string[] DiagTypes { get { return diagTypes; } }
        public string[] Intervenants { get { return intervenants; } }
        public Dictionary<string, string> Cim10 { get { return cim10; } }
        public Dictionary<string, string> Csarr { get { return csarr; } }
        public Dictionary<string, string> Ccam { get { return ccam; } }
		#endregion

		/// <summary>
		/// Récupère les informations du séjour en base.
		/// </summary>
		/// <param name="finess">Finess de l'établissement.</param>
		/// <param name="numero">Identification unique du séjour.</param>
		public SejourModel(DataAccess dao, int finess, int numero)
        {
            this.dao = dao;

            // 1ère instanciation ?
            if (diagTypes == null)
            {
                // diagTypes serves as the "already loaded" flag: once it is set, later instances
                // skip this whole block. setCIM10 and getActes query the database through the dao
                // of the instance that runs them.
                setAutorisations();
                setModesEntree();
                setProvenances();
                setModesSortie();
                setDestinations();
                setDiagTypes();
                setCIM10();
                csarr = getActes("CSARR");
                ccam = getActes("CCAM");
                setIntervenants();
            }

            Séjour = new Séjour();
            // Selects the stay by establishment and number. Columns are then read by position, so
            // the order of this select list matters.
            DbDataReader reader = dao.ExecuteReader ("select NumAdmin,GME,GMT,DateDebut,DateFin,DateNaissance,Sexe,CodePostal,TypeHospi,DateInterChir,ProjetTherapeutique,Tarif from Sejour where FINESS=? and Numero=?", new object[] { finess, numero });
            reader.Read();

            Séjour.FinessEtab = finess;
            Séjour.Numero = numero;
            Séjour.NumAdmin = reader.GetInt32(0);

            // Position 1 is read as a string and position 2 as an integer.
            GME = reader.GetString(1);
            GMT = reader.GetInt32(2);

            Séjour.DateDebut = DataAccess.DateFromInteger(reader.GetInt32(3));
            Séjour.DateFin = DataAccess.DateFromInteger(reader.GetInt32(4));
            Séjour.DateNaissance = DataAccess.DateFromInteger(reader.GetInt32(5));
            // Positions 6 (Sexe) and 8 (TypeHospi) are skipped here and decoded below.
            Séjour.CodePostal = reader.GetInt32(7);
            Séjour.DateInterChir = DataAccess.DateFromInteger(reader.GetInt32(9));
            // The value is stored as an integer, and only 1 counts as true.
            Séjour.ProjetTherapeutique = (reader.GetInt32(10) == 1);
            Séjour.Tarif = reader.GetDouble(11);

            // Sex codes 1 and 2 are mapped. Any other value leaves Séjour.Sexe as a new Séjour
            // holds it.
            if (reader.GetInt32(6) == 1)
            {
                Séjour.Sexe = Sexe.Masculin;
            }
            else if (reader.GetInt32(6) == 2)
            {
                Séjour.Sexe = Sexe.Féminin;
            }

            // Codes 1 to 4 map to the four hospitalisation types. Any other code leaves TypeHospi
            // as a new Séjour holds it.
            switch (reader.GetInt32(8))
            {
                case 1:
                    Séjour.TypeHospi = TypeHospitalisation.Complète;
                    break;
                case 2:
                    Séjour.TypeHospi = TypeHospitalisation.PartielleJour;
                    break;
                case 3:
                    Séjour.TypeHospi = TypeHospitalisation.PartielleNuit;
                    break;
                case 4:
                    Séjour.TypeHospi = TypeHospitalisation.Séance;
                    break;
            }
            // The reader is closed before SelectRHS opens its own readers on the same dao.
            reader.Close();

            Séjour.RHS = SelectRHS(finess, numero);
        }

		/// <summary>
		/// Recherche les RHS en base pour ce séjour et les initialise.
		/// </summary>
		/// <returns></returns>
		/// <param name="finess">Finess.</param>
		/// <param name="numSejour">Identification unique du séjour.</param>
		private List<RHS> SelectRHS(int finess, int numSejour)
		{
			List<RHS> rhs = new List<RHS>();
			// Ordered by year, then week, so the list follows time. Within the same week, RHS are
			// ordered by Presences in descending order.
			DbDataReader reader = dao.ExecuteReader ("select ID,Semaine,Annee,GME,CodeRetour,DateEntree,ModeEntree,Provenance,DateSortie,ModeSortie,Destination,Presences,UM,Autorisation,FPP,MMP,AE,Dependances,LISP,GMT from RHS where FINESS=? and NumSejour=? order by Annee,Semaine,Presences desc", new object[] { finess, numSejour });

			while (reader.Read())
			{
				RHS r = new RHS();

				int id = reader.GetInt32(0);
				// Each RHS triggers three more queries, keyed by its ID.
				r.Diagnostics = SelectDiagnostics(id);
				r.ActesCSARR = SelectActesCSARR(id);
				r.ActesCCAM = SelectActesCCAM(id);

				r.Semaine = reader.GetInt32(1);
				r.Annee = reader.GetInt32(2);
				// Grouping is created only when the RHS has a GME or a return code, so Groupage stays
				// null for RHS that have not been grouped.
				if (!string.IsNullOrEmpty(reader.GetString(3)) || reader.GetInt16(4) != 0)
				{
					r.Groupage = new Groupage();
					r.Groupage.GME = reader.GetString(3);
					r.Groupage.GMT = reader.GetInt32(19);
					r.Groupage.CodeRetour = reader.GetInt16(4);
				}
				r.DateEntree = DataAccess.DateFromInteger(reader.GetInt32(5));
				// Padding to one character means an empty column gives ' ' instead of failing on
				// [0]. The same applies to the next three fields.
				r.ModeEntree = reader.GetString(6).PadRight(1, ' ')[0];
				r.Provenance = reader.GetString(7).PadRight(1, ' ')[0];
				r.DateSortie = DataAccess.DateFromInteger(reader.GetInt32(8));
				r.ModeSortie = reader.GetString(9).PadRight(1, ' ')[0];
				r.Destination = reader.GetString(10).PadRight(1, ' ')[0];

				// Seven day flags, padded on the left with '0'. For example, "101" becomes
				// "0000101", so only Presences[4] and Presences[6] are true.
				string presences = reader["Presences"].ToString().PadLeft(7, '0');
				for (int p = 0; p < 7; p++)
					r.Presences[p] = (presences[p] == '1');

				r.UM = reader.GetString(12);

				r.Autorisation = reader.GetString(13);
				r.FPP = reader.GetString(14);
				r.MMP = reader.GetString(15);
				r.AE = reader.GetString(16);

				// Pour tenir compte des séjours avec dépendances manquantes, on remplit de 0 à gauche la chaine récupérée
				string dependances = reader["Dependances"].ToString().PadLeft(6, '0');
				// Each of the six characters is one dependence score, in the order below. For
				// example, a stored "1234" becomes "001234", giving Habillage 0, Deplacement 0,
				// Alimentation 1, Continence 2, Comportement 3 and Relation 4. Convert.ToByte
				// throws on a non-digit.
				r.DependanceHabillage = System.Convert.ToByte(dependances.Substring(0, 1));
				r.DependanceDeplacement = System.Convert.ToByte(dependances.Substring(1, 1));
				r.DependanceAlimentation = System.Convert.ToByte(dependances.Substring(2, 1));
				r.DependanceContinence = System.Convert.ToByte(dependances.Substring(3, 1));
				r.DependanceComportement = System.Convert.ToByte(dependances.Substring(4, 1));
				r.DependanceRelation = System.Convert.ToByte(dependances.Substring(5, 1));

				// LitSoinPalliatif is true only when the LISP column holds 8.
				r.LitSoinPalliatif = (reader.GetInt32(18) == 8);

				rhs.Add(r);
			}
			reader.Close();

			return rhs;
		}

		/// <summary>
		/// Récupère les informations à propos d'un groupe médico-tarifaire.
		/// </summary>
		/// <returns>Informations sur le GMT.</returns>
		/// <param name="gmt">Code GMT.</param>
		public InfosGMT GetInfosGMT(int gmt)
		{
			InfosGMT infos = new InfosGMT();
			// DataAccess fills the {0}.{1} placeholder with the reference base and its GMT table.
			DbDataReader reader = dao.ExecuteReader("select Code,Libelle,DZF,FZF,TZB,SZB,TZF,SZH from {0}.{1} where Code=?", new object[] { gmt });

			// When no row matches the code, the InfosGMT is returned with its fields at their
			// defaults.
			if (reader.Read())
			{
				infos.Code = reader.GetInt32(0);
				infos.Libellé = reader.GetString(1);
				infos.DébutZoneForfaitaire = reader.GetInt32(2);
				infos.FinZoneForfaitaire = reader.GetInt32(3);
				infos.TarifZoneBasse = reader.GetDouble(4);
				infos.SupplémentZoneBasse = reader.GetDouble(5);
				infos.TarifZoneForfaitaire = reader.GetDouble(6);
				infos.SupplémentZoneHaute = reader.GetDouble(7);
			}
			reader.Close();

			return infos;
		}

		/// <summary>
		/// Recherche les diagnostics de la base pour la RHS donnée.
		/// </summary>
		/// <param name="id">ID de la RHS</param>
		private List<string> SelectDiagnostics(int id)
		{
			List<string> diags = new List<string>();
			// Returns the codes only, in the order the database returns them.
			DbDataReader reader = dao.ExecuteReader ("select Code from Diagnostic where RHS_ID=?", new object[] { id });

			while (reader.Read())
			{
				diags.Add(reader.GetString(0));
			}
			reader.Close();

			return diags;
		}

		/// <summary>
		/// Recherche le libellé d'un code retour par son code.
		/// </summary>
		/// <returns>Libellé du code retour.</returns>
		/// <param name="codeRetour">Code retour.</param>
		public string GetLibCodeRetour(int codeRetour)
		{
			// Looks up the label by its integer code, converted to a string.
			return dao.ExecuteScalar ("select Libelle from CodeRetour where Code=?", new object[] { codeRetour }).ToString();
		}

		/// <summary>
		/// Recherche les actes CSARR de la base pour la RHS donnée.
		/// </summary>
		/// <param name="id">ID de la RHS</param>
		private List<ActeCSARR> SelectActesCSARR(int id)
		{
			List<ActeCSARR> actes = new List<ActeCSARR>();
			// Columns are read by position, in the order listed here.
			DbDataReader reader = dao.ExecuteReader ("select Code,Appareillage,ModulateurLieu,ModulateurPatient1,ModulateurPatient2,Intervenant,NbRealisation,DateRealisation,NbPatient,NbIntervenant,ExtDoc from ActeCSARR where RHS_ID=?", new object[] { id });

			while (reader.Read())
			{
				ActeCSARR acte = new ActeCSARR();

				acte.Code = reader.GetString(0);
				acte.Appareillage = reader.GetString(1);
				acte.ModulateurLieu = reader.GetString(2);
				acte.ModulateurPatient1 = reader.GetString(3);
				acte.ModulateurPatient2 = reader.GetString(4);
				acte.Intervenant = reader.GetInt32(5);
				acte.NbRealisation = reader.GetInt32(6);
				acte.DateRealisation = DataAccess.DateFromInteger(reader.GetInt32(7));
				acte.NbPatient = reader.GetInt32(8);
				acte.NbIntervenant = reader.GetInt32(9);
				acte.ExtDoc = reader.GetString(10);

				actes.Add(acte);
			}
			reader.Close();

			return actes;
		}

		/// <summary>
		/// Recherche les actes CCAM de la base pour la RHS donnée.
		/// </summary>
		/// <param name="id">ID de la RHS</param>
		private List<ActeCCAM> SelectActesCCAM(int id)
		{
			List<ActeCCAM> actes = new List<ActeCCAM>();
			DbDataReader reader = dao.ExecuteReader ("select Code,Activite,Phase,DateRealisation,NbRealisation,ExtDoc from ActeCCAM where RHS_ID=?", new object[] { id });

			while (reader.Read())
			{
				ActeCCAM acte = new ActeCCAM();

				acte.Code = reader.GetString(0);
				// Activite and Phase are each read as a single byte.
				acte.Activite = reader.GetByte(1);
				acte.Phase = reader.GetByte(2);
				acte.DateRealisation = DataAccess.DateFromInteger(reader.GetInt32(3));
				acte.NbRealisation = reader.GetInt32(4);
				// Keeps only the first character, or ' ' when the column is empty.
				acte.ExtDoc = reader.GetString(5).PadRight(1, ' ')[0];

				actes.Add(acte);
			}
			reader.Close();

			return actes;
		}

		/// <summary>
		/// Donne le type d'hospitalisation du séjour.
		/// </summary>
		/// <returns>Type d'hospitalisation (complète, de jour, de nuit, séances).</returns>
		public string GetTypeHospitalisation()
		{
			// Maps the enum to a French label. The default branch covers any value outside the
			// four known types.
			switch (Séjour.TypeHospi)
			{
				case TypeHospitalisation.Complète:
					return "Hospitalisation complète";
				case TypeHospitalisation.PartielleJour:
					return "Hospitalisation partielle de jour";
				case TypeHospitalisation.PartielleNuit:
					return "Hospitalisation partielle de nuit";
				case TypeHospitalisation.Séance:
					return "Séances";
				default:
					return "Type d'hospitalisation inconnu";
			}
		}

		#region initialisation des codificateurs/bases nationales

		/// <summary>
		/// Initialise les autorisations.
		/// </summary>
		private static void setAutorisations()
        {
            // A fixed list, not read from the database. Each entry is the code, then " - ", then
            // its label.
            autorisations = new string[] { "50A - Soins polyvalents (Adulte)", 
                "50J - Soins polyvalents (Juvénile)", "50E - Soins polyvalents (Enfant)",
                "50P - Soins polyvalents (Pédiatrie indifférenciée)",
                "51A - Aff. appareil locomoteur (Adulte)",
                "51J - Aff. appareil locomoteur (Juvénile)",
                "51E - Aff. appareil locomoteur (Enfant)",
                "51P - Aff. appareil locomoteur (Pédiatrie indifférenciée)",
                "52A - Aff. système nerveux (Adulte)",
                "52J - Aff. système nerveux (Juvénile)",
                "52E - Aff. système nerveux (Enfant)",
                "52P - Aff. système nerveux (Pédiatrie indifférenciée)",
                "53A - Aff. cardio-vasculaires (Adulte)",
                "53J - Aff. cardio-vasculaires (Juvénile)",
                "53E - Aff. cardio-vasculaires (Enfant)",
                "53P - Aff. cardio-vasculaires (Pédiatrie indifférenciée)",
                "54A - Aff. respiratoires (Adulte)",
                "54J - Aff. respiratoires (Juvénile)",
                "54E - Aff. respiratoires (Enfant)",
                "54P - Aff. respiratoires (Pédiatrie Indifférenciée)",
                "55A - Aff. digestive, métabolique et endocrinien (Adulte)",
                "55J - Aff. digestive, métabolique et endocrinien (Juvénile)",
                "55E - Aff. digestive, métabolique et endocrinien (Enfant)",
                "55P - Aff. digestive, métabolique et endocrinien (Pédiatrie indifférenciée)",
                "56A - Aff. onco-hématologiques (Adulte)",
                "56J - Aff. onco-hématologiques (Juvénile)",
                "56E - Aff. onco-hématologiques (Enfant)",
                "56P - Aff. onco-hématologiques (Pédiatrie indifférenciée)",
                "57A - Aff. des brûlés (Adulte)",
                "57J - Aff. des brûlés (Juvénile)",
                "57E - Aff. des brûlés (Enfant)",
                "57P - Aff. des brûlés (Pédiatrie indifférenciée)",
                "58A - Aff. liées aux conduites addictives (Adulte)",
                "58J - Aff. liées aux conduites addictives (Juvénile)",
                "58E - Aff. liées aux conduites addictives (Enfant)",
                "58P - Aff. liées aux conduites addictives (Pédiatrie indifférenciée)",
                "59A - Aff. personne âgée polypathologique, dépendante ou à risque de dépendance"
            };
        }

		/// <summary>
		/// Initialise les modes d'entrée.
		/// </summary>
		private static void setModesEntree()
        {
            // Unlike the lists that follow, this one has no blank first entry.
            modesEntree = new string[] { "0 - Transfert", "6 - Mutation", "7 - Transfert", "8 - Domicile" };
        }

		/// <summary>
		/// Initialise les provenances.
		/// </summary>
		private static void setProvenances()
        {
            // The leading " " entry is the choice for no provenance. SelectRHS likewise turns an
            // empty column into ' '.
            provenances = new string[] { " ", "1 - MCO", "2 - SSR", "3 - Soins long", "4 - Psy", "5 - Urgences", "6 - HAD", "7 - Structure" };
        }

		/// <summary>
		/// Initialise les modes de sortie.
		/// </summary>
		private static void setModesSortie()
        {
            // Has the same blank first entry as the provenances, and adds "9 - Décès", which
            // modesEntree lacks.
            modesSortie = new string[] { " ", "0 - Transfert", "6 - Mutation", "7 - Transfert", "8 - Domicile", "9 - Décès" };
        }

		/// <summary>
		/// Initialise les destinations.
		/// </summary>
		private static void setDestinations()
        {
            destinations = new string[] { " ", "1 - MCO", "2 - SSR", "3 - Soins long", "4 - Psy", "5 - HAD", "6 - Structure" };
        }

		/// <summary>
		/// Initialise les types de diagnostics.
		/// </summary>
		private static void setDiagTypes()
        {
            // The four diagnostic type names. Setting this array also marks the static lists as
            // loaded.
            diagTypes = new string[] { "FPP", "MMP", "AE", "DAS" };
        }

		/// <summary>
		/// Initialise les types d'intervenants.
		/// </summary>
		private static void setIntervenants()
        {
            // http://www.atih.sante.fr/plateformes-de-transmission/telecharger/type/501/fichiers_pmsi/v201
            intervenants = new string[] {
                "MEDECIN - 10",
                "INFIRMIER - 21",
                "MASSEUR KINÉSITHERAPEUTHE - 22",
                "PÉDICURE–PODOLOGUE - 23",
                "ORTHOPHONISTE - 24",
                "ORTHOPTISTE - 25",
                "DIÉTÉTICIEN - 26",
                "ERGOTHÉRAPEUTE - 27",
                "PSYCHOMOTRICIEN - 28",
                "(NEURO)PSYCHORÉÉDUCATEUR - 29",
                "PSYCHOLOGUE - 30",
                "ORTHOPROTHÉSISTE - 31",
                "PODOORTHÉSISTE - 32",
                "MANIPULATEUR EN ÉLECTRORADIOLOGIE - 41",
                "ÉDUCATEUR SPÉCIALISÉ - 61",
                "ASSISTANT DE SERVICE SOCIAL - 62",
                "ÉDUCATEUR JEUNES ENFANTS - 63",
                "ANIMATEUR - 64",
                "MONITEUR D’ATELIER - 65",
                "MONITEUR ÉDUCATEUR - 66",
                "ENSEIGNANT GÉNÉRAL - 67",
                "INSTITUTEUR SPÉCIALISÉ - 68",
                "ÉDUCATEUR SPORTIF - 69",
                "ENSEIGNANT EN ACTIVITÉ PHYSIQUE ADAPTÉE - 70",
                "ERGONOME - 71",
                "PSYCHOTECHNICIEN - 72",
                "CONSEILLER EN ÉCONOMIE SOCIALE ET FAMILIALE - 73",
                "DOCUMENTALISTE - 74",
                "MONITEUR D’AUTOÉCOLE - 75",
                "CHIROPRACTEUR OSTEOPATHE - 76",
                "SOCIO-ESTHETICIEN - 77",
                "AUTRE INTERVENANT - 88" };
        }

        /// <summary>
        /// Initialise la liste des diagnostics.
        /// </summary>
        private void setCIM10()
        {
            // Presized with the row count of CIM10 so the dictionary does not grow while loading.
            cim10 = new Dictionary<string, string>(Convert.ToInt32(dao.ExecuteScalar("select count(*) from CIM10")));
            DbDataReader reader = dao.ExecuteReader ("select Code,Libelle,CMA from CIM10");
            while (reader.Read())
            {
                // A CMA value above 0 appends " - CMA" to the label, so a label "X" becomes "X -
                // CMA".
                if (reader.GetInt32(2) > 0)
                {
                    // Dictionary.Add throws if a code appears twice.
                    cim10.Add(reader.GetString(0), reader.GetString(1) + " - CMA");
                }
                else
                {
                    cim10.Add(reader.GetString(0), reader.GetString(1));
                }
            }
        }
        
        /// <summary>
        /// Initialise la liste des actes d'un certain type.
        /// </summary>
        /// <param name="typeActe">Type des actes.</param>
        private Dictionary<string, string> getActes(string typeActe)
        {
            // typeActe names the table, so it is joined into the SQL text instead of being passed
            // as a parameter. The constructor passes "CSARR" and "CCAM".
            Dictionary<string, string> actes = new Dictionary<string, string>(Convert.ToInt32(dao.ExecuteScalar("select count(*) from " + typeActe)));
            DbDataReader reader = dao.ExecuteReader ("select Code,Libelle from " + typeActe);
            while (reader.Read())
            {
                // Codes must be unique, because Add throws on a duplicate key.
                actes.Add(reader.GetString(0), reader.GetString(1));
            }

            return actes;
        }
		#endregion
    }
}
