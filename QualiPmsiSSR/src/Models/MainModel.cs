/*
 * Reads stay (Sejour) and weekly record (RHS) tables through a DataAccess object and turns them
 * into counts, revenue totals and Xwt ListStore tables. The constructor keeps the database name
 * and loads the named queries. LoadStat fills the Base fields over the whole database, then calls
 * loadStatFiltre to fill the Filtre and Recette fields under Controller.InstanceFilter.
 * GetSejours, GetPatient and GetRHS each build fresh DataField columns, keep them in public fields
 * and return a store filled from one joined query. WhereFactory builds a single condition that
 * GetRHS can take, and several queries count one postal code, sex and birth date triple as one
 * patient.
 */
using System;
using Xwt;
using System.IO;
using System.Linq;
using System.Data;
using System.Text;
using System.Collections.Generic;
using QualiPmsiSSR.Views;

namespace QualiPmsiSSR.Models
{
    /// <summary>
    /// Holds the statistics and column keys the views read. Each value stays as it is until the
    /// method that fills it runs again.
    /// </summary>
    public class MainModel
    {
        /// <summary>
        /// Set from dao.Database in the constructor and not changed anywhere else in this class.
        /// </summary>
        public string BaseNomDatabase;
        /// <summary>
        /// Named queries parsed by DataAccess.GetQueries from Requêtes.sql, found under
        /// Program.Directory and DataAccess.FOLDER. Being readonly, the reference is fixed once the
        /// constructor has run.
        /// </summary>
        public readonly Dictionary<string, string> Requêtes;

        /// <summary>
        /// Whole-database totals set by LoadStat, with no filter. When Sejour is empty only
        /// BaseNbSejour is updated, to 0, and the other Base fields keep their earlier values.
        /// </summary>
        public int BaseNbSejour;
        public int BaseNbRhs;
        public DateTime BasePremierRhs;
        public DateTime BaseDernierRhs;
        public List<int> BaseFiness = new List<int>();


        /// <summary>
        /// Counts and period under Controller.InstanceFilter, set by loadStatFiltre.
        /// </summary>
        public int FiltreNombreRhs;
        public int FiltreNombreRhsErrone;
        public int FiltreNbSejour;
        public DateTime FiltrePremierRhs;
        public DateTime FiltreDernierRhs;
        /// <summary>
        /// Each pair holds a number of stays and their summed Tarif for one day-range class. The
        /// class is found by comparing a stay's days present with the DZF and FZF bounds.
        /// </summary>
        public int RecetteGmtDzf;
        public int RecetteTarifDzf;
        public int RecetteGmtDzh;
        public int RecetteTarifDzh;
        public int RecetteGmtDzb;
        public int RecetteTarifDzb;
        public int RecetteGmeSansGmtCorrespondant;

        /// <summary>
        /// Stays with a non-zero GMT, first in total and then split by the GME suffix.
        /// </summary>
        public int RecetteTotalGmtFacture;
        public int RecetteTarifTotalGmt;
        public int RecetteNbGmeZeroJour;
        public int RecetteTarifGmeZeroJour;
        public int RecetteNbGmeNiveau1;
        public int RecetteTarifGmeNiveau1;
        public int RecetteNbGmeNiveau2;
        public int RecetteTarifGmeNiveau2;

        /// <summary>
        /// Column keys of the patient store. GetPatient replaces them on every call, so a view must
        /// take them after the call that built its store.
        /// </summary>
        public DataField<string> ColumnPatientTypeHospi;
        public DataField<string> ColumnPatientCodePostal;
        public DataField<char> ColumnPatientSexe;
        public DataField<string> ColumnPatientDateNaiss;
        public DataField<int> ColumnPatientAge;
        public DataField<int> ColumnPatientNbSejour;
        public DataField<int> ColumnPatientNbRhs;
        public DataField<int> ColumnPatientNbJours;
        public DataField<string> ColumnPatientDateEntre;
        public DataField<string> ColumnPatientDateSortie;
        public DataField<string> ColumnPatientIntervChir;
        public DataField<bool> ColumnPatientProjetTherap;


        /// <summary>
        /// Column keys of the stay store, replaced by each GetSejours call.
        /// </summary>
        public DataField<int> ColumnSejourFiness;
        public DataField<int> ColumnSejourNum;
        public DataField<int> ColumnSejourNumAdmin;
        public DataField<string> ColumnSejourDateNaissance;
        public DataField<char> ColumnSejourSexe;
        public DataField<string> ColumnSejourCodePostal;
        public DataField<string> ColumnSejourDateDebut;
        public DataField<string> ColumnSejourDateFin;
        public DataField<string> ColumnSejourGME;
        public DataField<string> ColumnSejourGMT;
        public DataField<string> ColumnSejourLib;
        public DataField<int> ColumnSejourNbRHS;
        public DataField<int> ColumnSejourNbJour;
        public DataField<double> ColumnSejourPrix;
        public DataField<string> ColumnSejourType;

        /// <summary>
        /// Column keys of the RHS store, replaced by each GetRHS call.
        /// </summary>
        public DataField<int> ColumnRhsFiness;
        public DataField<int> ColumnRhsNumSejour;
        public DataField<int> ColumnRhsAnnee;
        public DataField<int> ColumnRhsSemaine;
        public DataField<string> ColumnRhsGme;
        public DataField<int> ColumnRhsGmt;
        public DataField<int> ColumnRhsPresence;
        public DataField<string> ColumnRhsUm;
        public DataField<string> ColumnRhsAutorisation;
        public DataField<string> ColumnRhsModeEntre;
        public DataField<string> ColumnRhsProvenance;
        public DataField<string> ColumnRhsModeSortie;
        public DataField<string> ColumnRhsDestination;
        public DataField<string> ColumnRhsFPP;
        public DataField<string> ColumnRhsLibelleFPP;
        public DataField<string> ColumnRhsMMP;
        public DataField<string> ColumnRhsLibelleMMP;
        public DataField<string> ColumnRhsAE;
        public DataField<string> ColumnRhsLibelleAE;


        /// <summary>
        /// Used by every query in this class and set once in the constructor.
        /// </summary>
        DataAccess dao;
        public MainModel(DataAccess dao)
        {
            this.dao = dao;

            BaseNomDatabase = dao.Database;
            Requêtes = DataAccess.GetQueries(Path.Combine(Program.Directory, DataAccess.FOLDER, "Requêtes.sql"));
        }

        /// <summary>
        /// Refreshes the whole-database figures and then the filtered ones.
        /// </summary>
        public void LoadStat()
        {
            BaseNbSejour = Convert.ToInt32(dao.ExecuteScalar("select count(*) from Sejour"));

            // An empty Sejour table ends the method here. BaseFiness, the RHS figures and every
            // Filtre and Recette field then keep their earlier values.
            if (BaseNbSejour == 0)
                return;

            // Cleared before reloading so that a second call does not add the same FINESS values
            // twice.
            BaseFiness.Clear();
            var reader = dao.ExecuteReader("select distinct FINESS from Sejour");

            while (reader.Read())
            {
                BaseFiness.Add(reader.GetInt32(0));
            }
            reader.Close();

            reader = dao.ExecuteReader("select count(*),max(DateSortie) from RHS");
            // An aggregate query without group by always gives one row, so a single Read is
            // enough.
            reader.Read();
            BaseNbRhs = reader.GetInt32(0);
            BaseDernierRhs = DataAccess.DateFromInteger(reader.GetInt32(1));
            reader.Close();

            // The minimum is taken only over DateSortie > 0, so that a zero date cannot become the
            // first record date. With no exit date at all it is null, read as 0.
            BasePremierRhs = DataAccess.DateFromInteger(Convert.ToInt32(dao.ExecuteScalar("select min(DateSortie) from RHS where DateSortie > 0") as long? ?? 0));

            // Filtered figures are computed only when the database holds at least one stay.
            loadStatFiltre();

        }

        /// <summary>
        /// Figures for one TypeHospi code under the current filter. When no patient matches, the
        /// result holds only NbPatient = 0 and every other field keeps its default.
        /// </summary>
        public InfosStat GetTypeHospiStats(int typeHospi)
        {
            var res = new InfosStat();
            // Counts distinct DateNaissance, Sexe and CodePostal triples, so one person with
            // several stays counts once.
            res.NbPatient = Convert.ToInt32(dao.ExecuteScalar("select count(*) from (select distinct DateNaissance,Sexe,CodePostal from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where " + Controller.InstanceFilter + " and TypeHospi=?)", typeHospi));

            if (res.NbPatient == 0)
                return res;

            // Taking distinct FINESS, Numero and Tarif counts a stay's Tarif once however many RHS
            // rows it has. For example, a stay with 3 RHS rows and a Tarif of 1200 adds 1 and 1200
            // here but 3 to NbRHS.
            var reader = dao.ExecuteReader("select count(*),sum(Tarif) from (select distinct Sejour.FINESS,Sejour.Numero,Sejour.Tarif from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where " + Controller.InstanceFilter + " and TypeHospi=?)",typeHospi);
            reader.Read();
            res.NbSejour = reader.GetInt32(0);
            res.TarifSejour = Convert.ToInt32(reader[1]);
            reader.Close();

            // Same as above, but kept to stays with dateFin != 0. With no such stay the sum is
            // DBNull, which becomes 0.
            reader = dao.ExecuteReader("select count(*),sum(Tarif) from (select distinct Sejour.FINESS,Sejour.Numero,Sejour.Tarif from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where " + Controller.InstanceFilter + " and dateFin != 0 and TypeHospi=?)", typeHospi);
            reader.Read();
            res.NbSejourFini = reader.GetInt32(0);
            res.TarifSejourFini = reader[1] == DBNull.Value ? 0 : Convert.ToInt32(reader[1]);
            reader.Close();

            res.NbRHS = Convert.ToInt32(dao.ExecuteScalar("select count(*) from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where " + Controller.InstanceFilter + " and TypeHospi=?",typeHospi));

            // Sums NbJourPresent over every matching RHS row, not per distinct stay.
            res.NbJour = Convert.ToInt32(dao.ExecuteScalar("select sum(NbJourPresent) from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where " + Controller.InstanceFilter + " and TypeHospi=?",typeHospi));

            return res;
        }

        /// <summary>
        /// Fills the Filtre and Recette fields under Controller.InstanceFilter. When the filter
        /// matches no record every count is 0 and the period is empty, as for stays with no exit
        /// date.
        /// </summary>
        void loadStatFiltre()
        {
            // Counts joined RHS rows. When nothing matches, max gives null, which the as long? ??
            // 0 step turns into date integer 0.
            var reader = dao.ExecuteReader("select count(*),max(DateSortie) from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where " + Controller.InstanceFilter);
            reader.Read();
            FiltreNombreRhs = reader.GetInt32(0);
            FiltreDernierRhs = DataAccess.DateFromInteger(Convert.ToInt32(reader[1] as long? ?? 0));
            reader.Close();
            // A stay is known by its establishment and its number.
            FiltreNbSejour = Convert.ToInt32(dao.ExecuteScalar("select count(*) from (select distinct RHS.FINESS,NumSejour from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where " + Controller.InstanceFilter + ")"));
            FiltrePremierRhs = DataAccess.DateFromInteger(Convert.ToInt32(dao.ExecuteScalar("select min(DateSortie) from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where DateSortie > 0 and " + Controller.InstanceFilter) as long? ?? 0));

            // Distinct FINESS and Numero pairs make each stay with GMT 0 count once, not once per
            // RHS row.
            RecetteGmeSansGmtCorrespondant = Convert.ToInt32(dao.ExecuteScalar("select count(*) from (select distinct Sejour.FINESS,Sejour.Numero from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where Sejour.GMT=0 and " + Controller.InstanceFilter + ")"));

            // The IN subquery only tests membership, so each Sejour row is read once. A stay with
            // 4 matching RHS rows and Tarif 500 therefore adds 1 and 500, not 4 and 2000.
            reader = dao.ExecuteReader("select count(*),sum(Tarif) from Sejour where GMT != 0 and (FINESS,Numero) in (select RHS.FINESS,NumSejour from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where " + Controller.InstanceFilter + ")");
            reader.Read();

            RecetteTotalGmtFacture = reader.GetInt32(0);
            RecetteTarifTotalGmt = reader[1] == DBNull.Value ? 0 : Convert.ToInt32(reader[1]);
            reader.Close();

            // Groups on the GME text from its sixth character on. Only the groups "0", "1" and "2"
            // are kept and any other suffix is ignored. A group absent from the result shows 0.
            reader = dao.ExecuteReader("select substr(GME,6), count(*), sum(Tarif) from Sejour where GMT != 0 and (FINESS,Numero) in (select RHS.FINESS,NumSejour from RHS inner join Sejour on RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero where " + Controller.InstanceFilter + ") group by substr(GME,6)");
            // Resetting here also clears the values left by an earlier call, since the loop only
            // writes the groups it finds.
            RecetteNbGmeZeroJour = RecetteTarifGmeZeroJour = RecetteNbGmeNiveau1 = RecetteTarifGmeNiveau1 = RecetteNbGmeNiveau2 = RecetteTarifGmeNiveau2 = 0;

            while (reader.Read())
            {
                switch (reader.GetString(0))
                {
                    case "0":
                        RecetteNbGmeZeroJour = reader.GetInt32(1);
                        RecetteTarifGmeZeroJour = Convert.ToInt32(reader[2]);
                        break;
                    case "1":
                        RecetteNbGmeNiveau1 = reader.GetInt32(1);
                        RecetteTarifGmeNiveau1 = Convert.ToInt32(reader[2]);
                        break;
                    case "2":
                        RecetteNbGmeNiveau2 = reader.GetInt32(1);
                        RecetteTarifGmeNiveau2 = Convert.ToInt32(reader[2]);
                        break;
                }
            }
            reader.Close();

            // For each stay, the inner query sums NbJourPresent over its RHS rows and joins
            // {0}.{1} on GMT = Code to get DZF and FZF. Stays with nbJour from DZF to FZF
            // inclusive, or with FZF 0, are counted. With DZF 10 and FZF 30, a stay of 10 or 30
            // days counts here. When the left join finds no row, DZF and FZF are null, so neither
            // test holds and the stay is left out.
            reader = dao.ExecuteReader("select count(*), sum(Tarif) from (select Numero, Sejour.GMT, A.GME, sum(RHS.NbJourPresent) as nbJour, A.DZF, A.FZF, Tarif" +
									   " from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour left outer join {0}.{1} A on Sejour.GMT=A.Code " +
									   " where " + Controller.InstanceFilter +
									   " group by Sejour.FINESS,Numero,Sejour.GMT,A.DZF, A.FZF, Tarif) where (nbJour between DZF and FZF) or (FZF = 0)");
            reader.Read();
            RecetteGmtDzf = reader.GetInt32(0);
            RecetteTarifDzf = reader[1] == DBNull.Value ? 0 : Convert.ToInt32(reader[1]);
            reader.Close();

            // Stays above the upper bound: with FZF 30, a stay of 31 days counts here but one of
            // 30 does not.
            reader = dao.ExecuteReader("select count(*), sum(Tarif) from (select Numero, Sejour.GMT, A.GME, sum(RHS.NbJourPresent) as nbJour, A.DZF, A.FZF, Tarif" +
									   " from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour left outer join {0}.{1} A on Sejour.GMT=A.Code " +
									   " where " + Controller.InstanceFilter +
									   " group by Sejour.FINESS,Numero,Sejour.GMT,A.DZF, A.FZF, Tarif) where nbJour > FZF and FZF <> 0");
            reader.Read();
            RecetteGmtDzh = reader.GetInt32(0);
            RecetteTarifDzh = reader[1] == DBNull.Value ? 0 : Convert.ToInt32(reader[1]);
            reader.Close();

            // Stays below the lower bound. FZF <> 0 keeps out, as above, the open-ended stays
            // counted in the first query. Together with the two queries above, each stay with a
            // known range is counted in exactly one of the three.
            reader = dao.ExecuteReader("select count(*), sum(Tarif) from (select Numero, Sejour.GMT, A.GME, sum(RHS.NbJourPresent) as nbJour, A.DZF, A.FZF, Tarif" +
									   " from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour left outer join {0}.{1} A on Sejour.GMT=A.Code " +
									   " where " + Controller.InstanceFilter +
									   " group by Sejour.FINESS,Numero,Sejour.GMT,A.DZF, A.FZF, Tarif) where nbJour < DZF and FZF <> 0");
            reader.Read();
            // With DZF 10, a stay of 9 days lands here.
            RecetteGmtDzb = reader.GetInt32(0);
            RecetteTarifDzb = reader[1] == DBNull.Value ? 0 : Convert.ToInt32(reader[1]);
            reader.Close();

        }

        /// <summary>
        /// Builds one row per stay under the current filter. The row holds the RHS row count and
        /// the summed days, with stays ordered by FINESS, postal code, birth date, sex and start
        /// date, so each patient's stays sit together.
        /// </summary>
        public ListStore GetSejours()
        {
            ColumnSejourFiness = new DataField<int>();
            ColumnSejourNum = new DataField<int>();
            ColumnSejourNumAdmin = new DataField<int>();
            ColumnSejourDateNaissance = new DataField<string>();
            ColumnSejourSexe = new DataField<char>();
            ColumnSejourCodePostal = new DataField<string>();
            ColumnSejourDateDebut = new DataField<string>();
            ColumnSejourDateFin = new DataField<string>();
            ColumnSejourGME = new DataField<string>();
            ColumnSejourGMT = new DataField<string>();
            ColumnSejourLib = new DataField<string>();
            ColumnSejourNbRHS = new DataField<int>();
            ColumnSejourNbJour = new DataField<int>();
            ColumnSejourPrix = new DataField<double>();
            ColumnSejourType = new DataField<string>();

            // The store's column order is not the order in which the fields are created. Values
            // are set by field key, so the order of the SetValue calls below does not matter.
            var store = new ListStore(ColumnSejourFiness,ColumnSejourNum, ColumnSejourNumAdmin, ColumnSejourSexe, ColumnSejourDateNaissance, ColumnSejourCodePostal, ColumnSejourType, ColumnSejourDateDebut, ColumnSejourDateFin, ColumnSejourNbRHS, ColumnSejourNbJour, ColumnSejourPrix, ColumnSejourGME,ColumnSejourGMT, ColumnSejourLib);

		var reader = dao.ExecuteReader("select Sejour.FINESS,Numero,CodePostal,Sexe,DateNaissance,NumAdmin,DateDebut,DateFin,Sejour.GME,Sejour.GMT,T.Libelle,count(*),sum(NbJourPresent),Tarif,TypeHospi from Sejour left outer join {0}.{1} T on Sejour.GMT=T.Code inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour"+
			" where " + Controller.InstanceFilter +
			" group by Sejour.FINESS,Numero,CodePostal,Sexe,DateNaissance,NumAdmin,DateDebut,DateFin,Sejour.GME,Sejour.GMT,T.Libelle,Tarif,TypeHospi order by Sejour.FINESS,CodePostal,DateNaissance,Sexe,DateDebut");

            while (reader.Read())
            {
                var row = store.AddRow();

                // Code 1 shows ♂, code 2 shows ♀ and any other value shows '?'.
                var sexe = reader.GetInt32(3);

                if (sexe == 1)
                    store.SetValue(row, ColumnSejourSexe, '♂');
                else if (sexe == 2)
                    store.SetValue(row, ColumnSejourSexe, '♀');
                else
                    store.SetValue(row, ColumnSejourSexe, '?');

                store.SetValue(row, ColumnSejourFiness, reader.GetInt32(0));
                store.SetValue(row, ColumnSejourNum, reader.GetInt32(1));
                // Postal codes are stored as integers, so leading zeros are restored: 1000 becomes
                // "01000".
                store.SetValue(row, ColumnSejourCodePostal, reader.GetInt32(2).ToString().PadLeft(5, '0'));
                store.SetValue(row, ColumnSejourDateNaissance, DataAccess.DateStringFromInteger(reader.GetInt32(4)));
                store.SetValue(row, ColumnSejourNumAdmin, reader.GetInt32(5));
                store.SetValue(row, ColumnSejourDateDebut, DataAccess.DateStringFromInteger(reader.GetInt32(6)));
                store.SetValue(row, ColumnSejourDateFin, DataAccess.DateStringFromInteger(reader.GetInt32(7)));
                store.SetValue(row, ColumnSejourGME, reader.GetString(8));
				// The GMT is padded to four digits: 42 becomes "0042".
				store.SetValue(row, ColumnSejourGMT, reader.GetInt32(9).ToString().PadLeft(4, '0'));
                // Convert.ToString turns a missing label from the left join into an empty string.
                store.SetValue(row, ColumnSejourLib, Convert.ToString(reader[10]));
                // With the group by above, count(*) is the number of RHS rows of the stay.
                store.SetValue(row, ColumnSejourNbRHS, reader.GetInt32(11));
                store.SetValue(row, ColumnSejourNbJour, reader.GetInt32(12));
                store.SetValue(row, ColumnSejourPrix, reader.GetDouble(13));

                store.SetValue(row, ColumnSejourType, getLibHospi(reader.GetInt32(14)));
          
            }
            reader.Close();

            return store;
        }

        /// <summary>
        /// Maps TypeHospi codes 1 to 4 to short labels. Any other code gives an empty string, so
        /// the cell shows blank.
        /// </summary>
        static string getLibHospi(int type)
        {
            switch (type)
            {
                case 1:
                    return "HC";
                case 2:
                    return "HP jour";
                case 3:
                    return "HP nuit";
                case 4:
                    return "Séance";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Builds one row per CodePostal, Sexe and DateNaissance group under the current filter,
        /// ordered by those same three columns.
        /// </summary>
        public ListStore GetPatient()
        {
            ColumnPatientTypeHospi = new DataField<string>();
            ColumnPatientCodePostal = new DataField<string>();
            ColumnPatientSexe = new DataField<char>();
            ColumnPatientDateNaiss = new DataField<string>();
            ColumnPatientAge = new DataField<int>();
            ColumnPatientNbSejour = new DataField<int>();
            ColumnPatientNbRhs = new DataField<int>();
            ColumnPatientNbJours = new DataField<int>();
            ColumnPatientDateEntre = new DataField<string>();
            ColumnPatientDateSortie = new DataField<string>();
            ColumnPatientIntervChir = new DataField<string>();
            ColumnPatientProjetTherap = new DataField<bool>();

            var store = new ListStore(ColumnPatientCodePostal, ColumnPatientSexe, ColumnPatientDateNaiss, ColumnPatientAge, ColumnPatientTypeHospi, ColumnPatientNbSejour, ColumnPatientNbRhs, ColumnPatientNbJours, ColumnPatientDateEntre, ColumnPatientDateSortie, ColumnPatientIntervChir, ColumnPatientProjetTherap);


            // Joining FINESS and Numero with '/' keeps pairs such as 12/345 and 123/45 apart when
            // distinct stays are counted.
            var reader = dao.ExecuteReader("select CodePostal,Sexe,DateNaissance,min(TypeHospi),max(TypeHospi),count(distinct Sejour.FINESS||'/'||Numero),count(*),sum(NbJourPresent),min(DateDebut),max(DateFin),max(DateInterChir),min(ProjetTherapeutique) from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where " +
                                           Controller.InstanceFilter + " group by CodePostal,Sexe,DateNaissance order by CodePostal,Sexe,DateNaissance");

            while (reader.Read())
            {
                // Age is taken at the first DateDebut. For someone born 15 June 2000 who enters on
                // 1 March 2020, age starts at 20. de.AddYears(-20) is 1 March 2000, which is
                // earlier than the birth date, so age drops to 19.
                var dn = DataAccess.DateFromInteger(reader.GetInt32(2));
                var de = DataAccess.DateFromInteger(reader.GetInt32(8));
                var age = de.Year - dn.Year;
                if (dn > de.AddYears(-age)) age--;

                var row = store.AddRow();

                // Only the smallest and largest codes are shown. A patient with types 1, 2 and 4
                // shows "HC + Séance".
                var th1 = reader.GetInt32(3);
                var th2 = reader.GetInt32(4);
                if (th1 == th2)
                {
                    store.SetValue(row, ColumnPatientTypeHospi, getLibHospi(th1));
                }
                else
                {
                    store.SetValue(row, ColumnPatientTypeHospi, getLibHospi(th1) + " + " + getLibHospi(th2));
                }

                var sexe = reader.GetInt32(1);

                if (sexe == 1)
                    store.SetValue(row, ColumnPatientSexe, '♂');
                else if (sexe == 2)
                    store.SetValue(row, ColumnPatientSexe, '♀');
                else
                    store.SetValue(row, ColumnPatientSexe, '?');

                store.SetValue(row, ColumnPatientDateNaiss, dn.ToShortDateString());

                store.SetValue(row, ColumnPatientCodePostal, reader.GetInt32(0).ToString().PadLeft(5, '0'));
                store.SetValue(row, ColumnPatientAge, age);
                store.SetValue(row, ColumnPatientNbSejour, reader.GetInt32(5));
                store.SetValue(row, ColumnPatientNbRhs, reader.GetInt32(6));
                store.SetValue(row, ColumnPatientNbJours, reader.GetInt32(7));
                // The earliest DateDebut of the patient, already converted above for the age.
                store.SetValue(row, ColumnPatientDateEntre, de.ToShortDateString());
                store.SetValue(row, ColumnPatientDateSortie, DataAccess.DateStringFromInteger(reader.GetInt32(9)));
                // The latest DateInterChir over the patient's rows.
                store.SetValue(row, ColumnPatientIntervChir, DataAccess.DateStringFromInteger(reader.GetInt32(10)));
                // True only when the smallest ProjetTherapeutique over the patient's rows is 1, so
                // a single row at 0 makes it false.
                store.SetValue(row, ColumnPatientProjetTherap, reader.GetInt32(11) == 1);
            }
            reader.Close();

            return store;
        }

        /// <summary>
        /// The fields WhereFactory can build a condition for.
        /// </summary>
        public enum FieldSearch
        {
            Numero,
            Annee,
            Semaine,
            GME,
            GMT,
            UM,
            Autorisation,
            ModeEntre,
            Provenance,
            ModeSortie,
            Destination,
            FPP,
            MMP,
            AE
        }

        /// <summary>
        /// Wraps the text in single quotes and doubles any quote inside it: O'Neil becomes
        /// 'O''Neil'. Null becomes ''.
        /// </summary>
        static string quote(string value)
        {
            return "'" + (value ?? "").Replace("'", "''") + "'";
        }

        /// <summary>
        /// Text that parses as a long is written back in canonical form, so "007" becomes 7. Any
        /// other text is quoted, so "abc" becomes 'abc'. long.TryParse also accepts surrounding
        /// spaces, so " 12 " becomes 12.
        /// </summary>
        static string number(string value)
        {
            long n;
            return long.TryParse(value, out n) ? n.ToString() : quote(value);
        }

        /// <summary>
        /// Returns one "column = value" condition for GetRHS. Numero, Annee, Semaine, ModeEntre,
        /// Provenance, ModeSortie and Destination go through number; the others are quoted. Any
        /// other enum value returns "", which GetRHS reads as no condition. FieldSearch.ModeEntre
        /// maps to the column RHS.ModeEntree.
        /// </summary>
        public string WhereFactory(string value, FieldSearch column)
        {
            switch (column)
            {
                default:
                    return "";
                case FieldSearch.Numero:
                    return "Sejour.Numero = " + number(value);
                case FieldSearch.Annee:
                    return "RHS.Annee = " + number(value);
                case FieldSearch.Semaine:
                    return "RHS.Semaine = " + number(value);
                case FieldSearch.GME:
                    return "RHS.GME = " + quote(value);
                case FieldSearch.GMT:
                    return "RHS.GMT = " + quote(value);
                case FieldSearch.UM:
                    return "RHS.UM = " + quote(value);
                case FieldSearch.Autorisation:
                    return "RHS.Autorisation = " + quote(value);
                case FieldSearch.ModeEntre:
                    return "RHS.ModeEntree = " + number(value);
                case FieldSearch.Provenance:
                    return "RHS.Provenance = " + number(value);
                case FieldSearch.ModeSortie:
                    return "RHS.ModeSortie = " + number(value);
                case FieldSearch.Destination:
                    return "RHS.Destination = " + number(value);
                case FieldSearch.FPP:
                    return "RHS.FPP = " + quote(value);
                case FieldSearch.MMP:
                    return "RHS.MMP = " + quote(value);
                case FieldSearch.AE:
                    return "RHS.AE = " + quote(value);
            }
        }

        /// <summary>
        /// Unlike the other stores, this one does not apply Controller.InstanceFilter. Only the
        /// condition passed in filters the rows.
        /// </summary>
        public ListStore GetRHS(string where = "")
        {
            // Null or empty gives no where clause, so every joined RHS row is listed.
            if (!string.IsNullOrEmpty(where))
                where = " where " + where;

            ColumnRhsFiness = new DataField<int>();
            ColumnRhsNumSejour = new DataField<int>();
            ColumnRhsAnnee = new DataField<int>();
            ColumnRhsSemaine = new DataField<int>();
            ColumnRhsGme = new DataField<string>();
            ColumnRhsGmt = new DataField<int>();
            ColumnRhsPresence = new DataField<int>();
            ColumnRhsUm = new DataField<string>();
            ColumnRhsAutorisation = new DataField<string>();
            ColumnRhsModeEntre = new DataField<string>();
            ColumnRhsProvenance = new DataField<string>();
            ColumnRhsModeSortie = new DataField<string>();
            ColumnRhsDestination = new DataField<string>();
            ColumnRhsFPP = new DataField<string>();
            ColumnRhsLibelleFPP = new DataField<string>();
            ColumnRhsMMP = new DataField<string>();
            ColumnRhsLibelleMMP = new DataField<string>();
            ColumnRhsAE = new DataField<string>();
            ColumnRhsLibelleAE = new DataField<string>();

            var store = new ListStore(ColumnRhsFiness, ColumnRhsNumSejour, ColumnRhsAnnee, ColumnRhsSemaine, ColumnRhsGme, ColumnRhsGmt, ColumnRhsPresence, ColumnRhsUm, ColumnRhsAutorisation, ColumnRhsModeEntre, ColumnRhsProvenance, ColumnRhsModeSortie, ColumnRhsDestination, ColumnRhsFPP, ColumnRhsLibelleFPP, ColumnRhsMMP, ColumnRhsLibelleMMP, ColumnRhsAE, ColumnRhsLibelleAE);


            // CIM10 is joined three times, once each for the FPP, MMP and AE labels. Rows are
            // ordered by FINESS, stay number, year, week and DateEntree.
            var reader = dao.ExecuteReader(" select RHS.FINESS,Numero,RHS.Annee,RHS.Semaine,RHS.GME,RHS.GMT,NbJourPresent as 'Présence',RHS.UM,Autorisation,RHS.ModeEntree,Provenance,RHS.ModeSortie,Destination,RHS.FPP,T1.Libelle as 'Libellé FPP',RHS.MMP,T2.Libelle as 'Libellé MMP',RHS.AE,T4.Libelle as 'Libellé AE'" +
                                           " from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour left outer join CIM10 as T1 on RHS.FPP=T1.Code left outer join CIM10 as T2 on RHS.MMP=T2.Code left outer join CIM10 as T4 on RHS.AE=T4.Code left outer join  {0}.{1} as T3 on RHS.GMT=T3.Code" + where + 
                                           " order by RHS.FINESS,Numero,RHS.Annee,RHS.Semaine,DateEntree");

            while (reader.Read())
            {
                var row = store.AddRow();
                // Labels longer than 40 characters are cut to 39 plus '…', giving 40: a
                // 45-character label shows 39 characters and the ellipsis. A missing label becomes
                // an empty string, and one of exactly 40 characters is kept whole.
                var libelleFpp = Convert.ToString(reader[14]);
                if (libelleFpp.Length > 40)
                    store.SetValue(row, ColumnRhsLibelleFPP, libelleFpp.Substring(0, 39)+'…');
                else
                    store.SetValue(row, ColumnRhsLibelleFPP, libelleFpp);
                var libelleMmp = Convert.ToString(reader[16]);
                if (libelleMmp.Length > 40)
                    store.SetValue(row, ColumnRhsLibelleMMP, libelleMmp.Substring(0, 39) + '…');
                else
                    store.SetValue(row, ColumnRhsLibelleMMP, libelleMmp);
                var libelleAe = Convert.ToString(reader[18]);
                if (libelleAe.Length > 40)
                    store.SetValue(row, ColumnRhsLibelleAE, libelleAe.Substring(0, 39) + '…');
                else
                    store.SetValue(row, ColumnRhsLibelleAE, libelleAe);
                // Reader positions follow the select list. Positions 14, 16 and 18 are the labels
                // handled above, and 13, 15 and 17 are their codes.
                store.SetValue(row, ColumnRhsFiness, reader.GetInt32(0));
                store.SetValue(row, ColumnRhsNumSejour, reader.GetInt32(1));
                store.SetValue(row, ColumnRhsAnnee, reader.GetInt32(2));
                store.SetValue(row, ColumnRhsSemaine, reader.GetInt32(3));
                store.SetValue(row, ColumnRhsGme, reader.GetString(4));
                store.SetValue(row, ColumnRhsGmt, reader.GetInt32(5));
                store.SetValue(row, ColumnRhsPresence, reader.GetInt32(6));
                store.SetValue(row, ColumnRhsUm, reader.GetString(7));
                store.SetValue(row, ColumnRhsAutorisation, reader.GetString(8));
                store.SetValue(row, ColumnRhsModeEntre, reader.GetString(9));
                store.SetValue(row, ColumnRhsProvenance, reader.GetString(10));
                store.SetValue(row, ColumnRhsModeSortie, reader.GetString(11));
                store.SetValue(row, ColumnRhsDestination, reader.GetString(12));
                store.SetValue(row, ColumnRhsFPP, reader.GetString(13));
                store.SetValue(row, ColumnRhsMMP, reader.GetString(15));
                store.SetValue(row, ColumnRhsAE, reader.GetString(17));
            }
            reader.Close();
            return store;
        }
    }

}
