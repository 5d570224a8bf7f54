using System.Collections.Generic;
using System.IO;
using Selvira.SSR;

namespace QualiPmsiSSR.Models
{
    /// <summary>
    /// Writes the stays of the current filter, the same ones the Séjours tab lists, back into a
    /// summary file: one line per week, as the library writes it.
    /// </summary>
    public class ExportModel
    {
		public readonly string Filepath;
		/// <summary>
		/// FINESS and number of each stay to write.
		/// </summary>
		public readonly List<KeyValuePair<int, int>> Séjours = new List<KeyValuePair<int, int>>();
		DataAccess dao;

		public ExportModel(DataAccess dao, string path)
		{
			this.dao = dao;
			Filepath = path;
			var reader = dao.ExecuteReader("select distinct Sejour.FINESS,Numero from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where " + Controller.InstanceFilter + " order by Sejour.FINESS,Numero");
			while (reader.Read()) Séjours.Add(new KeyValuePair<int, int>(reader.GetInt32(0), reader.GetInt32(1)));
		}

		/// <summary>
		/// Loads the stay with its weeks, diagnoses and acts, and writes a line per week.
		/// </summary>
		public void Write(TextWriter writer, int finess, int numero)
		{
			var séjour = new SejourModel(dao, finess, numero).Séjour;
			foreach (var rhs in séjour.RHS) writer.WriteLine(rhs.ToString(séjour));
		}
    }
}
