/*
 * Loads named SQL queries from a file in the data folder and finds one by the end of its name. It
 * then runs the query into a string-typed list store, keeping the column names alongside.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Collections.Generic;
using Xwt;

namespace QualiPmsiSSR.Models
{
    public class QualityControlModel
    {
		public readonly Dictionary<string, string> Queries;
    	const string FILENAME = "Requêtes.sql";
		DataAccess dao;
		public DataField<string>[] Columns;
		public string[] ColumnNames;

		public QualityControlModel(DataAccess dao)
		{
			this.dao = dao;
			Queries = DataAccess.GetQueries(Path.Combine(Program.Directory, DataAccess.FOLDER, FILENAME));
		}

		public string FindQueryEndWith(string name)
		{
			// Returns the first match in dictionary order, or an empty string when no name
			// matches.
			foreach (var kvp in Queries) if (kvp.Key.EndsWith(name)) return kvp.Value;
			return "";
		}

		public ListStore ExecQuery(string sql)
		{	
			// Leaves {0} and {1} in place for the data access layer and puts the current filter's
			// string form in place of {2}.
			var sql2 = string.Format(sql, "{0}", "{1}", Controller.InstanceFilter);

			var reader = dao.ExecuteReader(sql2);
			// Rebuilt on every call, so Columns and ColumnNames describe the last query run.
			Columns = new DataField<string>[reader.FieldCount];
			ColumnNames = new string[reader.FieldCount];
			for (int i = 0; i < Columns.Length; i++)
			{
				Columns[i] = new DataField<string>();
				ColumnNames[i] = reader.GetName(i);
			}
			var ls = new ListStore(Columns);
			while (reader.Read())
			{
				var row = ls.AddRow();
				for (int i = 0; i < reader.FieldCount; i++)
					ls.SetValue(row, Columns[i], Convert.ToString(reader[i]));
			}
			reader.Close();
			return ls;
		}
    }
}
