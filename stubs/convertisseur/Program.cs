// Stand-in for convertisseur.exe, the outside converter that turns the source software's data into
// the SQL file; that program is not part of this repository. This one writes implantation.sql into
// the working directory from the source folder's .sql files, in name order.
using System;
using System.IO;

namespace convertisseur
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1 || !Directory.Exists(args[0]))
            {
                Console.WriteLine("Dossier source introuvable : {0}", String.Join(" ", args));
                return -1;
            }
            string[] Fichiers = Directory.GetFiles(args[0], "*.sql");
            Array.Sort(Fichiers, StringComparer.Ordinal);
            using (StreamWriter Sortie = new StreamWriter("implantation.sql"))
            {
                foreach (string Fichier in Fichiers)
                    Sortie.WriteLine(File.ReadAllText(Fichier));
            }
            return 0;
        }
    }
}
