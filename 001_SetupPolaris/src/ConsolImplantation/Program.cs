/*
 * Reads a server address, database name, user and password from the command line, plus an optional
 * repise flag and port, and passes them to AffichageResultat.AddSQL. Run and Sortie are then
 * called whether or not the arguments were accepted.
 */
using System;
namespace ConsolImplantation
{
	class Program
	{
		static void Main(string[] args)
		{
			AffichageResultat affRes = new AffichageResultat();

            string port = "";
            if (args.Length == 6)
            {
                port = args[5];
            }

            Boolean repise = false;
            if ((args.Length <= 6) && (args.Length >= 5))
            {
                // Convert.ToBoolean accepts only true or false text, in any letter case; any other
                // text throws here.
                repise = Convert.ToBoolean(args[4]);
            }

            if ((args.Length <= 6) && (args.Length >= 4))
			{
                affRes.AddSQL(args[0], args[1], args[2], args[3], port, repise);
			}
            else
            {
                Console.WriteLine("Erreur de paramètres [ESC pour sortir]");
                Console.WriteLine("ConsolImplantation IpServeur BaseName User PasseWord [Repise(true/false)] [port]");
            }


			affRes.Run();
			affRes.Sortie();
		}
	}
}
