/*
 * Tests of ImportModel and MainModel. Each test builds its own base through TestBase, loads stays
 * with TestBase.Import or with ImportModel directly, then checks the rows stored in Sejour, RHS
 * and related tables, or the summary figures from LoadStat. The view test starts ImportView's
 * private worker by reflection and runs the GTK loop by hand until a label changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using QualiPmsiSSR.Models;
using Xunit;

namespace QualiPmsiSSR.Tests
{
	/// <summary>
	/// Import of an RHS file and the summary of the base.
	/// </summary>
	public class ImportTests
	{
		/// <summary>
		/// One string per stay: "number GME GMT tariff". A stay that has no grouping gives an empty
		/// GME and zeros, for example "1003  0 0" with two spaces.
		/// </summary>
		static List<string> stays(DataAccess dao)
		{
			var rows = new List<string>();
			var reader = dao.ExecuteReader("select Numero,GME,GMT,Tarif from Sejour order by Numero");
			while (reader.Read()) rows.Add(reader.GetInt32(0) + " " + reader.GetString(1) + " " + reader.GetInt32(2) + " " + reader.GetDouble(3));
			return rows;
		}

		[Fact]
		public void Import_StoresGroupedAndUngroupedStaysWithGmtAndTariff()
		{
			var dao = TestBase.NewBase();

			var model = TestBase.Import(dao, "rhs_a.txt", TestBase.SampleStays());

			// Nine lines are the nine weeks of the five sample stays; each week adds one RHS, one
			// diagnostic, one CSARR act and one ImportRHS row.
			Assert.Equal(9, model.LinesRead);
			Assert.Equal(new[] { "1001 0801A1 1102 4200", "1002 2301A1 1302 5400", "1003  0 0", "1004 0503A0 1401 180", "1005 0801H1 1501 640" }, stays(dao));
			Assert.Equal(9L, dao.ExecuteScalar("select count(*) from RHS"));
			Assert.Equal(9L, dao.ExecuteScalar("select count(*) from Diagnostic"));
			Assert.Equal(9L, dao.ExecuteScalar("select count(*) from ActeCSARR"));
			Assert.Equal(9L, dao.ExecuteScalar("select count(*) from ImportRHS"));
			// The import names the current filter after the file, without its extension, and
			// stores that name as the current filter.
			Assert.Equal("rhs_a", Controller.InstanceFilter.Name);
			Assert.Equal("rhs_a", dao.ExecuteScalar("select Valeur from Option where Cle='Filtre'"));
		}

		[Fact]
		public void ImportAgain_UpdatesTheStaysInsteadOfDoublingThem()
		{
			var dao = TestBase.SampleBase();
			var before = stays(dao);

			TestBase.Import(dao, "rhs_a.txt", TestBase.SampleStays());

			Assert.Equal(before, stays(dao));
			Assert.Equal(9L, dao.ExecuteScalar("select count(*) from RHS"));
			Assert.Equal(9L, dao.ExecuteScalar("select count(*) from Diagnostic"));
			// Importing the same file again must not add a second filter named rhs_a.
			Assert.Equal(1L, dao.ExecuteScalar("select count(*) from Filtre"));
		}

		[Fact]
		public void ExportThenImport_KeepsTheReturnCodeOfAGroupingWithoutGme()
		{
			var dao = TestBase.NewBase();
			var week = TestBase.Week(10, "1111111", null, TestBase.Monday.AddDays(6));
			// A week with a grouping return code but no GME; the round trip must keep that code.
			week.Groupage = new Selvira.SSR.Groupage(4);
			var stay = TestBase.Stay(3001, Selvira.SSR.Sexe.Féminin, Selvira.SSR.TypeHospitalisation.Complète, TestBase.Monday.AddDays(6), week);
			TestBase.Import(dao, "rhs_c.txt", stay);
			var path = TestBase.TempPath("export.txt");
			var export = new ExportModel(dao, path);

			using (var writer = new StreamWriter(path)) export.Write(writer, TestBase.Finess, 3001);

			var line = File.ReadAllLines(path)[0];
			Assert.Equal(week.ToString(stay), line);
			// The 12 characters from offset 52 are the exported slice that carries the grouping
			// fields of this week.
			Assert.Equal("20      004X", line.Substring(52, 12));
			var copy = TestBase.NewBase();
			var import = new ImportModel(copy, path);
			Assert.True(import.LoadFile());
			foreach (var pair in import.Séjours) import.Store(pair.Value);
			Assert.Equal(4L, copy.ExecuteScalar("select CodeRetour from RHS"));
		}

		[Fact]
		public void ImportView_ShowsTheErrorOfAnImportThatFails()
		{
			Xwt.Application.Initialize();
			// The file chosen is gone when the import starts.
			var view = new Views.ImportView(new ImportModel(TestBase.NewBase(), TestBase.TempPath("parti.txt")));
			var flags = BindingFlags.NonPublic | BindingFlags.Instance;
			var worker = (BackgroundWorker)typeof(Views.ImportView).GetField("worker", flags).GetValue(view);
			var labels = (Xwt.Label[])typeof(Views.ImportView).GetField("labels", flags).GetValue(view);

			// The worker runs on another thread. The loop below runs pending GTK events so that
			// work handed to the GTK loop can update labels[1], and it stops after 10 seconds so
			// that a stalled worker fails the assert and does not hang.
			worker.RunWorkerAsync();

			var end = DateTime.Now.AddSeconds(10);
			while (labels[1].Text == "Chargement du fichier..." && DateTime.Now < end)
			{
				while (Gtk.Application.EventsPending()) Gtk.Application.RunIteration();
				Thread.Sleep(20);
			}
			Assert.Contains("parti.txt", labels[1].Text);
		}

		[Fact]
		public void LoadFile_RefusesAFileThatIsNotRhs()
		{
			var path = TestBase.TempPath("notes.txt");
			File.WriteAllText(path, "ceci n'est pas un fichier RHS\n");

			Assert.False(new ImportModel(TestBase.NewBase(), path).LoadFile());
		}

		[Fact]
		public void Summary_ShowsZonesLevelsAndTypesOfTheImportFilter()
		{
			var model = new MainModel(TestBase.SampleBase());

			model.LoadStat();

			// The filter made by the import covers the whole base, so the base and filter counts
			// match: 5 stays and 9 weeks.
			Assert.Equal(new[] { 5, 9, 5, 9 }, new[] { model.BaseNbSejour, model.BaseNbRhs, model.FiltreNbSejour, model.FiltreNombreRhs });
			Assert.Equal(new DateTime(2024, 3, 10), model.BasePremierRhs);
			Assert.Equal(new DateTime(2024, 3, 22), model.FiltreDernierRhs);
			Assert.Equal(new[] { 4, 10420, 0, 0 }, new[] { model.RecetteGmtDzf, model.RecetteTarifDzf, model.RecetteGmtDzh, model.RecetteGmtDzb });
			// Worked from the stays at 1056: 180 is stay 1004's tariff, and 10240 = 4200 + 5400 +
			// 640.
			Assert.Equal(new[] { 1, 180, 3, 10240, 0, 0 }, new[] { model.RecetteNbGmeZeroJour, model.RecetteTarifGmeZeroJour, model.RecetteNbGmeNiveau1, model.RecetteTarifGmeNiveau1, model.RecetteNbGmeNiveau2, model.RecetteTarifGmeNiveau2 });
			// 10420 = 4200 + 5400 + 180 + 640, the tariffs of the four stays that have a GMT.
			Assert.Equal(new[] { 1, 4, 10420 }, new[] { model.RecetteGmeSansGmtCorrespondant, model.RecetteTotalGmtFacture, model.RecetteTarifTotalGmt });

			var complete = model.GetTypeHospiStats(1);
			Assert.Equal(new[] { 2, 3, 9780, 2, 9600, 5, 31 }, new[] { complete.NbPatient, complete.NbSejour, complete.TarifSejour, complete.NbSejourFini, complete.TarifSejourFini, complete.NbRHS, complete.NbJour });
			// Hospitalisation type 3 has no sample stays, so its statistics are zeros.
			Assert.Equal(0, model.GetTypeHospiStats(3).NbPatient);
		}

		[Fact]
		public void Summary_KeepsApartTheStaysOfTwoEstablishmentsSharingANumber()
		{
			const int other = 987654321;
			var dao = TestBase.SampleBase();
			var copies = TestBase.SampleStays().Where(s => s.Numero == 1001 || s.Numero == 1003).ToArray();
			// Copies of 1001 and 1003 under another establishment, with the same stay numbers.
			foreach (var stay in copies) stay.FinessEtab = other;
			TestBase.Import(dao, "rhs_b.txt", copies);
			var model = new MainModel(dao);

			// The other establishment alone: its own stay 1001 is billed, not the first one's.
			Controller.InstanceFilter = new Filter(dao) { Finess = { other } };
			model.LoadStat();
			// Only the copy of 1001 has a GMT, billed at 4200 as in the first establishment.
			Assert.Equal(new[] { 2, 1, 4200, 1, 4200 }, new[] { model.FiltreNbSejour, model.RecetteTotalGmtFacture, model.RecetteTarifTotalGmt, model.RecetteNbGmeNiveau1, model.RecetteTarifGmeNiveau1 });

			// Both: seven stays, each stay 1001 in the flat zone with its own 19 days.
			Controller.InstanceFilter = new Filter(dao) { Finess = { TestBase.Finess, other } };
			model.LoadStat();
			// 7 = 5 + 2 stays, and 14620 = 10420 + 4200, the first establishment's flat-zone total
			// plus the copy of 1001.
			Assert.Equal(new[] { 7, 2, 5, 14620, 0 }, new[] { model.FiltreNbSejour, model.RecetteGmeSansGmtCorrespondant, model.RecetteGmtDzf, model.RecetteTarifDzf, model.RecetteGmtDzh });
			// The patient list counts each establishment's stay 1001 and 1003 too.
			var patients = model.GetPatient();
			// The sum of the stays per patient must reach all seven; joining on the stay number
			// alone would merge the two 1001s and the two 1003s.
			Assert.Equal(7, Enumerable.Range(0, patients.RowCount).Sum(row => (int)patients.GetValue(row, model.ColumnPatientNbSejour.Index)));
		}

		[Fact]
		public void Summary_OfStaysStillRunningHasNoExitPeriod()
		{
			var dao = TestBase.NewBase();
			// DateTime.MinValue as the exit date imports the stay as still running.
			TestBase.Import(dao, "en_cours.txt", TestBase.Stay(2001, Selvira.SSR.Sexe.Masculin, Selvira.SSR.TypeHospitalisation.Complète, DateTime.MinValue, TestBase.Week(10, "1111111", "0402A1")));
			var model = new MainModel(dao);

			model.LoadStat();

			Assert.Equal(1, model.FiltreNbSejour);
			// With only a running stay, the first-RHS dates come back as DateTime.MinValue, as
			// they do for an empty filter.
			Assert.Equal(DateTime.MinValue, model.BasePremierRhs);
			Assert.Equal(DateTime.MinValue, model.FiltrePremierRhs);
		}
	}
}
