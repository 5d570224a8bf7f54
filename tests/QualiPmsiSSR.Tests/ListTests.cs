/*
 * Drives the program's models over the five sample stays that TestBase.SampleBase imports, and
 * checks the stores they fill for the patient, stay and RHS lists and for the quality-control
 * questions. It also checks what SejourModel loads for a single stay, what SejourView shows as it
 * moves between RHS, and the text that Controller puts on the clipboard. Values are compared as
 * the lists format them, so the French culture set in the constructor matters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using QualiPmsiSSR.Models;
using Selvira.SSR;
using Xunit;
using Xwt;

namespace QualiPmsiSSR.Tests
{
	/// <summary>
	/// The patient, stay and RHS lists, the quality-control queries, the stay window's model and
	/// the copy for a spreadsheet.
	/// </summary>
	public class ListTests
	{
		// The program runs with LANG=fr_FR.UTF-8: its lists show dates as dd/MM/yyyy.
		public ListTests()
		{
			// xUnit builds a new instance for each test, so every test runs with dates as
			// 15/06/1950 and amounts as 200,00 €.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
		}

		static List<string> column(ListStore store, DataField field)
		{
			var values = new List<string>();
			// Convert.ToString lets integer, double and string columns be compared with plain
			// string arrays.
			for (int row = 0; row < store.RowCount; row++) values.Add(Convert.ToString(store.GetValue(row, field.Index)));
			return values;
		}

		[Fact]
		public void GetPatient_GroupsStaysByPostalCodeSexAndBirthDate()
		{
			var model = new MainModel(TestBase.SampleBase());

			// All five sample stays share a postal code and a birth date, so the patients split by
			// sex only. The men have stays 1002 and 1003, and the women have 1001, 1004 and 1005.
			var store = model.GetPatient();

			Assert.Equal(new[] { "♂", "♀" }, column(store, model.ColumnPatientSexe));
			Assert.Equal(new[] { "HC + HP jour", "HC + HP jour" }, column(store, model.ColumnPatientTypeHospi));
			Assert.Equal(new[] { "2", "3" }, column(store, model.ColumnPatientNbSejour));
			// Someone born on 15 June 1950 is 73 when the stays begin on 4 March 2024.
			Assert.Equal(new[] { "73", "73" }, column(store, model.ColumnPatientAge));
			Assert.Equal(new[] { "15/06/1950", "15/06/1950" }, column(store, model.ColumnPatientDateNaiss));
			Assert.Equal("75012", store.GetValue(0, model.ColumnPatientCodePostal.Index));
			Assert.Equal(false, store.GetValue(0, model.ColumnPatientProjetTherap.Index));
		}

		[Fact]
		public void GetSejours_ListsTheStaysOfTheCurrentFilter()
		{
			var model = new MainModel(TestBase.SampleBase());

			var store = model.GetSejours();

			// The order of the rows is not fixed, so the numbers are sorted before they are
			// compared.
			Assert.Equal(new[] { "1001", "1002", "1003", "1004", "1005" }, column(store, model.ColumnSejourNum).OrderBy(n => n));
			var row = column(store, model.ColumnSejourNum).IndexOf("1001");
			// For stay 1001, 7 + 7 + 5 days fall in the flat zone at 4200. The GMT is shown as
			// text, and the end date is Monday + 18 days.
			Assert.Equal(new object[] { 5001, "0801A1", "1102", 3, 19, 4200.0, "HC", "22/03/2024" },
				new[] { model.ColumnSejourNumAdmin, model.ColumnSejourGME, model.ColumnSejourGMT, model.ColumnSejourNbRHS, model.ColumnSejourNbJour, model.ColumnSejourPrix, model.ColumnSejourType, (DataField)model.ColumnSejourDateFin }.Select(f => store.GetValue(row, f.Index)));
		}

		[Fact]
		public void GetRHS_AppliesEveryFilledCriterionTogether()
		{
			var model = new MainModel(TestBase.SampleBase());
			// WhereFactory builds one criterion, and joining two with " and " makes a row meet
			// both.
			var both = model.WhereFactory("11", MainModel.FieldSearch.Semaine) + " and " + model.WhereFactory("0801A1", MainModel.FieldSearch.GME);

			// The five stays hold 3 + 1 + 2 + 1 + 2 = 9 RHS.
			Assert.Equal(9, model.GetRHS().RowCount);
			var store = model.GetRHS(both);
			// Of the week-11 RHS, stay 1003 is ungrouped and stay 1005 is grouped as 0801H1, so
			// only stay 1001 matches.
			Assert.Equal(new[] { "1001" }, column(store, model.ColumnRhsNumSejour));
			Assert.Equal("Autres thérapies physiques", store.GetValue(0, model.ColumnRhsLibelleFPP.Index));
			// Week 10 of stay 1003 has no exit date, so TestBase.Week leaves its exit mode unset
			// and nothing matches.
			Assert.Equal(0, model.GetRHS(model.WhereFactory("8", MainModel.FieldSearch.ModeSortie) + " and " + model.WhereFactory("10", MainModel.FieldSearch.Semaine) + " and " + model.WhereFactory("1003", MainModel.FieldSearch.Numero)).RowCount);
		}

		[Fact]
		public void QualityControl_RunsAQuestionUnderTheCurrentFilter()
		{
			var model = new QualityControlModel(TestBase.SampleBase());

			// The question is found by the end of its title. Only stay 1003 was imported without a
			// GME.
			var store = model.ExecQuery(model.FindQueryEndWith("Séjours sans GMT"));

			Assert.Equal("N° séjour", model.ColumnNames[1]);
			Assert.Equal(new[] { "1003" }, column(store, model.Columns[1]));
			Assert.Equal("", model.FindQueryEndWith("Séjours"));
		}

		[Fact]
		public void SejourModel_LoadsTheWeeksActsAndGmtOfAStay()
		{
			var dao = TestBase.SampleBase();

			// The three stays cover a grouped stay, an ungrouped one and one in a palliative bed.
			var model = new SejourModel(dao, TestBase.Finess, 1001);
			var ungrouped = new SejourModel(dao, TestBase.Finess, 1003).Séjour;
			var palliative = new SejourModel(dao, TestBase.Finess, 1002);

			Assert.Equal(new[] { 10, 11, 12 }, model.Séjour.RHS.Select(r => r.Semaine));
			Assert.Equal(TypeHospitalisation.Complète, model.Séjour.TypeHospi);
			Assert.Equal(Sexe.Féminin, model.Séjour.Sexe);
			Assert.Equal(19, model.Séjour.NbJoursPresent());
			Assert.Equal(new[] { "I10" }, model.Séjour.RHS[2].Diagnostics);
			Assert.Equal(57, model.Séjour.RHS[2].ActesCSARR[0].Ponderation());
			Assert.Equal("DKRP001", model.Séjour.RHS[2].ActesCCAM[0].Code);
			Assert.Equal(1102, model.Séjour.RHS[2].Groupage.GMT);
			// These are the GMT's zone bounds and flat tariff, the same numbers used in the
			// library's tariff test.
			var gmt = model.GetInfosGMT(model.GMT);
			Assert.Equal(new object[] { 1102, "Fractures du membre inférieur, niveau 1", 10, 30, 4200.0 }, new object[] { gmt.Code, gmt.Libellé, gmt.DébutZoneForfaitaire, gmt.FinZoneForfaitaire, gmt.TarifZoneForfaitaire });
			Assert.Equal("Autres thérapies physiques", model.Cim10["Z501"]);
			Assert.Null(ungrouped.RHS[0].Groupage);
			Assert.True(palliative.Séjour.RHS[0].LitSoinPalliatif);
			// GME 2301A1 has two GMT: the stay window shows the one its RHS is billed.
			gmt = palliative.GetInfosGMT(palliative.Séjour.RHS[0].Groupage.GMT);
			Assert.Equal(new object[] { 1302, "Soins palliatifs en lit identifié, niveau 1", 5400.0 }, new object[] { gmt.Code, gmt.Libellé, gmt.TarifZoneForfaitaire });
			Assert.Equal("Hospitalisation partielle de jour", new SejourModel(dao, TestBase.Finess, 1005).GetTypeHospitalisation());
			// A CCAM act stored without documentation extension.
			dao.Execute("update ActeCCAM set ExtDoc=''");
			// An empty ExtDoc in the base is read back as a space.
			Assert.Equal(' ', new SejourModel(dao, TestBase.Finess, 1001).Séjour.RHS[0].ActesCCAM[0].ExtDoc);
		}

		[Fact]
		public void SejourView_ShowsTheReturnCodeAndGmtOfEachRhsItMovesTo()
		{
			// Xwt has to be initialised before the view builds its widgets.
			Application.Initialize();
			var dao = TestBase.NewBase();
			var failed = TestBase.Week(10, "1100000", null);
			// A grouping that carries only return code 4 gives a week with no GME or GMT.
			failed.Groupage = new Groupage(4);
			TestBase.Import(dao, "rhs_d.txt", TestBase.Stay(3003, Sexe.Féminin, TypeHospitalisation.PartielleJour, TestBase.Monday.AddDays(8),
				failed, TestBase.Week(11, "0110000", "0801H1", TestBase.Monday.AddDays(8))));
			var view = new Views.SejourView(new SejourModel(dao, TestBase.Finess, 3003));
			// The view keeps its labels private, so they are read through reflection. Indexes 11,
			// 4 and 13 hold the return code, the GMT label and the flat tariff.
			var labels = (Label[])typeof(Views.SejourView).GetField("labels", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view);
			Func<string[]> shown = () => new[] { labels[11].Text, labels[4].Text, labels[13].Text };

			view.SelectRHS(2024, 10);
			Assert.Equal(new[] { "Code retour: 4 - Morbidité principale absente ou incorrecte", "", "" }, shown());
			view.SelectRHS(2024, 11);
			Assert.Equal(new[] { "", "Fractures du membre inférieur, hospitalisation partielle", "Tarif zone forfaitaire :  200,00 €" }, shown());
			// Going back to week 10 must clear the GMT labels that week 11 filled.
			view.SelectRHS(2024, 10);
			Assert.Equal(new[] { "Code retour: 4 - Morbidité principale absente ou incorrecte", "", "" }, shown());
		}

		[Fact]
		public void CopyToClipboard_PutsTabSeparatedRowsUnderTheColumnNames()
		{
			// The clipboard is reached through GTK, which needs Xwt to be initialised first.
			Xwt.Application.Initialize();
			var name = new DataField<string>();
			var flag = new DataField<bool>();
			var store = new ListStore(name, flag);
			int row = store.AddRow();
			store.SetValue(row, name, "1001");
			store.SetValue(row, flag, false);
			row = store.AddRow();
			store.SetValue(row, name, "1002");
			store.SetValue(row, flag, true);

			Controller.CopyToClipboard(new[] { "N° séjour", "Projet" }, store);

			var text = Gtk.Clipboard.Get(Gdk.Atom.Intern("CLIPBOARD", false)).WaitForText();
			// Every cell ends with a tab, including the last one. False is written as nothing and
			// true as "oui".
			Assert.Equal("N° séjour\tProjet\t" + Environment.NewLine + "1001\t\t" + Environment.NewLine + "1002\toui\t" + Environment.NewLine, text);
		}
	}
}
