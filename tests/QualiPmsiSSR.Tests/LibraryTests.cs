/*
 * Checks the Selvira.SSR rules the import relies on: tariffs by zone, palliative GMT choice,
 * writing and reading back RHS lines, merging stays, scores, age and ISO weeks. Stays are built in
 * memory, either by stayOfDays or by the TestBase helpers, and no base is opened.
 */
using System;
using Selvira.SSR;
using Xunit;

namespace QualiPmsiSSR.Tests
{
	/// <summary>
	/// The rules of the Selvira.SSR library that the import rests on.
	/// </summary>
	public class LibraryTests
	{
		/// <summary>
		/// Adds one RHS per started week and marks the first Math.Min(days, 7) days present, all
		/// with the same exit mode. For example, 19 days gives weeks with 7, 7 and 5 days present,
		/// and 0 days gives a stay with no RHS.
		/// </summary>
		static Séjour stayOfDays(int days, char exitMode = '8')
		{
			var stay = new Séjour();
			for (; days > 0; days -= 7)
			{
				var rhs = new RHS { ModeSortie = exitMode };
				for (int i = 0; i < Math.Min(days, 7); i++) rhs.Presences[i] = true;
				stay.RHS.Add(rhs);
			}
			return stay;
		}

		[Theory]
		[InlineData(19, '8', 4200)]          // flat zone
		[InlineData(1, '8', 1100)]           // one day
		[InlineData(3, '8', 1100 + 2 * 140)] // low zone
		[InlineData(35, '8', 4200 + 5 * 120)] // high zone
		[InlineData(3, '9', 4200)]           // death never pays below the flat tariff
		public void CalculTarifHospiComplète_FollowsTheZones(int days, char exitMode, double tarif)
		{
			var stay = stayOfDays(days, exitMode);

			// The expected values show how the arguments are used. With 1 day the tariff is 1100,
			// 3 days give 1100 + 2 × 140, 19 days fall between 10 and 30 and give 4200, and 35
			// days give 4200 + (35 − 30) × 120.
			stay.CalculTarifHospiComplète(10, 30, 1100, 4200, 140, 120);

			Assert.Equal(tarif, stay.Tarif);
		}

		[Fact]
		public void CalculTarifHospiPartielle_AddsADailyTariffWeekByWeek()
		{
			var stay = stayOfDays(9);

			// The two calls add to the same stay.Tarif. 9 days make weeks with 7 and 2 days
			// present, so the total is 1120 + 400 = 1520.
			stay.CalculTarifHospiPartielle(stay.RHS[0], 160, 200);
			stay.CalculTarifHospiPartielle(stay.RHS[1], 0, 200);

			Assert.Equal(7 * 160 + 2 * 200, stay.Tarif);
		}

		[Fact]
		public void SetGMTsoinPalliatif_TakesTheHigherGmtForAPalliativeBed()
		{
			var bed = new RHS { LitSoinPalliatif = true };
			var other = new RHS();

			// The same arguments give the second GMT only when LitSoinPalliatif is set.
			bed.SetGMTsoinPalliatif(1301, 1302);
			other.SetGMTsoinPalliatif(1301, 1302);

			Assert.Equal(1302, bed.Groupage.GMT);
			Assert.Equal(1301, other.Groupage.GMT);
		}

		[Theory]
		[InlineData(2024, "0801A1", "          M1A", "M0A")]
		[InlineData(2024, null, "", "M0A")]
		[InlineData(2016, "0801A2", "          M19", "M09")]
		[InlineData(2016, null, "", "M09")]
		public void ToString_WritesTheLineThatSéjourReadsBack(int year, string gme, string prefix, string format)
		{
			// Week 10 with Monday to Friday present and an exit on Friday; the year set next
			// chooses the line layout.
			var week = TestBase.Week(10, "1111100", gme, TestBase.Monday.AddDays(4));
			week.Annee = year;
			week.LitSoinPalliatif = true;
			var stay = TestBase.Stay(1001, Sexe.Féminin, TypeHospitalisation.PartielleJour, TestBase.Monday.AddDays(4), week);
			stay.DateInterChir = new DateTime(2024, 2, 1);
			stay.ProjetTherapeutique = true;

			// Writes the line and parses it back, so the writer and the Séjour reader are tested
			// against each other.
			var line = week.ToString(stay);
			var read = new Séjour(line);

			// Grouped weeks put a 13-character block before the FINESS, and ungrouped ones start
			// with the FINESS itself.
			Assert.StartsWith(prefix + "123456789" + format, line);
			// The expected values come from TestBase.Stay: NumAdmin is 1001 + 4000, and the birth
			// date and postal code are fixed there.
			Assert.Equal(new object[] { 123456789, 1001, 5001, TestBase.Monday, TestBase.Monday.AddDays(4), new DateTime(1950, 6, 15), Sexe.Féminin, 75012, TypeHospitalisation.PartielleJour, stay.DateInterChir, true },
				new object[] { read.FinessEtab, read.Numero, read.NumAdmin, read.DateDebut, read.DateFin, read.DateNaissance, read.Sexe, read.CodePostal, read.TypeHospi, read.DateInterChir, read.ProjetTherapeutique });
			var rhs = read.RHS[0];
			// Writing the parsed RHS again must give the same line, character for character.
			Assert.Equal(line, rhs.ToString(read));
			Assert.Equal(gme, rhs.Groupage == null ? null : rhs.Groupage.GME);
			Assert.Equal("1111100", rhs.PresencesToString());
			// The six dependencies set by TestBase.Week, in this order: dressing 2, moving 3,
			// eating 1, continence 1, behaviour 1, relation 2.
			Assert.Equal("231112", rhs.DependancesToString());
			Assert.Equal(new[] { "I10" }, rhs.Diagnostics);
			Assert.Equal("ALM+050", rhs.ActesCSARR[0].Code);
			Assert.Equal("HW", rhs.ActesCSARR[0].ModulateurLieu);
			Assert.Equal("DKRP001", rhs.ActesCCAM[0].Code);
			// Only the M0A layout carries the palliative bed.
			Assert.Equal(format == "M0A", rhs.LitSoinPalliatif);
		}

		[Fact]
		public void Fusionner_WidensTheDatesAndJoinsTheWeeks()
		{
			var first = new Séjour(TestBase.Week(10, "1111111", null).ToString(TestBase.Stay(1001, Sexe.Féminin, TypeHospitalisation.Complète, DateTime.MinValue)));
			var later = TestBase.Stay(1001, Sexe.Féminin, TypeHospitalisation.Complète, TestBase.Monday.AddDays(10));
			// The later stay starts a week earlier and ends later, so the merge has to take the
			// earlier start and the later end.
			later.DateDebut = TestBase.Monday.AddDays(-7);
			later.RHS.Add(new RHS());

			first.Fusionner(later);

			Assert.Equal(TestBase.Monday.AddDays(-7), first.DateDebut);
			Assert.Equal(TestBase.Monday.AddDays(10), first.DateFin);
			Assert.Equal(2, first.RHS.Count);
		}

		[Fact]
		public void Scores_AddDependenciesAndWeightedActsPerDayPresent()
		{
			var rhs = TestBase.Week(10, "1111000", null);
			rhs.ActesCSARR.Add(new ActeCSARR { Code = "ALR+146", ModulateurLieu = "LJ" });
			rhs.ActesCSARR.Add(new ActeCSARR { Code = "ZZR+028", ModulateurLieu = "QM" });
			var stay = TestBase.Stay(1001, Sexe.Féminin, TypeHospitalisation.Complète, DateTime.MinValue, rhs);

			// The physical score is 2 + 3 + 1 + 1 = 7, and the cognitive score on the next line is
			// behaviour 1 + relation 2 = 3.
			Assert.Equal(7, rhs.ScorePhysique());
			Assert.Equal(3, rhs.ScoreCognitif());
			// ALM+050 at HW 57, ALR+146 at LJ 19, ZZR+028 at QM 15, DKRP001 12, over 4 days.
			Assert.Equal((57 + 19 + 15 + 12) / 4, rhs.ScoreRR());
			// A stay with a single RHS gets that RHS's score: 103 / 4, which is 25 in integer
			// division.
			Assert.Equal(rhs.ScoreRR(), stay.ScoreRR());
			// Without a location modulator, ALM+050 weighs 37 instead of 57.
			Assert.Equal(37, new ActeCSARR { Code = "ALM+050", ModulateurLieu = "" }.Ponderation());
		}

		[Fact]
		public void AgePatient_IsOneLessBeforeTheBirthday()
		{
			var stay = new Séjour { DateNaissance = new DateTime(1950, 6, 15), DateDebut = new DateTime(2020, 3, 1) };

			// 2020 − 1950 = 70, less one because the stay starts before 15 June.
			Assert.Equal(69, stay.AgePatient());
			stay.DateDebut = new DateTime(2020, 6, 15);
			Assert.Equal(70, stay.AgePatient());
		}

		[Fact]
		public void Weeks_FollowIso8601()
		{
			// In 2024, week 1 starts on 1 January, a Monday. Week 1 of 2026 starts in December
			// 2025, 3 January 2021 still belongs to week 53 of 2020, and 29 December 2025 is in
			// week 1.
			Assert.Equal(new DateTime(2024, 1, 1), Date.FirstDayOfWeek(2024, 1));
			Assert.Equal(new DateTime(2025, 12, 29), Date.FirstDayOfWeek(2026, 1));
			Assert.Equal(10, Date.WeekNumber(new DateTime(2024, 3, 10)));
			Assert.Equal(53, Date.WeekNumber(new DateTime(2021, 1, 3)));
			Assert.Equal(1, Date.WeekNumber(new DateTime(2025, 12, 29)));
		}
	}
}
