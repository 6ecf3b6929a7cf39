/*
 * Gives tests a way to reach the test PostgreSQL database and a working directory of their own.
 * Settings come from environment variables with fallbacks, every Exec and Count opens and disposes
 * its own connection, and Reset clears the public schema before a test creates its tables.
 */
using System;
using System.IO;
using Npgsql;
using Xunit;

namespace Implantation.Tests
{
    /// <summary>
    /// The test database, found through the PG* settings that .ci/run exports. Tests that use it
    /// share one collection, so they run one at a time.
    /// </summary>
    static class Base
    {
        public static string Host { get { return Setting("PGHOST", "localhost"); } }
        /// <summary>
        /// Kept as text because AffichageResultat.AddSQL takes the port as a string. Open converts
        /// it, so a non-numeric PGPORT throws there.
        /// </summary>
        public static string Port { get { return Setting("PGPORT", "5432"); } }
        public static string Name { get { return Setting("PGDATABASE", "implantation_test"); } }
        public static string User { get { return Setting("PGUSER", "implantation"); } }
        public static string Password { get { return Setting("PGPASSWORD", ""); } }

        static string Setting(string Variable, string Default)
        {
            return Environment.GetEnvironmentVariable(Variable) ?? Default;
        }

        public static NpgsqlConnection Open()
        {
            NpgsqlConnectionStringBuilder Parametres = new NpgsqlConnectionStringBuilder();
            Parametres.Host = Host;
            Parametres.Port = Convert.ToInt32(Port);
            Parametres.Database = Name;
            Parametres.Username = User;
            Parametres.Password = Password;
            NpgsqlConnection Connexion = new NpgsqlConnection(Parametres.ConnectionString);
            Connexion.Open();
            return Connexion;
        }

        /// <summary>
        /// Empties the public schema, then runs Sql.
        /// </summary>
        public static void Reset(string Sql)
        {
            // CASCADE also drops the tables, views and indexes left by an earlier test. The whole
            // text is sent to the server as one command.
            Exec("DROP SCHEMA public CASCADE; CREATE SCHEMA public; " + Sql);
        }

        public static void Exec(string Sql)
        {
            using (NpgsqlConnection Connexion = Open())
            using (NpgsqlCommand Commande = new NpgsqlCommand(Sql, Connexion))
                Commande.ExecuteNonQuery();
        }

        public static long Count(string Sql)
        {
            // Sql completes the FROM clause, so a caller may pass a table name or a table followed
            // by a WHERE clause. count(*) comes back as a 64-bit integer, hence the cast to long.
            using (NpgsqlConnection Connexion = Open())
            using (NpgsqlCommand Commande = new NpgsqlCommand("SELECT count(*) FROM " + Sql, Connexion))
                return (long)Commande.ExecuteScalar();
        }

        /// <summary>
        /// A new empty folder, made the working directory.
        /// </summary>
        public static string WorkIn()
        {
            // A random name gives each test an empty folder, so no implantation.sql or
            // implantation.reprise from an earlier test is found there. The working directory is
            // shared by the whole process.
            string Dossier = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Dossier);
            Environment.CurrentDirectory = Dossier;
            return Dossier;
        }
    }

    [CollectionDefinition("Base", DisableParallelization = true)]
    public class BaseCollection
    {
    }
}
