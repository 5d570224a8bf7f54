/*
 * Wraps one SQLite connection to a work base. When the file does not exist, it creates the file
 * and its tables from Tables.sql. It attaches the reference base QualiPMSI.db from the program's
 * database folder under the alias QualiPMSI. Every query method first runs string.Format on the
 * SQL, with the alias as {0} and the tariff table name read from the Option table as {1}. It then
 * binds the given values in order to the positional '?' markers. Static helpers check whether a
 * file is a base of a supported version, read named queries from a text file, and convert between
 * yyyymmdd integers, dates and Unix seconds.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Selvira.SSR;

namespace QualiPmsiSSR
{
    public class DataAccess
    {
        /// <summary>
        /// Name of the tariff table, read from the Option row with key "Tarif" and substituted for
        /// {1} in every query.
        /// </summary>
        public string TableGMT;
        public readonly string Database;

        /// <summary>
        /// Highest version accepted by IsQualiPmsiDatabase, and the value written into new bases.
        /// </summary>
        public const int VERSION = 2;
        public const string FOLDER = "database";

        /// <summary>
        /// Alias of the attached reference base, substituted for {0}. It is null until the attach
        /// in the constructor has run.
        /// </summary>
        private string referenceDatabase;

        DbConnection connection;

        /// <summary>
        /// The order matters: the attach sets referenceDatabase before any formatted query, and the
        /// Option lookup for TableGMT runs while TableGMT is still null. That lookup needs a
        /// "Tarif" row in Option; without one, ExecuteScalar returns null, ToString throws and the
        /// constructor fails.
        /// </summary>
        public DataAccess(string path)
        {
            // get a connection on the database, create it if needed
            if (File.Exists(path))
            {
                // connect
                connection = new SQLiteConnection("Data Source='" + path + "';Journal Mode=OFF;Synchronous=OFF");
                connection.Open();
            }
            else
            {
                // create empty
                SQLiteConnection.CreateFile(path);

                // connect
                connection = new SQLiteConnection("Data Source='" + path + "';Journal Mode=OFF;Synchronous=OFF");
                connection.Open();

                // and create tables
                createTables();
            }

            // attacher la base QualiPMSI
            var cmd = connection.CreateCommand();
            cmd.CommandText = "attach ? as QualiPMSI";
            var attachPath = cmd.CreateParameter();
            // The reference base always comes from the program folder, whatever folder the work
            // base is in.
            attachPath.Value = Path.Combine(Program.Directory, FOLDER, "QualiPMSI.db");
            cmd.Parameters.Add(attachPath);
            cmd.ExecuteNonQuery();
            referenceDatabase = "QualiPMSI";

            // set final nom base
            Database = Path.GetFileName(path);

            // load GMT
            TableGMT = ExecuteScalar("select Valeur from Option where Cle=?", "Tarif").ToString();
        }

        /// <summary>
        /// Tables.sql is split on a line starting with GO in any letter case, and on a semicolon
        /// followed by a line break; the separators themselves are removed. Empty pieces are
        /// dropped, and each remaining piece runs as one statement. The Version row is inserted
        /// last so that a new base passes IsQualiPmsiDatabase.
        /// </summary>
        void createTables()
        {
            // load the SQL file
            string[] queries = File.ReadAllText(Path.Combine(Program.Directory, FOLDER, "Tables.sql")).Split(new string[] { "\nGO", "\ngo", "\nGo", "\ngO", ";\n", ";\r" }, StringSplitOptions.RemoveEmptyEntries);

            // add all tables
            var cmd = connection.CreateCommand();
            foreach (var query in queries)
            {
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();
            }

            // add version
            cmd.CommandText = "insert into Option (Cle,Valeur) VALUES ('Version','" + VERSION + "')";
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns true only when the file exists, opens as SQLite and has an Option "Version"
        /// value from 1 to VERSION. A missing Version row gives null, which Convert.ToInt32 turns
        /// into 0, so the result is false. A missing Option table, or a file that is not a
        /// database, throws and also yields false.
        /// </summary>
        public static bool IsQualiPmsiDatabase(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    //  connexion à la base de données
                    using (DbConnection con = new SQLiteConnection("Data Source='" + path + "';Journal Mode=OFF;Synchronous=OFF"))
                    {
                        con.Open();

                        var cmd = con.CreateCommand();
                        cmd.CommandText = "select Valeur from Option where Cle='Version'";
                        int version = Convert.ToInt32(cmd.ExecuteScalar());

                        // Check version
                        con.Close();
                        if (version > 0 && version <= DataAccess.VERSION) return true;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return false;
        }


        #region faire les requete

        /// <summary>
        /// As in ExecuteReader and Execute, literal braces in sql must be doubled because of
        /// string.Format. For example, "select * from {0}.T" becomes "select * from QualiPMSI.T".
        /// </summary>
        public object ExecuteScalar(string sql, params object[] parameters)
        {
            // execute stream
            DbCommand cmd = connection.CreateCommand();
            cmd.CommandText = string.Format(sql, referenceDatabase, TableGMT);
            foreach (var value in parameters)
            {
                var p = cmd.CreateParameter();
                p.Value = value;
                cmd.Parameters.Add(p);
            }
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// The returned reader is not disposed here, so closing it is left to the caller.
        /// </summary>
        public DbDataReader ExecuteReader(string sql, params object[] parameters)
        {
            // execute stream
            DbCommand cmd = connection.CreateCommand();
            cmd.CommandText = string.Format(sql, referenceDatabase, TableGMT);
            foreach (var value in parameters)
            {
                var p = cmd.CreateParameter();
                p.Value = value;
                cmd.Parameters.Add(p);
            }
            return cmd.ExecuteReader();
        }

        public int Execute(string sql, params object[] parameters)
        {
            // Returns the affected row count reported by ExecuteNonQuery.
            DbCommand cmd = connection.CreateCommand();
            cmd.CommandText = string.Format(sql, referenceDatabase, TableGMT);
            foreach (var value in parameters)
            {
                var p = cmd.CreateParameter();
                p.Value = value;
                cmd.Parameters.Add(p);
            }
            return cmd.ExecuteNonQuery();
        }

        public DbCommand Prepare(string sql)
        {
            // One empty parameter is added for each '?' character in the raw sql, even one inside
            // quoted text. Callers set Parameters[i].Value by position before each run of the
            // prepared command.
            DbCommand cmd = connection.CreateCommand();
            
            cmd.CommandText = string.Format(sql, referenceDatabase, TableGMT);

            // count parameters
            foreach (var c in sql) if (c == '?') cmd.Parameters.Add(cmd.CreateParameter());

            // prepare the command
            cmd.Prepare();

            return cmd;
        }

        #endregion

        public static Dictionary<string, string> GetQueries(string filepath)
        {
            // In the file, each line starting with "--" names the query that follows, and the next
            // non-blank lines are joined with a space after each. So "-- Total", "select count(*)"
            // and "from T" give key "Total" with "select count(*) from T ". Lines before the first
            // name, or after a name that trims to empty, are skipped. A repeated name makes
            // Dictionary.Add throw.
            Dictionary<string, string> queries = new Dictionary<string, string>();

            var f = new StreamReader(filepath);
            string line = f.ReadLine();
            string key = "";

            while (line != null)
            {
                if (line.StartsWith("--"))
                {
                    key = line.Substring(2).Trim();
                    queries.Add(key, "");
                }
                else if (!string.IsNullOrWhiteSpace(line) && key != "")
                {
                    queries[key] += line + " ";
                }

                line = f.ReadLine();
            }

            f.Close();
            return queries;
        }

        public static DateTime DateFromInteger(int yyyymmdd)
        {
            // Out-of-range values clamp: anything below 10000101, including the 0 that
            // DateToInteger gives for MinValue, returns MinValue, and anything above 99991231
            // returns MaxValue. Otherwise the digits split into year (first four), month (next
            // two) and day (last two). An impossible month or day makes the DateTime constructor
            // throw.
            if (yyyymmdd < 10000101) return DateTime.MinValue;
            if (yyyymmdd > 99991231) return DateTime.MaxValue;
            var strDate = yyyymmdd.ToString();
            return new DateTime(Int32.Parse(strDate.Substring(0, 4)), Int32.Parse(strDate.Substring(4, 2)), Int32.Parse(strDate.Substring(6, 2)));
        }

        public static string DateStringFromInteger(int yyyymmdd)
        {
            // Formats as dd/mm/yyyy from the same digit positions, or returns empty outside the
            // range. The digits are not checked as a real date.
            if (yyyymmdd < 10000101 || yyyymmdd > 99991231) return "";
            var strDate = yyyymmdd.ToString();
            return strDate.Substring(6, 2) + "/" + strDate.Substring(4, 2) + "/" + strDate.Substring(0, 4);
        }

        public static int DateToInteger(DateTime date)
        {
            // MinValue maps to 0 so that an unset date round-trips through DateFromInteger.
            if (date == DateTime.MinValue) return 0;
            return date.Year * 10000 + date.Month * 100 + date.Day;
        }

        public static int DateToUnixTimestamp(DateTime date)
        {
            // Seconds since the Unix epoch, with the fraction cut off by the int cast. The date's
            // Kind is not taken into account.
            return (int)(date.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }

        public static DateTime DateFromUnixTimestamp(int timestamp)
        {
            return (new DateTime(1970, 1, 1)).AddSeconds(timestamp);
        }
    }
}
