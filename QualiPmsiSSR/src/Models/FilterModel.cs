/*
 * Holds the criteria that narrow a PMSI analysis to a set of stays, and moves them between memory,
 * the Filtre table and the user interface. Filter keeps date ranges, a sex code and lists of
 * import and FINESS codes. Load and Save read and write one named row in Filtre, and Load (when a
 * row is found), Save and DeleteMe each record a filter name in the Option row keyed 'Filtre'.
 * ToString turns the criteria into a WHERE clause and GetName into a readable title. FilterModel
 * fills two check lists from the Import and Sejour tables, ReadChecks copies the ticked codes back
 * into its Filter, and SaveFilter persists that filter and publishes it as
 * Controller.InstanceFilter.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Xwt;

namespace QualiPmsiSSR.Models
{
    /// <summary>
    /// Filtre pour l'analyse.
    /// </summary>
    public class Filter
    {
        /// <summary>
        /// Free-text title. When it is set, GetName returns it unchanged, and Load, Save and
        /// DeleteMe use it as the key of the Filtre row.
        /// </summary>
        public string Name;
        /// <summary>
        /// Each date pair bounds one period. DateTime.MinValue marks a date as unset; Reset writes
        /// that value, and GetName and ToString test for it.
        /// </summary>
        public DateTime DatePresent1;
		public DateTime DatePresent2;
		public DateTime DateEntree1;
        public DateTime DateEntree2;
        public DateTime DateSortie1;
        public DateTime DateSortie2;
        /// <summary>
        /// Codes of the establishments to keep. An empty list adds no establishment condition.
        /// </summary>
        public List<int> Finess = new List<int>();
        /// <summary>
        /// Import codes to keep: the Timestamp values that FilterModel lists as codes. An empty
        /// list adds no import condition.
        /// </summary>
        public List<int> Imports = new List<int>();
        /// <summary>
        /// The values 1 and 2 select one sex in ToString and GetName. Any other value, such as the
        /// 0 written by Reset, adds no sex condition.
        /// </summary>
        public byte Sexe;
        /// <summary>
        /// Used by Load, Save, DeleteMe and GetOtherFilters. Clone shares this same reference with
        /// the copy.
        /// </summary>
        private DataAccess dao;


        /// <summary>
		/// Instancie un filtre.
		/// </summary>
		/// <param name="dao">Accès aux données.</param>
		public Filter(DataAccess dao)
		{
            this.dao = dao;
        }

        /// <summary>
        /// Donne le titre du filtre formatté.
        /// </summary>
        /// <returns>The filter title.</returns>
        public string GetName()
        {
            // An explicit name takes precedence over every generated title.
            if (!string.IsNullOrWhiteSpace(Name))
            {
                return Name;
            }

            // The ending is appended to each participle so that it agrees with the subject. For
            // example, with Sexe 2, "entré" + "es" gives "Patientes entrées".
            string title = "Séjours";
            string end = "s";

            // Sexe
            if (Sexe == 1)
            {
                title = "Patients";
            }
            else if (Sexe == 2)
            {
                title = "Patientes";
                end = "es";
            }

            // Date de présence
			if (DatePresent1 != DateTime.MinValue && DatePresent2 != DateTime.MinValue)
			{
                // Only the first complete period is described, checked in the order presence,
                // admission, discharge, then imports, then establishments. For example, with both
                // presence dates set the title is "Séjours présents entre le ... et ..." even when
                // other criteria are also set.
                return title + " présent" + end + " entre le " + DatePresent1.ToShortDateString() + " et " + DatePresent2.ToShortDateString() + "";
			}

			// Date d'entrée
			if (DateEntree1 != DateTime.MinValue && DateEntree2 != DateTime.MinValue)
			{
                return title + " entré" + end + " entre le " + DateEntree1.ToShortDateString() + " et " + DateEntree2.ToShortDateString() + "";
			}

			// Date de sortie
			if (DateSortie1 != DateTime.MinValue && DateSortie2 != DateTime.MinValue)
			{
                return title + " sorti" + end + " entre le " + DateSortie1.ToShortDateString() + " et " + DateSortie2.ToShortDateString() + "";
			}

			// Imports
			if (Imports.Count > 0)
			{
                // Lists the codes as stored. For example, Imports [5, 9] gives "Séjours importés
                // le 5, 9".
                return title + " importé" + end + " le " + string.Join(", ", Imports);
			}

			// Etablissements
			if (Finess.Count > 0)
			{
                return title + " de l'établissement " + string.Join(", ", Finess);
			}

            // When no criterion is set, the title stands alone, such as "Séjours".
            return title;
        }

        /// <summary>
        /// Remet à zéro les valeurs du filtre.
        /// </summary>
        public void Reset()
        {
            // After Reset every criterion is unset, so ToString then yields "1=1".
            Name = "";
            DatePresent1 = DateTime.MinValue;
            DatePresent2 = DateTime.MinValue;
            DateEntree1 = DateTime.MinValue;
            DateEntree2 = DateTime.MinValue;
            DateSortie1 = DateTime.MinValue;
            DateSortie2 = DateTime.MinValue;
            Finess.Clear();
            Imports.Clear();
            Sexe = 0;
        }

        /// <summary>
        /// Duplique le filtre.
        /// </summary>
        /// <returns>Copie du filtre.</returns>
        public Filter Clone()
        {
            // MemberwiseClone copies the dates and Sexe but would share the two lists. Both lists
            // are therefore replaced with copies, so edits to the copy do not reach the original.
            var copy = (Filter)this.MemberwiseClone();
            copy.Finess = new List<int>(Finess);
            copy.Imports = new List<int>(Imports);
            return copy;
        }

        /// <summary>
		/// Recherche la configuration du filtre dans la base.
		/// </summary>
		public void Load(string name = "")
        {
            // An empty name means the filter last recorded in Option under the key 'Filtre'.
            Name = name;
            if (string.IsNullOrEmpty(Name))
            {
                Name = Convert.ToString(dao.ExecuteScalar("select Valeur from Option where Cle=?", new object[] { "Filtre" }));
            }

			// The name is passed through the '?' placeholder rather than joined into the SQL text.
			DbDataReader reader = dao.ExecuteReader ("select DatePresent1,DatePresent2,DateEntree1,DateEntree2,DateSortie1,DateSortie2,Sexe,Import,FINESS from Filtre where Nom=?", new object[] { Name });

			// When no row has this name, the criteria keep their previous values and Option is not
			// updated.
			if (reader.Read())
            {
                DatePresent1 = DataAccess.DateFromInteger(reader.GetInt32(0));
                DatePresent2 = DataAccess.DateFromInteger(reader.GetInt32(1));
                DateEntree1 = DataAccess.DateFromInteger(reader.GetInt32(2));
                DateEntree2 = DataAccess.DateFromInteger(reader.GetInt32(3));
                DateSortie1 = DataAccess.DateFromInteger(reader.GetInt32(4));
                DateSortie2 = DataAccess.DateFromInteger(reader.GetInt32(5));
                // Sexe is read by column name, while the six dates are read by positions 0 to 5 of
                // the select list.
                Sexe = Convert.ToByte(reader["Sexe"]);

                // Both lists are cleared first, so the stored codes replace the current ones
                // instead of being added to them.
                Imports.Clear();
                Finess.Clear();
                // The codes are stored as comma-separated text and empty entries are dropped. An
                // empty column gives an empty list, and "5,,9" gives [5, 9]. int.Parse throws on
                // any non-numeric entry.
                foreach (string s in reader["Import"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Imports.Add(int.Parse(s));
                }

                foreach (string s in reader["FINESS"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Finess.Add(int.Parse(s));
                }

                // Records this filter as the current one, so that a later Load without a name
                // reopens it.
                dao.Execute ("update Option set Valeur=? where Cle='Filtre'", new object[] { Name });
            }
            // The reader is closed whether or not a row was found.
            reader.Close();
        }

		/// <summary>
		/// Sauvegarde le filtre actuel dans la base.
		/// </summary>
		public void Save()
		{
			// Builds the comma-separated form that Load splits. For example, Imports [5, 9] gives
			// "5,9", and an empty list gives "".
			string import = "";
			string finess = "";

			foreach (int i in Imports)
			{
				import += (import.Length == 0 ? i.ToString() : "," + i);
			}

			foreach (int i in Finess)
			{
				finess += (finess.Length == 0 ? i.ToString() : "," + i);
			}

			// Tries an insert first. If it throws, for instance because a row with this name
			// already exists, the row is updated with the same values instead.
			try
            {
                dao.Execute("insert into Filtre(Nom,Import,FINESS,Sexe,DatePresent1,DatePresent2,DateEntree1,DateEntree2,DateSortie1,DateSortie2) values (?,?,?,?,?,?,?,?,?,?)", new object[] { Name, import, finess, Sexe, DataAccess.DateToInteger(DatePresent1), DataAccess.DateToInteger(DatePresent2), DataAccess.DateToInteger(DateEntree1), DataAccess.DateToInteger(DateEntree2), DataAccess.DateToInteger(DateSortie1), DataAccess.DateToInteger(DateSortie2) });
            }
            catch (Exception)
            {
                // The parameter order follows this statement's own column list, which differs from
                // the order used by the insert.
                dao.Execute("update Filtre set DatePresent1=?,DatePresent2=?,DateEntree1=?,DateEntree2=?,DateSortie1=?,DateSortie2=?,Sexe=?,FINESS=?,Import=? where Nom=?", new object[] { DataAccess.DateToInteger(DatePresent1), DataAccess.DateToInteger(DatePresent2), DataAccess.DateToInteger(DateEntree1), DataAccess.DateToInteger(DateEntree2), DataAccess.DateToInteger(DateSortie1), DataAccess.DateToInteger(DateSortie2), Sexe, finess, import, Name });
            }

            // Whichever branch ran, the saved filter becomes the current one in Option.
            dao.Execute("update Option set Valeur=? where Cle='Filtre'", new object[] { Name });
        }

        /// <summary>
        /// Supprime le filtre de la base.
        /// </summary>
        public void DeleteMe()
        {
            // The other names are read before anything is deleted, because one of them must
            // replace this filter as the current one.
            string[] filters = GetOtherFilters();

            // When this is the only stored filter, nothing is deleted, so the table always keeps
            // at least one filter.
            if (filters.Length > 0)
            {
                dao.Execute("delete from Filtre where Nom=?", new object[] { Name });
                // The first name returned by GetOtherFilters becomes current. Its select has no
                // order by clause, so the database decides which name comes first.
                dao.Execute("update Option set Valeur=? where Cle='Filtre'", new object[] { filters[0] });
            }
        }

        /// <summary>
        /// Donne les autres filtres enregistrés dans la base.
        /// </summary>
        /// <returns>Liste des autres filtres.</returns>
        public string[] GetOtherFilters()
        {
            List<string> filters = new List<string>();
            // Returns every stored name except this filter's own.
            DbDataReader reader = dao.ExecuteReader ("select Nom from Filtre where Nom <> ?", new object[] { Name });
            while (reader.Read())
            {
                filters.Add(reader.GetString(0));
            }
            reader.Close();

            return filters.ToArray();
        }

        /// <summary>
        /// Formatte le filtre pour l'insérer en base de données.
        /// </summary>
        /// <returns>La clause WHERE pour l'analyse des données PMSI.</returns>
        public override string ToString()
        {
            // Each set criterion adds one condition, and the conditions are joined with "and" at
            // the end.
            List<string> conditions = new List<string>();

            // Période de présence dans l'établissement
            if (DatePresent1 != DateTime.MinValue)
            {
                // Finds stays that overlap the period in any way: they start in it, end in it, or
                // cover all of it, a stay still running (DateFin 0) covering it up to its end. The
                // three parts are wrapped in parentheses when joined, so the "or"s stay inside
                // this condition.
                conditions.Add(string.Format("(DateDebut between {0} and {1}) or (DateFin between {0} and {1}) or (DateDebut < {0} and (DateFin > {1} or DateFin = 0))", DataAccess.DateToInteger(DatePresent1), DataAccess.DateToInteger(DatePresent2)));
            }

            // Période d'admission
            if (DateEntree1 != DateTime.MinValue)
            {
                // Keeps stays admitted within the range, both bounds included, using the integer
                // form produced by DataAccess.DateToInteger.
                conditions.Add(string.Format("DateDebut between {0} and {1}", DataAccess.DateToInteger(DateEntree1), DataAccess.DateToInteger(DateEntree2)));
            }

            // Période de sortie
            if (DateSortie1 != DateTime.MinValue)
            {
                // Applies the same inclusive test to the discharge date.
                conditions.Add(string.Format("DateFin between {0} and {1}", DataAccess.DateToInteger(DateSortie1), DataAccess.DateToInteger(DateSortie2)));
            }

            // Etablissements
            if (Finess.Count > 0)
            {
                // Codes are integers and are written without quotes. For example, [123, 456] gives
                // "Sejour.FINESS in (123,456)". Because the column name is qualified, the query
                // that receives this clause must include Sejour.
                string f_codes = "Sejour.FINESS in (" + Finess[0];
                for (int i = 1; i < Finess.Count; i++)
                {
                    f_codes += "," + Finess[i];
                }
                conditions.Add(f_codes + ")");
            }

            // Imports
            if (Imports.Count > 0)
            {
                // Keeps an RHS only if ImportRHS links it to one of the listed imports. For
                // example, [5] gives "RHS.ID in (select RHS_ID from ImportRHS where Import in
                // (5))".
                string i_codes = "RHS.ID in (select RHS_ID from ImportRHS where Import in (" + Imports[0];
                for (int i = 1; i < Imports.Count; i++)
                {
                    i_codes += "," + Imports[i];
                }
                conditions.Add(i_codes + "))");
            }

            // Sexe
            if (Sexe == 1 || Sexe == 2)
            {
                conditions.Add("Sexe=" + Sexe);
            }

            // With no condition every stay is kept.
            if (conditions.Count == 0) return "1=1";
            // Each condition is wrapped in its own parentheses so its "or"s bind inside it. For
            // example, FINESS [123] with Sexe 1 gives "(Sejour.FINESS in (123)) and (Sexe=1)".
            return "(" + string.Join(") and (", conditions) + ")";
        }
    }

    /// <summary>
    /// Modèle des filtres.
    /// </summary>
    public class FilterModel
    {
        /// <summary>
        /// Columns of the import list: ticked state, code (the Timestamp), file name, time and
        /// size. The ListStore below is built from them in this order.
        /// </summary>
        public DataField<bool> ImportsCheckField = new DataField<bool>();
        public DataField<int> ImportsCodeField = new DataField<int>();
        public DataField<string> ImportsFilenameField = new DataField<string>();
        public DataField<string> ImportsTimeField = new DataField<string>();
        public DataField<int> ImportsSizeField = new DataField<int>();
        public ListStore Imports;

        /// <summary>
        /// Columns of the establishment list: ticked state, code, nine-digit display form and stay
        /// count.
        /// </summary>
        public DataField<bool> FinessCheckField = new DataField<bool>();
        public DataField<int> FinessCodeField = new DataField<int>();
        public DataField<string> FinessNumField = new DataField<string>();
        public DataField<int> FinessNbSejourField = new DataField<int>();
        public ListStore Finess;

        /// <summary>
        /// The filter being edited. Its lists are read to pre-tick rows, and ReadChecks replaces
        /// them.
        /// </summary>
        public Filter Filter;

        public FilterModel(DataAccess dao, Filter filter)
        {
            this.Filter = filter;

            // Liste des imports
            DbDataReader reader = dao.ExecuteReader("select Timestamp,Fichier,Taille from Import");
            Imports = new ListStore(ImportsCheckField, ImportsCodeField, ImportsFilenameField, ImportsTimeField, ImportsSizeField);
            while (reader.Read())
            {
                int row = Imports.AddRow();
                // A row starts ticked when the filter already contains its Timestamp code.
                Imports.SetValue(row, ImportsCheckField, filter.Imports.Contains(reader.GetInt32(0)));
                Imports.SetValue(row, ImportsCodeField, reader.GetInt32(0));
                Imports.SetValue(row, ImportsFilenameField, reader.GetString(1));
                // The Timestamp serves both as the row's code and, converted from Unix time, as
                // its displayed time.
                Imports.SetValue(row, ImportsTimeField, DataAccess.DateFromUnixTimestamp(reader.GetInt32(0)).ToString());
                Imports.SetValue(row, ImportsSizeField, reader.GetInt32(2));
            }
            reader.Close();

            // Liste des établissements
            reader = dao.ExecuteReader("select FINESS,count(*) from Sejour group by FINESS");
            // One row for each FINESS present in Sejour, with its count of stays.
            Finess = new ListStore(FinessCheckField, FinessCodeField, FinessNumField, FinessNbSejourField);
            while (reader.Read())
            {
                int row = Finess.AddRow();
                Finess.SetValue(row, FinessCheckField, filter.Finess.Contains(reader.GetInt32(0)));
                Finess.SetValue(row, FinessCodeField, reader.GetInt32(0));
                // The display form is padded to nine digits, so 123 gives "000000123". The code
                // field keeps the plain number.
                Finess.SetValue(row, FinessNumField, Convert.ToString(reader.GetValue(0)).PadLeft(9, '0'));
                Finess.SetValue(row, FinessNbSejourField, reader.GetInt32(1));
            }
            reader.Close();
        }

		/// <summary>
		/// Les fichiers importés et les établissements cochés deviennent ceux du filtre.
		/// </summary>
		public void ReadChecks()
		{
			// Both lists are replaced outright, so codes unticked in the UI are dropped from the
			// filter.
			Filter.Imports = checkedCodes(Imports, ImportsCheckField, ImportsCodeField);
			Filter.Finess = checkedCodes(Finess, FinessCheckField, FinessCodeField);
		}

		/// <summary>
		/// Walks every row and collects the code of each ticked row, in row order. If no row is
		/// ticked, the result is an empty list, which clears that criterion.
		/// </summary>
		static List<int> checkedCodes(ListStore store, DataField<bool> checkField, DataField<int> codeField)
		{
			var codes = new List<int>();
			for (int row = 0; row < store.RowCount; row++)
			{
				if (Convert.ToBoolean(store.GetValue(row, checkField.Index))) codes.Add(Convert.ToInt32(store.GetValue(row, codeField.Index)));
			}
			return codes;
		}

		/// <summary>
		/// Sauvegarde les modifications du filtre.
		/// </summary>
		public void SaveFilter()
        {
            // Save writes the Filtre row and marks it current in Option. The same object is then
            // shared as Controller.InstanceFilter.
            this.Filter.Save();
            Controller.InstanceFilter = this.Filter;
        }
    }
}
