/*
 * Checks DescriptionChamps, a list of column descriptions that can also be looked up by name.
 * Adding a known name replaces the entry in place, lookups trim and lower-case the name, and
 * removal keeps name lookup in step with positions.
 */
using System;
using SetupPolaris.Utilitaire.RepCommon;
using Xunit;

namespace Implantation.Tests
{
    public class TChampsTests
    {
        static DescriptionChamp Champ(string Nom, string TypeChamp)
        {
            DescriptionChamp Resultat = new DescriptionChamp();
            Resultat.Nom = Nom;
            Resultat.TypeChamp = TypeChamp;
            return Resultat;
        }

        [Fact]
        public void Add_WithAKnownReference_ReplacesInPlace_AndLookUpsAreTrimmedAndLowerCased()
        {
            DescriptionChamps Champs = new DescriptionChamps();
            Champs.Add(Champ("id", "int4"));
            Champs.Add(Champ("nom", "varchar"));
            DescriptionChamp Remplacant = Champ("id", "int8");
            Champs.Add(Remplacant);

            Assert.Equal(2, Champs.Count);
            Assert.Same(Remplacant, Champs[0]);
            Assert.Same(Remplacant, Champs.ReturnObject(" ID "));
            Assert.Equal(1, Champs.ReturnPos("Nom "));
            Assert.Null(Champs.ReturnObject("absent"));
            Assert.Equal(-1, Champs.ReturnPos("absent"));
        }

        [Fact]
        public void EmptyList_ReturnObjectThrows_ReturnPosGivesMinusOne_RemoveAndInsert()
        {
            DescriptionChamps Champs = new DescriptionChamps();
            // An empty list throws a plain Exception from ReturnObject, whereas a non-empty one
            // returns null for an unknown name. ReturnPos gives -1 in both cases.
            Assert.Throws<Exception>(() => Champs.ReturnObject("id"));
            Assert.Equal(-1, Champs.ReturnPos("id"));

            DescriptionChamp Id = Champ("id", "int4");
            Champs.Add(Id);
            Champs.Add(Champ("nom", "varchar"));
            Champs.Remove(Id);
            Assert.Single(Champs);
            Assert.Null(Champs.ReturnObject("id"));
            // Once id is removed, nom moves up to position 0.
            Assert.Equal(0, Champs.ReturnPos("nom"));

            // RemoveAt, inherited from the list, forgets the key too.
            Champs.Add(Id);
            Champs.RemoveAt(0);
            Assert.Null(Champs.ReturnObject("nom"));
            // The list now holds only id, so the new nom is appended and Add returns its position,
            // 1.
            Assert.Equal(1, Champs.Add(Champ("nom", "text")));

            // Inserting Id, whose name is already in the list, throws ArgumentException.
            Assert.Throws<ArgumentException>(() => Champs.Insert(0, Id));
        }
    }
}
