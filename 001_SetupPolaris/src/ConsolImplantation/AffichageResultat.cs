using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Npgsql;
using SetupPolaris.Utilitaire.RepCommon;

namespace ConsolImplantation
{
    /// <summary>
    /// Applique le fichier SQL du convertisseur aux bases enregistrées et affiche le résultat.
    /// </summary>
    public class AffichageResultat
    {
        /// <summary>
        /// Fichier écrit par le convertisseur dans le répertoire de travail.
        /// </summary>
        const string FichierSQL = "implantation.sql";
        /// <summary>
        /// Beside the SQL file: the SQL file's MD5 on the first line, the number of statements
        /// already done on the second.
        /// </summary>
        const string FichierReprise = "implantation.reprise";

        class BaseAJour
        {
            public NpgsqlConnection Connexion;
            public bool Reprise;
        }
        private List<BaseAJour> _Bases = new List<BaseAJour>();

        /// <summary>
        /// Enregistre une base à mettre à jour; Port vide garde le port par défaut.
        /// </summary>
        public void AddSQL(string IpServeur, string BaseName, string User, string PassWord, string Port, bool Reprise)
        {
            NpgsqlConnectionStringBuilder Parametres = new NpgsqlConnectionStringBuilder();
            Parametres.Host = IpServeur;
            Parametres.Database = BaseName;
            Parametres.Username = User;
            Parametres.Password = PassWord;
            if (Port != "")
                Parametres.Port = Convert.ToInt32(Port);
            BaseAJour Base = new BaseAJour();
            Base.Connexion = new NpgsqlConnection(Parametres.ConnectionString);
            Base.Reprise = Reprise;
            this._Bases.Add(Base);
        }

        /// <summary>
        /// Met à jour chaque base enregistrée; une erreur est affichée et la base suivante est
        /// traitée, rien n'est levé.
        /// </summary>
        public void Run()
        {
            foreach (BaseAJour Base in this._Bases)
            {
                Console.WriteLine("Mise à jour de la base {0} sur {1}", Base.Connexion.Database, Base.Connexion.Host);
                try
                {
                    Base.Connexion.Open();
                    InfoTables Tables = InfoTables.GetShema(Base.Connexion);
                    int NbVues = 0;
                    foreach (InfoTable Table in Tables)
                    {
                        if (Table.TypeTable == TypeTable.View) NbVues++;
                    }
                    Console.WriteLine("La base contient {0} tables et {1} vues", Tables.Count - NbVues, NbVues);
                    if (Tables.SanityChecks)
                        Console.WriteLine("La base est conforme");
                    else
                        Console.WriteLine("Attention : la base n'est pas conforme, les index de contrôle manquent");
                    this.Executer(Base);
                }
                catch (Exception E)
                {
                    Console.WriteLine("Erreur sur la base {0} :", Base.Connexion.Database);
                    for (Exception Cause = E; Cause != null; Cause = Cause.InnerException)
                        Console.WriteLine("  {0}", Cause.Message);
                }
                finally
                {
                    Base.Connexion.Close();
                }
            }
            if (this._Bases.Count > 0)
                Console.WriteLine("Fin de la mise à jour [ESC pour sortir]");
        }

        /// <summary>
        /// Exécute les instructions du fichier SQL une à une, depuis la première ou, en reprise du
        /// même fichier, après celles déjà faites; s'arrête à la première en erreur.
        /// </summary>
        void Executer(BaseAJour Base)
        {
            if (!File.Exists(FichierSQL))
            {
                Console.WriteLine("Fichier {0} introuvable", Path.GetFullPath(FichierSQL));
                return;
            }
            // One read: the MD5 kept for a resume is that of the statements run.
            byte[] Contenu = File.ReadAllBytes(FichierSQL);
            string Md5 = Md5Hash.HexaHash(Contenu);
            List<string> Instructions = Decouper(new StreamReader(new MemoryStream(Contenu)));
            int Debut = 0;
            if (Base.Reprise && File.Exists(FichierReprise))
            {
                string[] Etat = File.ReadAllLines(FichierReprise);
                if (Etat.Length == 2 && Etat[0] == Md5)
                    Debut = Convert.ToInt32(Etat[1]);
            }
            if (Debut > 0)
                Console.WriteLine("Reprise après l'instruction n° {0}", Debut);
            int Fait = Debut;
            try
            {
                for (; Fait < Instructions.Count; Fait++)
                {
                    using (NpgsqlCommand Commande = new NpgsqlCommand(Instructions[Fait], Base.Connexion))
                        Commande.ExecuteNonQuery();
                }
                Console.WriteLine("{0} instructions exécutées sur {1}", Fait - Debut, Instructions.Count);
            }
            catch (Exception E)
            {
                Console.WriteLine("Erreur à l'instruction n° {0} : {1}", Fait + 1, E.Message);
            }
            finally
            {
                File.WriteAllLines(FichierReprise, new string[] { Md5, Fait.ToString() });
            }
        }

        /// <summary>
        /// Une instruction se termine à la ligne qui finit par «;».
        /// </summary>
        static List<string> Decouper(TextReader Lecteur)
        {
            List<string> Instructions = new List<string>();
            StringBuilder Courante = new StringBuilder();
            string Ligne;
            while ((Ligne = Lecteur.ReadLine()) != null)
            {
                Courante.AppendLine(Ligne);
                if (Ligne.TrimEnd().EndsWith(";"))
                {
                    Instructions.Add(Courante.ToString());
                    Courante.Length = 0;
                }
            }
            if (Courante.ToString().Trim() != "")
                Instructions.Add(Courante.ToString());
            return Instructions;
        }

        /// <summary>
        /// Attend la touche ESC; hors d'un terminal ReadKey ne la verrait jamais sous Mono, on
        /// sort donc aussitôt.
        /// </summary>
        public void Sortie()
        {
            if (Console.IsInputRedirected)
                return;
            while (Console.ReadKey(true).Key != ConsoleKey.Escape)
            {
            }
        }
    }
}
