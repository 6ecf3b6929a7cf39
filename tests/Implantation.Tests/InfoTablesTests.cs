/*
 * Checks InfoTables.GetShema and Sort against a schema built in the shared database: column types
 * and sizes, keys, relations seen from both ends, indexes, the links inferred for views,
 * SanityChecks, and the table order. Expected positions are zero-based in table order; for article
 * that is no_article 0, societe 1, numero 2, prix 3, libelle 4.
 */
using System.Collections.Generic;
using Npgsql;
using SetupPolaris.Utilitaire.RepCommon;
using Xunit;

namespace Implantation.Tests
{
    [Collection("Base")]
    public class InfoTablesTests
    {
        /// <summary>
        /// Article refers to magasin through a two-column key, and vente refers to article. The two
        /// view names exercise the two view-link rules checked below.
        /// </summary>
        const string Schema =
            "CREATE TABLE magasin (societe int, numero int, nom varchar(30) NOT NULL, PRIMARY KEY (societe, numero));"
            + "CREATE TABLE article (no_article int PRIMARY KEY, societe int, numero int, prix numeric(10,2), libelle text,"
            + " FOREIGN KEY (societe, numero) REFERENCES magasin);"
            + "CREATE INDEX article_prix ON article (prix);"
            + "CREATE UNIQUE INDEX article_libelle ON article (libelle, no_article);"
            + "CREATE TABLE vente (no_article int REFERENCES article, quantite int NOT NULL);"
            + "CREATE TABLE casino_site (no_casino_site int PRIMARY KEY);"
            + "CREATE VIEW _view_u_article AS SELECT no_article, prix FROM article;"
            + "CREATE VIEW _view_jeu AS SELECT no_casino_site FROM casino_site;";

        /// <summary>
        /// The connection is disposed before the result is used, so the assertions run on what
        /// GetShema has already read.
        /// </summary>
        static InfoTables Read()
        {
            using (NpgsqlConnection Connexion = Base.Open())
                return InfoTables.GetShema(Connexion);
        }

        /// <summary>
        /// Finds a relation by the table at its other end, for links whose constraint name the
        /// tests don't use. Returns null when none matches.
        /// </summary>
        static DescriptionRelation Towards(DescriptionRelations Relations, string Table)
        {
            foreach (DescriptionRelation Relation in Relations)
            {
                if (Relation.ForeignTable == Table) return Relation;
            }
            return null;
        }

        [Fact]
        public void GetShema_ReadsColumnsKeysRelationsIndexesAndViewLinks()
        {
            Base.Reset(Schema);
            InfoTables Tables = Read();

            Assert.Equal(6, Tables.Count);
            Assert.Equal(TypeTable.View, Tables.ReturnObject("_view_u_article").TypeTable);
            InfoTable Magasin = Tables.ReturnObject("magasin");
            InfoTable Article = Tables.ReturnObject("article");
            Assert.Equal(TypeTable.Table, Article.TypeTable);

            // Columns: sizes, and NotNull as ComputeSchema sets it (true for a nullable column).
            DescriptionChamp Prix = Article.Champs.ReturnObject("prix");
            Assert.Equal("numeric", Prix.TypeChamp);
            // numeric(10,2) reads back as 10.02. By comparison, text gives a size of 0,
            // varchar(30) gives 30 and int gives 4.
            Assert.Equal(10.02m, Prix.Taille);
            Assert.True(Prix.NotNull);
            Assert.Equal(0m, Article.Champs.ReturnObject("libelle").Taille);
            Assert.Equal(30m, Magasin.Champs.ReturnObject("nom").Taille);
            Assert.False(Magasin.Champs.ReturnObject("nom").NotNull);
            Assert.Equal(4m, Magasin.Champs.ReturnObject("numero").Taille);

            Assert.Equal("magasin_pkey", Magasin.ClePrimaire.Cle);
            Assert.Equal(new[] { 0, 1 }, Magasin.ClePrimaire.Index);

            DescriptionRelation Montante = Article.RelationMontante.ReturnObject("article_societe_numero_fkey");
            Assert.Equal("magasin", Montante.ForeignTable);
            // The same constraint appears on both tables with the roles swapped. From article,
            // Index holds societe and numero at 1 and 2, and ForeignIndex holds the magasin
            // columns at 0 and 1; from magasin the two arrays trade places.
            Assert.Equal(new[] { 1, 2 }, Montante.Index);
            Assert.Equal(new[] { 0, 1 }, Montante.ForeignIndex);
            DescriptionRelation Descendante = Magasin.RelationDescendante.ReturnObject("article_societe_numero_fkey");
            Assert.Equal("article", Descendante.ForeignTable);
            Assert.Equal(new[] { 0, 1 }, Descendante.Index);
            Assert.Equal(new[] { 1, 2 }, Descendante.ForeignIndex);
            Assert.Equal("vente", Article.RelationDescendante.ReturnObject("vente_no_article_fkey").ForeignTable);

            DescriptionCle Simple = Article.Index.ReturnObject("article_prix");
            Assert.False(Simple.Unique);
            Assert.Equal(new[] { 3 }, Simple.Index);
            DescriptionCle Unique = Article.Index.ReturnObject("article_libelle");
            Assert.True(Unique.Unique);
            // Index keeps the order given in CREATE INDEX, libelle then no_article, not the
            // table's column order.
            Assert.Equal(new[] { 4, 0 }, Unique.Index);

            // A _view_u_ view links down: each table with its no_ column refers to it.
            Assert.Equal(new[] { 0 }, Towards(Tables.ReturnObject("vente").RelationMontante, "_view_u_article").Index);
            Assert.NotNull(Towards(Article.RelationMontante, "_view_u_article"));
            // Another view links up to the table named after the column, without its no_ prefix.
            DescriptionRelation Jeu = Towards(Tables.ReturnObject("_view_jeu").RelationMontante, "casino_site");
            Assert.Equal(new[] { 0 }, Jeu.ForeignIndex);
            Assert.NotNull(Towards(Tables.ReturnObject("casino_site").RelationDescendante, "_view_jeu"));

            // No control index exists yet. The five indexes below, with these names, make the
            // check pass. The schema is read again because Tables was read before they existed.
            Assert.False(Tables.SanityChecks);
            Base.Exec("CREATE INDEX k_magasin_lien ON magasin (nom); CREATE INDEX k_societe_lien ON magasin (nom);"
                + "CREATE INDEX k_magasin_lien_rfs ON magasin (nom); CREATE INDEX k_societe_lien_rfs ON magasin (nom);"
                + "CREATE INDEX k_ean_type ON article (libelle);");
            Assert.True(Read().SanityChecks);
        }

        static List<string> Sorted()
        {
            InfoTables Tables = Read();
            Tables.Sort();
            List<string> Noms = new List<string>();
            foreach (InfoTable Table in Tables)
                Noms.Add(Table.Table);
            return Noms;
        }

        [Fact]
        public void Sort_PutsEachTableAfterTheTablesItReferences_AndViewsLast()
        {
            Base.Reset(Schema + "CREATE VIEW liste AS SELECT nom FROM magasin;");
            List<string> Noms = Sorted();

            Assert.True(Noms.IndexOf("magasin") < Noms.IndexOf("article"));
            Assert.True(Noms.IndexOf("article") < Noms.IndexOf("vente"));
            // A view is last, whether or not its name starts with "_".
            foreach (string Vue in new[] { "_view_u_article", "_view_jeu", "liste" })
                Assert.True(Noms.IndexOf(Vue) >= 4);
        }

        [Fact]
        public void Sort_BreaksACycleThroughTheNullableColumn()
        {
            Base.Reset("CREATE TABLE poule (id int PRIMARY KEY, oeuf int);"
                + "CREATE TABLE oeuf (id int PRIMARY KEY, poule int NOT NULL REFERENCES poule);"
                + "ALTER TABLE poule ADD FOREIGN KEY (oeuf) REFERENCES oeuf;");

            // oeuf.poule is NOT NULL while poule.oeuf may be null, so the nullable link is the one
            // set aside. That lets poule rows go in first with oeuf left null, followed by the
            // oeuf rows that point at them.
            Assert.Equal(new[] { "poule", "oeuf" }, Sorted());
        }
    }
}
