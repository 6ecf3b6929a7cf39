using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using implantation;
using Xunit;

namespace Implantation.Tests
{
    /// <summary>
    /// Runs under a display (xvfb-run): the dialog starts the converter stand-in and
    /// ConsolImplantation.exe from the programs' shared output folder.
    /// </summary>
    [Collection("Base")]
    public class FormConnectTests
    {
        static void Valider(string Source)
        {
            Environment.CurrentDirectory = typeof(FormConnectTests).Assembly
                .GetCustomAttributes<AssemblyMetadataAttribute>().First(A => A.Key == "ProgramsOutput").Value;
            using (FormConnect Dialogue = new FormConnect())
            {
                Dialogue.Show();
                Saisir(Dialogue, "vTextBox1", Base.Host);
                Saisir(Dialogue, "vTextBox6", Base.Port);
                Saisir(Dialogue, "vTextBox2", Base.Name);
                Saisir(Dialogue, "vTextBox5", Base.User);
                Saisir(Dialogue, "vTextBox3", Base.Password);
                Saisir(Dialogue, "vTextBox4", Source);
                ((Button)Dialogue.Controls.Find("vOK", true)[0]).PerformClick();
            }
        }

        static void Saisir(Form Dialogue, string Nom, string Texte)
        {
            Dialogue.Controls.Find(Nom, true)[0].Text = Texte;
        }

        [Fact]
        public void Valider_RunsTheConverterThenTheConsoleProgram_UnlessTheConverterFails()
        {
            Base.Reset("CREATE TABLE journal (n int);");
            string Source = Base.WorkIn();
            File.WriteAllText(Path.Combine(Source, "a.sql"), "insert into journal values (1);\ninsert into journal values (2);\n");

            Valider(Source);
            Stopwatch Attente = Stopwatch.StartNew();
            while (Base.Count("journal") < 2 && Attente.Elapsed < TimeSpan.FromSeconds(60))
                Thread.Sleep(250);
            Assert.Equal(2, Base.Count("journal"));

            // The converter exits with -1 on a missing folder: the console program is not started,
            // so the implantation.sql left by the first run is not applied again.
            Valider(Path.Combine(Source, "absent"));
            Thread.Sleep(5000);
            Assert.Equal(2, Base.Count("journal"));
        }
    }
}
