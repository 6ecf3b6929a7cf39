/*
 * Runs AffichageResultat against the shared test database. Each test empties the schema, moves
 * into a fresh working directory, writes implantation.sql there, and then checks both the printed
 * text and the table counts. The file's middle statement spans two lines, which tests that
 * statements are split only at lines ending with a semicolon.
 */
using System;
using System.IO;
using ConsolImplantation;
using Xunit;

namespace Implantation.Tests
{
    [Collection("Base")]
    public class AffichageResultatTests
    {
        const string Fichier = "insert into journal values (1);\n"
            + "insert into suite\n  values (2);\n"
            + "insert into journal values (3);\n";

        /// <summary>
        /// Registers one base per password, all with the same Reprise flag, and returns what Run
        /// prints. Console.Out is restored in finally even if Run throws.
        /// </summary>
        static string Run(bool Reprise, params string[] PassWords)
        {
            AffichageResultat Affichage = new AffichageResultat();
            foreach (string PassWord in PassWords)
                Affichage.AddSQL(Base.Host, Base.Name, Base.User, PassWord, Base.Port, Reprise);
            TextWriter Console0 = Console.Out;
            StringWriter Ecran = new StringWriter();
            Console.SetOut(Ecran);
            try
            {
                Affichage.Run();
            }
            finally
            {
                Console.SetOut(Console0);
            }
            return Ecran.ToString();
        }

        [Fact]
        public void Run_AppliesTheFileStatementByStatement()
        {
            Base.Reset("CREATE TABLE journal (n int); CREATE TABLE suite (n int);");
            Base.WorkIn();
            File.WriteAllText("implantation.sql", Fichier);

            string Ecran = Run(false, Base.Password);

            Assert.Equal(2, Base.Count("journal"));
            Assert.Equal(1, Base.Count("suite WHERE n = 2"));
            Assert.Contains("3 instructions", Ecran);
            Assert.Contains("ESC", Ecran);
        }

        [Fact]
        public void Run_StopsAtTheFailingStatement_AndResumesOnlyTheSameFile()
        {
            Base.Reset("CREATE TABLE journal (n int);");
            Base.WorkIn();
            File.WriteAllText("implantation.sql", Fichier);

            // Without the suite table the second statement fails, so only statement one is done.
            // The resume file records that count of 1 next to the file's MD5.
            Assert.Contains("instruction n° 2", Run(true, Base.Password));
            Assert.Equal(1, Base.Count("journal"));

            // The cause fixed, a resume runs only the statements not done.
            Base.Exec("CREATE TABLE suite (n int)");
            Run(true, Base.Password);
            Assert.Equal(2, Base.Count("journal"));
            Assert.Equal(1, Base.Count("suite"));

            // Without Reprise the file starts over.
            Run(false, Base.Password);
            Assert.Equal(4, Base.Count("journal"));

            // A changed file is not resumed, even though the last run went to its end.
            File.AppendAllText("implantation.sql", "insert into journal values (4);\n");
            Run(true, Base.Password);
            // The appended line changes the MD5, so all four statements run again: journal goes
            // from 4 to 7 through statements 1, 3 and 4, and suite goes from 2 to 3.
            Assert.Equal(7, Base.Count("journal"));
            Assert.Equal(3, Base.Count("suite"));
        }

        [Fact]
        public void Run_ShowsFailures_AndGoesOnWithTheNextBase()
        {
            Base.Reset("CREATE TABLE journal (n int); CREATE TABLE suite (n int);");
            Base.WorkIn();

            string Ecran = Run(false, Base.Password);
            Assert.Contains("implantation.sql introuvable", Ecran);

            File.WriteAllText("implantation.sql", Fichier);
            // Opening the first base with the wrong password fails and its error chain is printed.
            // The second base is still updated.
            Ecran = Run(false, "mauvais", Base.Password);
            Assert.Contains("28P01", Ecran);
            Assert.Equal(2, Base.Count("journal"));

            // With no base registered, Run prints nothing, not even the closing ESC line.
            Assert.Equal("", Run(false));
        }
    }
}
