/*
 * Tests of filters over a sample base with two imports. The first holds the sample stays of
 * TestBase.Finess; the constructor adds a second, from OtherFiness, with two stays still running.
 * Each test runs a filter's condition as SQL through the stays helper, or drives MainModel,
 * FilterModel, FilterView or ExportModel. Controller.InstanceFilter is static, and several tests
 * replace or reload it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using QualiPmsiSSR.Models;
using Selvira.SSR;
using Xunit;

namespace QualiPmsiSSR.Tests
{
	/// <summary>
	/// Filters as the filter dialog and the filter menu drive them, and the export of the stays of
	/// the current filter.
	/// </summary>
	public class FilterTests
	{
		/// <summary>
		/// An establishment number unlike TestBase.Finess; only the two running stays of the second
		/// import carry it.
		/// </summary>
		const int OtherFiness = 987654321;
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own fresh sample base
		/// and its own second import.
		/// </summary>
		readonly DataAccess dao = TestBase.SampleBase();
		readonly int importA, importB;

		/// <summary>
		/// Two imports from two establishments: the sample stays, then two stays still running.
		/// </summary>
		public FilterTests()
		{
			// Read before the second import; after it, Imports[0] gives the new import, as importB
			// shows.
			importA = Controller.InstanceFilter.Imports[0];
			var running = new[] { TestBase.Stay(2001, Sexe.Masculin, TypeHospitalisation.Complète, DateTime.MinValue, TestBase.Week(14, "1111111", "0402A1")),
				TestBase.Stay(2002, Sexe.Féminin, TypeHospitalisation.Complète, DateTime.MinValue, TestBase.Week(14, "1111111", "0801A2")) };
			foreach (var stay in running)
			{
				stay.FinessEtab = OtherFiness;
				// Entry on 1 April 2024 lets the entry-date case at 901 pick out these two stays
				// alone. The DateTime.MinValue passed to Stay gives no exit date, so both stays
				// are still running.
				stay.DateDebut = stay.RHS[0].DateEntree = new DateTime(2024, 4, 1);
			}
			// An import is known by the second it starts in.
			var second = DateTime.Now.Second;
			while (DateTime.Now.Second == second) Thread.Sleep(20);
			TestBase.Import(dao, "rhs_b.txt", running);
			importB = Controller.InstanceFilter.Imports[0];
		}

		List<int> stays(Filter filter)
		{
			var numbers = new List<int>();
			// Filter.ToString gives the WHERE condition. The join on both FINESS and stay number
			// keeps apart equal numbers from two establishments. The join gives one row per week,
			// so distinct is needed for a stay to appear only once.
			var reader = dao.ExecuteReader("select distinct Numero from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour where " + filter + " order by Numero");
			while (reader.Read()) numbers.Add(reader.GetInt32(0));
			return numbers;
		}

		[Fact]
		public void ToString_GivesTheConditionOfEachCriterion()
		{
			// 1004, begun before the period, is still running.
			var filter = new Filter(dao) { DatePresent1 = new DateTime(2024, 3, 11), DatePresent2 = new DateTime(2024, 3, 12) };
			Assert.Equal(new[] { 1001, 1003, 1004, 1005 }, stays(filter));

			filter = new Filter(dao) { DateEntree1 = new DateTime(2024, 4, 1), DateEntree2 = new DateTime(2024, 4, 7) };
			Assert.Equal(new[] { 2001, 2002 }, stays(filter));

			filter = new Filter(dao) { DateSortie1 = new DateTime(2024, 3, 1), DateSortie2 = new DateTime(2024, 3, 12) };
			Assert.Equal(new[] { 1002, 1005 }, stays(filter));

			filter = new Filter(dao) { Imports = { importB } };
			Assert.Equal(new[] { 2001, 2002 }, stays(filter));

			// Criteria are combined with AND: adding the sample establishment changes nothing,
			// because 1002 and 1005 both belong to it.
			filter = new Filter(dao) { Finess = { TestBase.Finess }, DateSortie1 = new DateTime(2024, 3, 1), DateSortie2 = new DateTime(2024, 3, 12) };
			Assert.Equal(new[] { 1002, 1005 }, stays(filter));
		}

		[Fact]
		public void FinessFilter_RunsTheQueriesJoiningStaysAndWeeks()
		{
			var filter = new Filter(dao) { Name = "Etablissement", Finess = { OtherFiness } };
			// MainModel is made after the save, and its figures come out as those of the two
			// OtherFiness stays, so the saved filter is the one LoadStat reads.
			new FilterModel(dao, filter).SaveFilter();
			var model = new MainModel(dao);

			model.LoadStat();

			Assert.Equal(2, model.GetSejours().RowCount);
			Assert.Equal(2, model.FiltreNbSejour);
			Assert.Equal(2, model.GetTypeHospiStats(1).NbSejour);
			Assert.Equal(1, model.RecetteNbGmeNiveau2);

			// The summary of another filter shows its own GME levels only.
			Controller.InstanceFilter.Load("rhs_a");
			model.LoadStat();
			Assert.Equal(0, model.RecetteNbGmeNiveau2);

			// A filter that matches nothing shows zeros, not the figures of the previous one.
			Controller.InstanceFilter = new Filter(dao) { Finess = { OtherFiness }, Imports = { importA } };
			model.LoadStat();
			Assert.Equal(new[] { 0, 0, 0, 0, 0, 0 }, new[] { model.FiltreNombreRhs, model.FiltreNbSejour, model.RecetteGmtDzf, model.RecetteNbGmeNiveau1, model.RecetteGmeSansGmtCorrespondant, model.RecetteTotalGmtFacture });
			Assert.Equal(new[] { DateTime.MinValue, DateTime.MinValue }, new[] { model.FiltrePremierRhs, model.FiltreDernierRhs });

			// A filter without any condition, as on a base that has none yet, keeps every stay.
			Controller.InstanceFilter = new Filter(dao);
			// Seven is the five sample stays plus the two running ones.
			Assert.Equal(7, model.GetSejours().RowCount);
		}

		[Fact]
		public void FilterView_TicksTheFilterListsAndReadsTheTicksBack()
		{
			Xwt.Application.Initialize();
			var current = new Filter(dao) { Finess = { OtherFiness, TestBase.Finess } };
			// The model gets a clone, so ticks read back into model.Filter must not reach current,
			// as checked at 967.
			var model = new FilterModel(dao, current.Clone());
			var view = new Views.FilterView(model);
			// checkList is private, so reflection fetches it; selecting its rows switches the
			// criterion that the dialog shows.
			var criteria = (Xwt.ListBox)typeof(Views.FilterView).GetField("checkList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
			// Rows are found by their code column, so the test does not depend on the order of the
			// lists.
			int finessRow = Enumerable.Range(0, model.Finess.RowCount).Single(r => (int)model.Finess.GetValue(r, model.FinessCodeField.Index) == OtherFiness);
			int importRow = Enumerable.Range(0, model.Imports.RowCount).Single(r => (int)model.Imports.GetValue(r, model.ImportsCodeField.Index) == importA);
			Assert.Equal(true, model.Finess.GetValue(finessRow, model.FinessCheckField.Index));

			// As the editable tick boxes of the dialog write into the lists, then another
			// criterion is shown and the establishments again.
			criteria.SelectRow(4);
			model.Imports.SetValue(importRow, model.ImportsCheckField.Index, true);
			model.Finess.SetValue(finessRow, model.FinessCheckField.Index, false);
			criteria.SelectRow(3);
			// Leaving a criterion and coming back must read the edited ticks into the filter and
			// must not tick the list again from the filter's old values. With the OtherFiness tick
			// cleared, only TestBase.Finess remains at 966.
			criteria.SelectRow(4);

			Assert.Equal(false, model.Finess.GetValue(finessRow, model.FinessCheckField.Index));
			Assert.Equal(new[] { importA }, model.Filter.Imports);
			Assert.Equal(new[] { TestBase.Finess }, model.Filter.Finess);
			Assert.Empty(current.Imports);
		}

		[Fact]
		public void Load_ShowsTheChosenFilterAlone()
		{
			var filter = Controller.InstanceFilter;
			Assert.Equal("rhs_b", filter.Name);

			filter.Load("rhs_a");

			Assert.Equal(new[] { importA }, filter.Imports);
			Assert.Equal(new[] { 1001, 1002, 1003, 1004, 1005 }, stays(filter));
			// Load also stores the filter's name under the Option key Filtre, the same key that
			// the import sets.
			Assert.Equal("rhs_a", dao.ExecuteScalar("select Valeur from Option where Cle='Filtre'"));
		}

		[Fact]
		public void DeleteMe_SwitchesToAnotherFilterButKeepsTheLast()
		{
			var filter = Controller.InstanceFilter;

			filter.DeleteMe();
			// After DeleteMe removes rhs_b, loading an empty name falls back to the remaining
			// filter, rhs_a.
			filter.Load(string.Empty);

			Assert.Equal("rhs_a", filter.Name);
			Assert.Empty(filter.GetOtherFilters());
			// rhs_a is now the last filter; the one row left at 994 shows that deleting it is
			// refused.
			filter.DeleteMe();
			Assert.Equal(1L, dao.ExecuteScalar("select count(*) from Filtre"));
		}

		[Fact]
		public void Export_WritesTheWeeksOfTheFilterStaysThatImportReadsBack()
		{
			Controller.InstanceFilter.Load("rhs_a");
			var path = TestBase.TempPath("export.txt");
			var model = new ExportModel(dao, path);

			using (var writer = new StreamWriter(path))
			{
				// Each entry gives Write an establishment and a stay number, in the same argument
				// order as the call at 1090.
				foreach (var stay in model.Séjours) model.Write(writer, stay.Key, stay.Value);
			}

			var lines = File.ReadAllLines(path);
			var sample = TestBase.SampleStays().SelectMany(s => s.RHS.Select(r => r.ToString(s)));
			// Both sides are sorted, so only the set of lines counts and not the order of export.
			Assert.Equal(sample.OrderBy(l => l), lines.OrderBy(l => l));
			Assert.Equal(new[] { 1001, 1002, 1003, 1004, 1005 }, lines.Select(l => new Séjour(l).Numero).Distinct());
			var copy = TestBase.NewBase();
			var import = new ImportModel(copy, path);
			Assert.True(import.LoadFile());
			foreach (var pair in import.Séjours) import.Store(pair.Value);
			// Re-importing the export into an empty base must give the same number, GME, GMT and
			// tariff for each stay.
			Assert.Equal(dao.ExecuteScalar("select group_concat(Numero||GME||GMT||Tarif) from Sejour where FINESS=" + TestBase.Finess),
				copy.ExecuteScalar("select group_concat(Numero||GME||GMT||Tarif) from Sejour"));
		}
	}
}
