using System;
using System.IO;
using System.Linq;
using QualiPmsiSSR.Models;
using Selvira.SSR;
using Xunit;

namespace QualiPmsiSSR.Tests
{
	/// <summary>
	/// Work bases and RHS files built the way the program builds and reads them.
	/// </summary>
	static class TestBase
	{
		public const int Finess = 123456789;
		public static readonly DateTime Monday = new DateTime(2024, 3, 4);

		/// <summary>
		/// A path in a folder of its own under the system's temporary folder.
		/// </summary>
		public static string TempPath(string name)
		{
			var folder = Path.Combine(Path.GetTempPath(), "qssr-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, name);
		}

		/// <summary>
		/// A new base, as the welcome window creates it (private scale).
		/// </summary>
		public static DataAccess NewBase()
		{
			var path = TempPath("base" + Controller.FILE_EXTENSION);
			Assert.True(Controller.CreateDatabase(path));
			return new DataAccess(path);
		}

		/// <summary>
		/// Writes the stays' lines into a file and imports it as ImportView drives ImportModel.
		/// </summary>
		public static ImportModel Import(DataAccess dao, string fileName, params Séjour[] stays)
		{
			var path = TempPath(fileName);
			File.WriteAllLines(path, stays.SelectMany(s => s.RHS.Select(r => r.ToString(s))));
			var model = new ImportModel(dao, path);
			Assert.True(model.LoadFile());
			foreach (var pair in model.Séjours) model.Store(pair.Value);
			model.StoreFilter();
			return model;
		}

		public static RHS Week(int week, string presences, string gme, DateTime exit = default(DateTime))
		{
			var rhs = new RHS
			{
				Annee = 2024, Semaine = week, DateEntree = Monday, ModeEntree = '8', DateSortie = exit,
				UM = "1001", Autorisation = "51A", FPP = "Z501", MMP = "S7200", AE = "",
				DependanceHabillage = 2, DependanceDeplacement = 3, DependanceAlimentation = 1,
				DependanceContinence = 1, DependanceComportement = 1, DependanceRelation = 2
			};
			if (exit != default(DateTime)) rhs.ModeSortie = '8';
			for (int i = 0; i < 7; i++) rhs.Presences[i] = presences[i] == '1';
			if (gme != null) rhs.Groupage = new Groupage(gme, "S7200");
			rhs.Diagnostics.Add("I10");
			rhs.ActesCSARR.Add(new ActeCSARR { Code = "ALM+050", Appareillage = "", ModulateurLieu = "HW", ModulateurPatient1 = "", ModulateurPatient2 = "", Intervenant = 22, NbRealisation = 3, DateRealisation = Monday, NbPatient = 1, NbIntervenant = 1, ExtDoc = "" });
			rhs.ActesCCAM.Add(new ActeCCAM { Code = "DKRP001", Activite = 1, ExtDoc = ' ', NbRealisation = 1, DateRealisation = Monday });
			return rhs;
		}

		public static Séjour Stay(int numero, Sexe sexe, TypeHospitalisation type, DateTime end, params RHS[] weeks)
		{
			var stay = new Séjour
			{
				FinessEtab = Finess, Numero = numero, NumAdmin = numero + 4000, DateDebut = Monday, DateFin = end,
				DateNaissance = new DateTime(1950, 6, 15), Sexe = sexe, CodePostal = 75012, TypeHospi = type
			};
			stay.RHS.AddRange(weeks);
			return stay;
		}

		/// <summary>
		/// Five stays: full hospitalisation in the flat zone, palliative bed, ungrouped partial,
		/// still running without tariff zones, grouped partial.
		/// </summary>
		public static Séjour[] SampleStays()
		{
			var palliative = Week(10, "1111111", "2301A1", Monday.AddDays(6));
			palliative.LitSoinPalliatif = true;
			return new[]
			{
				Stay(1001, Sexe.Féminin, TypeHospitalisation.Complète, Monday.AddDays(18),
					Week(10, "1111111", "0801A1"), Week(11, "1111111", "0801A1"), Week(12, "1111100", "0801A1", Monday.AddDays(18))),
				Stay(1002, Sexe.Masculin, TypeHospitalisation.Complète, Monday.AddDays(6), palliative),
				Stay(1003, Sexe.Masculin, TypeHospitalisation.PartielleJour, Monday.AddDays(11),
					Week(10, "1010100", null), Week(11, "1010000", null, Monday.AddDays(9))),
				Stay(1004, Sexe.Féminin, TypeHospitalisation.Complète, DateTime.MinValue, Week(10, "0011111", "0503A0")),
				Stay(1005, Sexe.Féminin, TypeHospitalisation.PartielleJour, Monday.AddDays(8),
					Week(10, "1100000", "0801H1"), Week(11, "0110000", "0801H1", Monday.AddDays(8)))
			};
		}

		/// <summary>
		/// A new base holding the sample stays, their import filter being the current one.
		/// </summary>
		public static DataAccess SampleBase()
		{
			var dao = NewBase();
			Import(dao, "rhs_a.txt", SampleStays());
			return dao;
		}
	}
}
