/*
 * Tests creating a work base and opening it through Controller, which checks the file kind and the
 * stored version. The assembly attribute below turns off parallel tests for every class in the
 * assembly, because Controller.InstanceFilter is shared and one test here changes
 * Environment.CurrentDirectory.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QualiPmsiSSR.Tests
{
	/// <summary>
	/// Création et ouverture d'une base de travail, comme depuis la fenêtre d'accueil.
	/// </summary>
	public class BaseTests
	{
		[Fact]
		public void CreateDatabase_AddsExtensionTablesAndOptionRows()
		{
			var name = TestBase.TempPath("nouvelle");

			Assert.True(Controller.CreateDatabase(name));

			Assert.True(DataAccess.IsQualiPmsiDatabase(name + ".qssr"));
			var dao = new DataAccess(name + ".qssr");
			Assert.Equal("GMT_OQN", dao.TableGMT);
			Assert.Equal("", dao.ExecuteScalar("select Valeur from Option where Cle='Filtre'"));
			// The nine names are the tables a new base must hold; the count is a long because
			// SQLite's count(*) comes back as Int64.
			Assert.Equal(9L, dao.ExecuteScalar("select count(*) from sqlite_master where type='table' and name in ('Option','Filtre','Import','ImportRHS','Sejour','RHS','Diagnostic','ActeCSARR','ActeCCAM')"));
		}

		[Fact]
		public void OpenDatabase_RefusesOtherFilesAndNewerVersions()
		{
			var text = TestBase.TempPath("texte.qssr");
			File.WriteAllText(text, "ceci n'est pas une base");
			Assert.False(Controller.OpenDatabase(text));

			var name = TestBase.TempPath("version") + Controller.FILE_EXTENSION;
			Assert.True(Controller.CreateDatabase(name));
			Assert.True(Controller.OpenDatabase(name));
			// Opened from the shell, the program runs in another folder than its own.
			var folder = Environment.CurrentDirectory;
			Environment.CurrentDirectory = Path.GetDirectoryName(TestBase.TempPath("ailleurs"));
			try { Assert.True(Controller.OpenDatabase(name)); }
			finally { Environment.CurrentDirectory = folder; }
			// Writing a version one above DataAccess.VERSION stands for a base made by a newer
			// program, which OpenDatabase must refuse.
			new DataAccess(name).Execute("update Option set Valeur=? where Cle='Version'", DataAccess.VERSION + 1);
			Assert.False(Controller.OpenDatabase(name));
		}
	}
}
