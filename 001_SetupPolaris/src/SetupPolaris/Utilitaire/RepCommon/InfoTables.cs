using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using SetupPolaris.Utilitaire.SchemaHandler;

namespace SetupPolaris.Utilitaire.RepCommon
{
    /// <summary>
    /// Liste métier des tables et des associations à une base de données
    /// </summary>
    [Serializable]
    public class InfoTables : TChamps<InfoTable>
    {
        /// <summary>
        /// Serialization needs a public parameterless constructor.
        /// </summary>
        public InfoTables()
            : base()
        {
        }
        #region ShortestPathCache
        struct ShortestPathKey
        {
            public string Source;
            public string Destination;
            public ShortestPathKey(string Source, string Destination)
            {
                this.Source = Source;
                this.Destination = Destination;
            }
        }
        /// <summary>
        /// The cache is rebuilt at runtime and is kept out of both binary and XML serialization.
        /// </summary>
        [NonSerialized()]
        [XmlIgnore()]
        Dictionary<ShortestPathKey, InfoTable[]> _ShortestPathsCache = new Dictionary<ShortestPathKey, InfoTable[]>();
        #endregion

        /// <summary>
        /// Sens des recherches sur les vues
        /// </summary>
        [Flags]
        private enum TypeViewRelation
        {
            /// <summary>
            /// Flag values are powers of two so both can be combined, as is done for "_view_ud_"
            /// views.
            /// </summary>
            NoAreUpLink = 1,
            NoAreDownLink = 2,
        }

        #region Création 

        /// <summary>
        /// Création de la liste métier des tables
        /// et les associations à une base de données postgreSQL de création d'index nommés et de relations de forme table_table
        /// </summary>
        /// <param name="Connection"></param>
        /// <returns></returns>
        public static InfoTables GetShema(IDbConnection Connection)
        {
            // Builds the table list from a live connection; only Npgsql connections are handled,
            // and any failure, including an unsupported connector, is rethrown wrapped under code
            // 0x100001C.
            InfoTables ListDescriptionTables = new InfoTables();
            try
            {
                ISchemaHandler DbHandler = null;
                if (Connection is Npgsql.NpgsqlConnection) DbHandler = new Npgsql_Handler();
                if (DbHandler != null)
                {
                    // variable retournée indiquant au client que la base n'est pas conforme et un ajustement faisable
                    ListDescriptionTables.SanityChecks = DbHandler.ComputeSchema(ref ListDescriptionTables, Connection);
                    // View links are added only after ComputeSchema has filled in every table,
                    // because they look up other tables by name.
                    Global_AssociationViewRelation(ListDescriptionTables);
                }
                else
                {
                    throw new NotSupportedException("GetSchema : connecteur SQL non supporté !");
                }
            }
            catch (Exception E)
            {
                throw new Exception("0x100001C", E);
            }
            return ListDescriptionTables;
        }
        /// <summary>
        /// gestion des relations de type no_*
        /// </summary>
        /// <param name="Entities"></param>
        static void Global_AssociationViewRelation(InfoTables Entities)
        {
            string[] WaitedView = new string[] { 
                    "_view_artcode", 
                    "_view_artgencode", 
                    "_view_artdblcode", 
                    "_view_etiqmag",
                    "_view_article_monnaie2",
                    "_view_detcde_monnaie2",
                    "_view_detmvt_monnaie2",
                    "_view_dettra_monnaie2"
                };
            //Tableau d'exceptions
            int indexForeign = 0;
            List<string> NoViewRelation = new List<string>();
            NoViewRelation.AddRange(WaitedView);
            //Boucle sur toutes les tables.
            foreach (InfoTable TableInfo in Entities)
            {
                //Case type vue 
                if (TableInfo.TypeTable == TypeTable.View)
                {
                    // Listed views and "_view_u_" views only get downward links; other views get
                    // upward links; "_view_ud_" views get both, and this check must come after the
                    // others to override them.
                    TypeViewRelation trv;
                    //Table faisant partie d'un jeu 
                    if (NoViewRelation.Contains(TableInfo.Table.ToLower()) || TableInfo.Table.ToLower().StartsWith("_view_u_"))
                    {
                        //Pas de recherche montante
                        trv = TypeViewRelation.NoAreDownLink;
                    }
                    else
                    {
                        //Pas de recherche descendante
                        trv = TypeViewRelation.NoAreUpLink;
                    }
                    if (TableInfo.Table.ToLower().StartsWith("_view_ud_"))
                    {
                        //Pas de recherche montante et descendante
                        trv = TypeViewRelation.NoAreDownLink | TypeViewRelation.NoAreUpLink;
                    }
                    //Les colonnes de recherche commencent par no_ 
                    foreach (DescriptionChamp Champ in TableInfo.Champs)
                    {
                        // Any failure in resolving a column, for example no table named after it,
                        // silently skips that column only.
                        try
                        {
                            if (Champ.Nom.StartsWith("no_"))
                            {
                                //table de correspondance
                                string RechercheTable = Champ.Nom.Substring("no_".Length);
                                InfoTable TableRecherchee = Entities.ReturnObject(RechercheTable);
                                //On creé des contraintes d'intégrité référentielle avec les tables ACTION
                                // le système de recherches fantoms
                                // recherche montante est descendante
                                if ((trv & TypeViewRelation.NoAreDownLink) == TypeViewRelation.NoAreDownLink)
                                {
                                    //Présence d'une recherche descendantes
                                    foreach (InfoTable InfoTableChild in Entities)
                                    {
                                        if (InfoTableChild.Table != TableInfo.Table)
                                        {
                                            foreach (DescriptionChamp Colonne in InfoTableChild.Champs)
                                            {
                                                if (Colonne.Nom == Champ.Nom)
                                                {
                                                    //la colonne correspond à une colonne libre non identifiée correspondant à la no_Action
                                                    DescriptionRelation Relation = new DescriptionRelation();
                                                    Relation.Name = "view_dynkey_" + (indexForeign++).ToString();
                                                    Relation.ForeignTable = TableInfo.Table;
                                                    Relation.ForeignIndex = new int[] { TableInfo.Champs.ReturnPos(Champ.Nom) };
                                                    Relation.Index = new int[] { InfoTableChild.Champs.ReturnPos(Colonne.Nom) };
                                                    InfoTableChild.RelationMontante.Add(Relation);
                                                    // Only the first matching column per table gets a
                                                    // link.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                //Recherche montante
                                if ((trv & TypeViewRelation.NoAreUpLink) == TypeViewRelation.NoAreUpLink)
                                {
                                    //Présence d'une recherche montante
                                    DescriptionRelation RelationUp = new DescriptionRelation();
                                    RelationUp.Name = "view_dynkey_" + (indexForeign++).ToString();
                                    RelationUp.ForeignTable = RechercheTable;
                                    // If no table matches the column suffix, TableRecherchee is null
                                    // and this throws, which the catch turns into a skip; the
                                    // upward relation is then not added.
                                    RelationUp.ForeignIndex = new int[] { TableRecherchee.Champs.ReturnPos(Champ.Nom) };
                                    RelationUp.Index = new int[] { TableInfo.Champs.ReturnPos(Champ.Nom) };
                                    TableInfo.RelationMontante.Add(RelationUp);
                                    foreach (InfoTable InfoTableChild in Entities)
                                    {
                                        if (InfoTableChild.Table != TableInfo.Table)
                                        {
                                            foreach (DescriptionChamp Colonne in InfoTableChild.Champs)
                                            {
                                                if (Colonne.Nom == Champ.Nom)
                                                {
                                                    DescriptionRelation RelationNext = new DescriptionRelation();
                                                    RelationNext.Name = "view_dynkey_" + (indexForeign++).ToString();
                                                    RelationNext.ForeignTable = TableInfo.Table;
                                                    RelationNext.ForeignIndex = new int[] { TableInfo.Champs.ReturnPos(Champ.Nom) };
                                                    RelationNext.Index = new int[] { InfoTableChild.Champs.ReturnPos(Colonne.Nom) };
                                                    InfoTableChild.RelationDescendante.Add(RelationNext);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs of tables whose links must be ignored in path searches, whichever way they are
        /// given; "adresses" and "pays" are cut off from all tables, and the two address views
        /// connect only to "membre".
        /// </summary>
        private bool IsAnException(int FromTable, int ToTable)
        {
            // --- Recherche des exceptions
            string FromTableName = this[FromTable].Table.ToLower();
            string ToTableName = this[ToTable].Table.ToLower();
            if (FromTableName == "fournisseur" && ToTableName == "marque")
                return true;
            if (FromTableName == "marque" && ToTableName == "fournisseur")
                return true;
            if (FromTableName == "_view_u_adresses_facturation" && ToTableName != "membre")
                return true;
            if (ToTableName == "_view_u_adresses_facturation" && FromTableName != "membre")
                return true;
            if (FromTableName == "_view_u_adresses_livraison" && ToTableName != "membre")
                return true;
            if (ToTableName == "_view_u_adresses_livraison" && FromTableName != "membre")
                return true;
            if (FromTableName == "adresses" || ToTableName == "adresses")
                return true;
            if (FromTableName == "cp_param" && ToTableName == "critmod")
                return true;
            if (FromTableName == "critmod" && ToTableName == "cp_param")
                return true;
            if (FromTableName == "pays" || ToTableName == "pays")
                return true;

            return false;
        }
        /// <summary>
        /// Indexes of the tables directly referenced by a table, excluding exception pairs.
        /// </summary>
        private IEnumerable<int> CheminsDispo(int startingNode)
        {
            List<int> Ret = new List<int>();
            foreach (DescriptionRelation Rel in this[startingNode].RelationMontante)
            {
                int Poids = ReturnPos(Rel.ForeignTable);
                if (!IsAnException(startingNode, Poids))
                {
                    Ret.Add(Poids);
                }
            }
            return Ret;
        }
        /// <summary>
        /// Cost 1 for a direct upward relation, int.MaxValue for no link or an excepted pair.
        /// </summary>
        private int PoidsEntreTables(int FromTable, int ToTable)
        {
            if (IsAnException(FromTable, ToTable))
                return int.MaxValue;
            foreach (DescriptionRelation Rel in this[FromTable].RelationMontante)
            {
                if (Rel.ForeignTable == this[ToTable].Table)
                {
                    return 1;
                }
            }
            return int.MaxValue;
        }

        #endregion
        /// <summary>
        /// Trie de la liste des tables
        /// lier a la présence de clés étrangères
        /// </summary>
        public override void Sort()
        {
            // Repeated passes: a table is placed once every table it references is already placed.
            // Views, references to "_" tables and self-references are ignored.
            List<string> TableOrdre = new List<string>();
            InfoTables ListTable = this;
            // ---- on sépare les tables avec créations en ce référent à elle-même
            int ValueBefore = 0;
            // Holds the remaining count from two passes back; when it equals the current count the
            // ordering has stalled, and references through nullable columns (NotNull true, as
            // ComputeSchema stores it) are then ignored to break cycles.
            int ValueBeforeX2 = 0;
            while (ListTable.Count != 0)
            {
                InfoTables InserteInfoTables = new InfoTables();
                foreach (InfoTable Table in ListTable)
                {
                    if (Table.TypeTable != TypeTable.View)
                    {
                        int Poids = int.MaxValue;
                        foreach (DescriptionRelation Rel in Table.RelationMontante)
                        {
                            if (Rel.ForeignTable[0] != '_' && Rel.ForeignTable != Table.Table)
                            {
                                if (ValueBeforeX2 != ListTable.Count ||
                                    !Table.Champs[Rel.Index[0]].NotNull)
                                {
                                    Poids = TableOrdre.IndexOf(Rel.ForeignTable);
                                    if (Poids < 0)
                                    {
                                        // The table is deferred to the next pass at its first
                                        // unplaced reference.
                                        InserteInfoTables.Add(Table);
                                        break;
                                    }//end else
                                }
                            }
                        }
                        // Poids stays int.MaxValue when no reference counted, so such tables are
                        // placed at once.
                        if (Poids >= 0)
                            TableOrdre.Add(Table.Table);
                    }
                }
                // Views never enter the deferred list, so each pass shrinks to non-view tables
                // only.
                ListTable = InserteInfoTables;
                ValueBeforeX2 = ValueBefore;
                ValueBefore = ListTable.Count;
            }
            base.Sort(new Trie(TableOrdre));
        }
        class Trie : IComparer
        {
            private Dictionary<string, int> _DicTable = new Dictionary<string, int>();
            public Trie(List<string> ListTable)
            {
                int i = 0;
                foreach (string Table in ListTable)
                {
                    this._DicTable.Add(Table, i++);
                }
            }
            public int Compare(InfoTable x, InfoTable y)
            {
                // Views and names starting with "_" sort after all ordered tables. Any other table
                // missing from the order makes the dictionary lookup throw.
                int PosX = this._DicTable.Count;
                int PosY = this._DicTable.Count;
                if (x.Table[0] != '_' && x.TypeTable != TypeTable.View)
                    PosX = this._DicTable[x.Table];
                if (y.Table[0] != '_' && y.TypeTable != TypeTable.View)
                    PosY = this._DicTable[y.Table];
                return PosX.CompareTo(PosY);
            }
            #region IComparer Membres
            public int Compare(object x, object y)
            {
                return this.Compare((InfoTable)x, (InfoTable)y);
            }

            #endregion
        }

        /// <summary>
        /// Vérification des bases de données
        /// a la création par rapport au Frame des constantes
        /// </summary>
        public bool SanityChecks;
    }
}
