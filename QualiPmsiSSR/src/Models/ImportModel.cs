/*
 * Reads a text file of stays into memory and then writes each stay, its RHS rows, diagnostics and
 * acts to the database. LoadFile parses non-blank lines into Séjour objects keyed by stay number
 * and merges lines that share a number. StoreFilter records the import and publishes the filter;
 * Store computes GMT codes and tariffs from lookups and then inserts or updates the rows. Every
 * statement lives in a fixed slot of preparedStatements, is prepared on first use and is reused by
 * later calls. The timestamp taken in the constructor, filter.Imports[0], serves as both the
 * Import row key and the link stored for each RHS.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data.Common;
using Selvira.SSR;

namespace QualiPmsiSSR.Models
{
    public class ImportModel
    {
		/// <summary>
		/// Counts non-blank lines parsed successfully, including lines merged into an existing
		/// stay, so it can exceed Séjours.Count.
		/// </summary>
		public int LinesRead = 0;
		public readonly string Filepath;
		DataAccess dao;
		readonly Filter filter;
		/// <summary>
		/// Slots: 0/1 stay insert/update, 2/3 RHS insert/update, 4 diagnostic, 5 CCAM act, 6 CSARR
		/// act, 7-9 deletes, 10 RHS ID lookup, 11 import link.
		/// </summary>
		readonly DbCommand[] preparedStatements = new DbCommand[12];
		/// <summary>
		/// Keyed by Numero; a later line with the same number is folded into the first object by
		/// Fusionner.
		/// </summary>
		public Dictionary<int, Séjour> Séjours = new Dictionary<int, Séjour>();

		public ImportModel(DataAccess dao, string path)
		{
			this.dao = dao;
			Filepath = path;
			filter = new Filter(dao);
			filter.Name = Path.GetFileNameWithoutExtension(Filepath);
			// This is the first and only timestamp added here; StoreFilter and Store both read it
			// as Imports[0].
			filter.Imports.Add(DataAccess.DateToUnixTimestamp(DateTime.Now));
		}

		/// <summary>
		/// Returns false at the first line whose parsing or merging throws; stays read before that
		/// line stay in Séjours and are counted in LinesRead. An error while opening the file is
		/// not caught.
		/// </summary>
		public bool LoadFile()
		{
			var sr = new StreamReader(Filepath);
			while (!sr.EndOfStream)
			{
				var line = sr.ReadLine();
				if (!string.IsNullOrWhiteSpace(line))
				{
					try
					{
						var sej = new Séjour(line);
						// After the merge, the new object is dropped and only the stored one keeps
						// the data.
						if (Séjours.ContainsKey(sej.Numero)) Séjours[sej.Numero].Fusionner(sej);
						else Séjours.Add(sej.Numero, sej);
						LinesRead++;
					}
					catch (Exception)
					{
						sr.Close();
						return false;
					}
				}
			}
			sr.Close();
			return true;
		}

		/// <summary>
		/// Inserts the Import row with the timestamp, the file name without its directory and the
		/// file size in bytes. It then saves the filter and makes it the current one, which
		/// QualityControlModel.ExecQuery substitutes into its queries.
		/// </summary>
		public void StoreFilter()
		{
			dao.Execute("insert into Import(Timestamp,Fichier,Taille) values (?,?,?)", filter.Imports[0], Path.GetFileName(Filepath), new FileInfo(Filepath).Length);
			filter.Save();
			Controller.InstanceFilter = filter;
		}

		/// <summary>
		/// Works in two passes. It first fills each RHS's GMT and, for partial stays, that RHS's
		/// tariff. It then computes the tariff of a complete stay, and only then saves, so the
		/// Tarif column holds the computed value.
		/// </summary>
		public void Store(Séjour séjour)
		{
			foreach (var rhs in séjour.RHS)
			{
				// An ungrouped RHS is stored with an empty GME and GMT 0, so it gets no tariff.
				if (rhs.Groupage == null) rhs.Groupage = new Groupage { GME = "" };
				var reader = dao.ExecuteReader("select Code from {0}.{1} where GME=?", rhs.Groupage.GME);
				//on simule une List d'int comme SetGMTsoinPalliatif prend 2 params
				var listGmt = new List<int>();
				while (reader.Read()) listGmt.Add(reader.GetInt32(0)); 
				reader.Close();

				// Exactly one code is taken as the GMT; two codes are passed to
				// SetGMTsoinPalliatif to choose between them. With zero or more than two codes,
				// the GMT is left as it was, for example 0 for an ungrouped RHS.
				if (listGmt.Count == 1) rhs.Groupage.GMT = listGmt[0];
				else if (listGmt.Count == 2) rhs.SetGMTsoinPalliatif(listGmt[0], listGmt[1]);
				
				if (séjour.TypeHospi != TypeHospitalisation.Complète) //hospitalisation complète gérée autrepart
				{
					// Each RHS of a partial stay is priced from its own GMT's TZB and TZF; if no
					// row matches, that RHS gets no tariff.
					reader = dao.ExecuteReader("select TZB,TZF from {0}.{1} where Code=?", rhs.Groupage.GMT);
					if (reader.Read()) séjour.CalculTarifHospiPartielle(rhs, reader.GetDouble(0), reader.GetDouble(1));
					reader.Close();
				}
			}

			if (séjour.TypeHospi == TypeHospitalisation.Complète) //calcul tarif hospitalisation complète
			{
				// A complete stay is priced once, from the GMT of its first RHS only, reading two
				// integers and then four doubles.
				var reader = dao.ExecuteReader("select DZF,FZF,TZB,TZF,SZB,SZH from {0}.{1} where Code=?", séjour.RHS[0].Groupage.GMT);
				if (reader.Read()) séjour.CalculTarifHospiComplète(reader.GetInt32(0), reader.GetInt32(1), reader.GetDouble(2),
				                                                   reader.GetDouble(3), reader.GetDouble(4), reader.GetDouble(5));
				reader.Close();
			}

			insertOrUpdateSéjour(séjour, filter.Imports[0]);
		}

		/// <summary>
		/// Any exception from the insert is treated as the stay already existing, and the row is
		/// updated by FINESS and Numero instead. In either case, each RHS is stored afterwards.
		/// </summary>
		void insertOrUpdateSéjour(Séjour séjour, int importTime = 0)
		{
			//les PreparedStatement sont réutilisés 
			if (preparedStatements[0] == null)
			{
				//insertStat
				preparedStatements[0] = dao.Prepare(
					"insert into Sejour(FINESS,Numero,NumAdmin,GME,GMT,DateDebut,DateFin,DateNaissance,Sexe,CodePostal,TypeHospi,DateInterChir,ProjetTherapeutique,Tarif) values (?,?,?,?,?,?,?,?,?,?,?,?,?,?)");
				//updateStat
				preparedStatements[1] = dao.Prepare(
					"update Sejour set NumAdmin=?,GME=?,GMT=?,DateDebut=?,DateFin=?,DateNaissance=?,Sexe=?,CodePostal=?,TypeHospi=?,DateInterChir=?,ProjetTherapeutique=?,Tarif=? where FINESS=? and Numero=?");
			}

			preparedStatements[0].Parameters[0].Value = séjour.FinessEtab;
			preparedStatements[0].Parameters[1].Value = séjour.Numero;
			preparedStatements[0].Parameters[2].Value = séjour.NumAdmin;
			preparedStatements[0].Parameters[3].Value = séjour.RHS[0].Groupage.GME;
			preparedStatements[0].Parameters[4].Value = séjour.RHS[0].Groupage.GMT;
			preparedStatements[0].Parameters[5].Value = DataAccess.DateToInteger(séjour.DateDebut);
			preparedStatements[0].Parameters[6].Value = DataAccess.DateToInteger(séjour.DateFin);
			preparedStatements[0].Parameters[7].Value = DataAccess.DateToInteger(séjour.DateNaissance);
			// Sexe is stored as 1 for Masculin and 2 for anything else.
			preparedStatements[0].Parameters[8].Value = séjour.Sexe == Sexe.Masculin ? 1 : 2;
			preparedStatements[0].Parameters[9].Value = séjour.CodePostal;
			preparedStatements[0].Parameters[10].Value = séjour.TypeHospi;
			preparedStatements[0].Parameters[11].Value = DataAccess.DateToInteger(séjour.DateInterChir);
			// Stored as 1 for true and 2 for false.
			preparedStatements[0].Parameters[12].Value = séjour.ProjetTherapeutique ? 1 : 2;
			preparedStatements[0].Parameters[13].Value = séjour.Tarif;

			try
			{
				preparedStatements[0].ExecuteNonQuery();
			}
			catch (Exception)
			{
				//séjour existe déjà
				preparedStatements[1].Parameters[0].Value = séjour.NumAdmin;
				preparedStatements[1].Parameters[1].Value = séjour.RHS[0].Groupage.GME;
				preparedStatements[1].Parameters[2].Value = séjour.RHS[0].Groupage.GMT;
				preparedStatements[1].Parameters[3].Value = DataAccess.DateToInteger(séjour.DateDebut);
				preparedStatements[1].Parameters[4].Value = DataAccess.DateToInteger(séjour.DateFin);
				preparedStatements[1].Parameters[5].Value = DataAccess.DateToInteger(séjour.DateNaissance);
				preparedStatements[1].Parameters[6].Value = séjour.Sexe == Sexe.Masculin ? 1 : 2;
				preparedStatements[1].Parameters[7].Value = séjour.CodePostal;
				preparedStatements[1].Parameters[8].Value = séjour.TypeHospi;
				preparedStatements[1].Parameters[9].Value = DataAccess.DateToInteger(séjour.DateInterChir);
				preparedStatements[1].Parameters[10].Value = séjour.ProjetTherapeutique ? 1 : 2;
				preparedStatements[1].Parameters[11].Value = séjour.Tarif;
				// The key values are bound last, in the order of the WHERE clause.
				preparedStatements[1].Parameters[12].Value = séjour.FinessEtab;
				preparedStatements[1].Parameters[13].Value = séjour.Numero;
				preparedStatements[1].ExecuteNonQuery();
			}

			foreach (var rhs in séjour.RHS) insertOrUpdateRHS(séjour.FinessEtab, séjour.Numero, rhs, importTime);
		}

		/// <summary>
		/// An RHS is identified by FINESS, stay number, week, year and the presences string parsed
		/// as an integer; int.Parse throws if that string is not numeric. A failed insert becomes
		/// an update, followed by removal of the old diagnostics and acts.
		/// </summary>
		void insertOrUpdateRHS(int finessEtab, int numSejour, RHS rhs, int importTime = 0) 
		{
			if (preparedStatements[2] == null)
			{
				//insertRHS
				preparedStatements[2] = dao.Prepare("insert into RHS(FINESS,NumSejour,Semaine,Annee,GME,GMT,CodeRetour,DateEntree,ModeEntree,Provenance,DateSortie,ModeSortie,Destination,Presences,UM,Autorisation,FPP,MMP,AE,Dependances,LISP,NbJourPresent) values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)");
				//updateRHS
				preparedStatements[3] = dao.Prepare("update RHS set UM=?,Autorisation=?,DateEntree=?,ModeEntree=?,Provenance=?,DateSortie=?,ModeSortie=?,Destination=?,GME=?,GMT=?,CodeRetour=?,NbJourPresent=?,FPP=?,MMP=?,AE=?,Dependances=?,LISP=? where FINESS=? and NumSejour=? and Semaine=? and Annee=? and Presences=?");
			}
			preparedStatements[2].Parameters[0].Value = finessEtab;
			preparedStatements[2].Parameters[1].Value = numSejour;
			preparedStatements[2].Parameters[2].Value = rhs.Semaine;
			preparedStatements[2].Parameters[3].Value = rhs.Annee;
			preparedStatements[2].Parameters[4].Value = rhs.Groupage.GME;
			preparedStatements[2].Parameters[5].Value = rhs.Groupage.GMT;
			preparedStatements[2].Parameters[6].Value = rhs.Groupage.CodeRetour;
			preparedStatements[2].Parameters[7].Value = DataAccess.DateToInteger(rhs.DateEntree);
			preparedStatements[2].Parameters[8].Value = rhs.ModeEntree.ToString();
			preparedStatements[2].Parameters[9].Value = rhs.Provenance.ToString();
			preparedStatements[2].Parameters[10].Value = DataAccess.DateToInteger(rhs.DateSortie);
			preparedStatements[2].Parameters[11].Value = rhs.ModeSortie.ToString();
			preparedStatements[2].Parameters[12].Value = rhs.Destination.ToString();
			preparedStatements[2].Parameters[13].Value = int.Parse(rhs.PresencesToString());
			preparedStatements[2].Parameters[14].Value = rhs.UM;
			preparedStatements[2].Parameters[15].Value = rhs.Autorisation;
			preparedStatements[2].Parameters[16].Value = rhs.FPP;
			preparedStatements[2].Parameters[17].Value = rhs.MMP;
			preparedStatements[2].Parameters[18].Value = rhs.AE;
			preparedStatements[2].Parameters[19].Value = int.Parse(rhs.DependancesToString());
			// LISP is stored as 8 for a palliative-care bed and 0 otherwise.
			preparedStatements[2].Parameters[20].Value = rhs.LitSoinPalliatif ? 8 : 0;
			// Days present are the weekday count plus the weekend count.
			preparedStatements[2].Parameters[21].Value = rhs.NbJoursPresentSemaine() + rhs.NbJoursPresentWeekend();

			try
			{
				preparedStatements[2].ExecuteNonQuery();
			}
			catch (Exception)
			{
				preparedStatements[3].Parameters[0].Value = rhs.UM;
				preparedStatements[3].Parameters[1].Value = rhs.Autorisation;
				preparedStatements[3].Parameters[2].Value = DataAccess.DateToInteger(rhs.DateEntree);
				preparedStatements[3].Parameters[3].Value = rhs.ModeEntree.ToString();
				preparedStatements[3].Parameters[4].Value = rhs.Provenance.ToString();
				preparedStatements[3].Parameters[5].Value = DataAccess.DateToInteger(rhs.DateSortie);
				preparedStatements[3].Parameters[6].Value = rhs.ModeSortie.ToString();
				preparedStatements[3].Parameters[7].Value = rhs.Destination.ToString();
				preparedStatements[3].Parameters[8].Value = rhs.Groupage.GME;
				preparedStatements[3].Parameters[9].Value = rhs.Groupage.GMT;
				preparedStatements[3].Parameters[10].Value = rhs.Groupage.CodeRetour;
				preparedStatements[3].Parameters[11].Value = rhs.NbJoursPresentSemaine() + rhs.NbJoursPresentWeekend();
				preparedStatements[3].Parameters[12].Value = rhs.FPP;
				preparedStatements[3].Parameters[13].Value = rhs.MMP;
				preparedStatements[3].Parameters[14].Value = rhs.AE;
				preparedStatements[3].Parameters[15].Value = int.Parse(rhs.DependancesToString());
				preparedStatements[3].Parameters[16].Value = rhs.LitSoinPalliatif ? 8 : 0;
				preparedStatements[3].Parameters[17].Value = finessEtab;
				preparedStatements[3].Parameters[18].Value = numSejour;
				preparedStatements[3].Parameters[19].Value = rhs.Semaine;
				preparedStatements[3].Parameters[20].Value = rhs.Annee;
				preparedStatements[3].Parameters[21].Value = int.Parse(rhs.PresencesToString());
				preparedStatements[3].ExecuteNonQuery();

				// Clearing the old diagnostics and acts here lets the loops below re-insert the
				// file's lists instead of adding to them.
				deleteDiagActe(finessEtab, numSejour, rhs.Semaine, rhs.Annee, int.Parse(rhs.PresencesToString()));
			}

			// The ID is looked up after either branch, because neither the insert nor the update
			// returns it.
			var id = selectRHS_ID(finessEtab, numSejour, rhs.Semaine, rhs.Annee, int.Parse(rhs.PresencesToString()));
			// An importTime of 0 skips the link; Store always passes the constructor's timestamp.
			if (importTime > 0) insertImportRHS(id, importTime);
			foreach (var diag in rhs.Diagnostics) insertDiagnostic(id, diag);
			foreach (var acte in rhs.ActesCCAM) insertActeCCAM(id, acte);
			foreach (var acte in rhs.ActesCSARR) insertActeCSARR(id, acte);
		}

		void insertDiagnostic(int id, string code)
		{
			//insertDiag
			if (preparedStatements[4] == null)
				preparedStatements[4] = dao.Prepare("insert into Diagnostic(RHS_ID,Code) values (?,?)");
			preparedStatements[4].Parameters[0].Value = id;
			preparedStatements[4].Parameters[1].Value = code;
			preparedStatements[4].ExecuteNonQuery();
		}

		void insertActeCCAM(int id, ActeCCAM acte)
		{
			//insertActeCCAM
			if (preparedStatements[5] == null)
				preparedStatements[5] = dao.Prepare("insert into ActeCCAM(RHS_ID,DateRealisation,Code,Phase,Activite,ExtDoc,NbRealisation) values (?,?,?,?,?,?,?)");
			preparedStatements[5].Parameters[0].Value = id;
			preparedStatements[5].Parameters[1].Value = DataAccess.DateToInteger(acte.DateRealisation);
			preparedStatements[5].Parameters[2].Value = acte.Code;
			preparedStatements[5].Parameters[3].Value = acte.Phase;
			preparedStatements[5].Parameters[4].Value = acte.Activite;
			preparedStatements[5].Parameters[5].Value = acte.ExtDoc.ToString();
			preparedStatements[5].Parameters[6].Value = acte.NbRealisation;
			preparedStatements[5].ExecuteNonQuery();
		}

		void insertActeCSARR(int id, ActeCSARR acte)
		{
			//insertActeCSARR
			if (preparedStatements[6] == null)
				preparedStatements[6] = dao.Prepare("insert into ActeCSARR(RHS_ID,Code,Appareillage,ModulateurLieu,ModulateurPatient1,ModulateurPatient2,Intervenant,NbRealisation,DateRealisation,NbPatient,NbIntervenant,ExtDoc) values (?,?,?,?,?,?,?,?,?,?,?,?)");
			
			preparedStatements[6].Parameters[0].Value = id;
			preparedStatements[6].Parameters[1].Value = acte.Code;
			preparedStatements[6].Parameters[2].Value = acte.Appareillage;
			preparedStatements[6].Parameters[3].Value = acte.ModulateurLieu;
			preparedStatements[6].Parameters[4].Value = acte.ModulateurPatient1;
			preparedStatements[6].Parameters[5].Value = acte.ModulateurPatient2;
			preparedStatements[6].Parameters[6].Value = acte.Intervenant;
			preparedStatements[6].Parameters[7].Value = acte.NbRealisation;
			preparedStatements[6].Parameters[8].Value = DataAccess.DateToInteger(acte.DateRealisation);
			preparedStatements[6].Parameters[9].Value = acte.NbPatient;
			preparedStatements[6].Parameters[10].Value = acte.NbIntervenant;
			preparedStatements[6].Parameters[11].Value = acte.ExtDoc;
			preparedStatements[6].ExecuteNonQuery();
		}

		/// <summary>
		/// Resolves the RHS ID first, then deletes its Diagnostic, ActeCCAM and ActeCSARR rows with
		/// that one ID.
		/// </summary>
		void deleteDiagActe(int finessEtab, int numSejour, int semaine, int annee, int presence)
		{
			// The three delete statements are prepared together, so slots 8 and 9 are set whenever
			// slot 7 is.
			if (preparedStatements[7] == null)
			{
				//deleteDiag
				preparedStatements[7] = dao.Prepare("delete from Diagnostic where RHS_ID=?");
				//deleteActeCCAM
				preparedStatements[8] = dao.Prepare("delete from ActeCCAM where RHS_ID=?");
				//deleteActeCSARR
				preparedStatements[9] = dao.Prepare("delete from ActeCSARR where RHS_ID=?");
			}
			var id = selectRHS_ID(finessEtab, numSejour, semaine, annee, presence);
			preparedStatements[7].Parameters[0].Value = id;
			preparedStatements[7].ExecuteNonQuery();
			preparedStatements[8].Parameters[0].Value = id;
			preparedStatements[8].ExecuteNonQuery();
			preparedStatements[9].Parameters[0].Value = id;
			preparedStatements[9].ExecuteNonQuery();
		}

		int selectRHS_ID(int finessEtab, int numSejour, int semaine, int annee, int presence)
		{
			if (preparedStatements[10] == null)
				//selectRHS_ID
				preparedStatements[10] = dao.Prepare("select ID from RHS where FINESS=? and NumSejour=? and Semaine=? and Annee=? and Presences=?");
			preparedStatements[10].Parameters[0].Value = finessEtab;
			preparedStatements[10].Parameters[1].Value = numSejour;
			preparedStatements[10].Parameters[2].Value = semaine;
			preparedStatements[10].Parameters[3].Value = annee;
			preparedStatements[10].Parameters[4].Value = presence;
			// When no row matches, ExecuteScalar gives null, and Convert.ToInt32 turns null into
			// 0.
			return Convert.ToInt32(preparedStatements[10].ExecuteScalar());
		}

		/// <summary>
		/// Links an RHS row to the import whose timestamp is importTime.
		/// </summary>
		void insertImportRHS(int id, int importTime)
		{
			//insertImportRHS
			if (preparedStatements[11] == null)
				preparedStatements[11] = dao.Prepare("insert into ImportRHS(Import,RHS_ID) values (?,?)");
			preparedStatements[11].Parameters[0].Value = importTime;
			preparedStatements[11].Parameters[1].Value = id;
			preparedStatements[11].ExecuteNonQuery();
		}
    }
}
