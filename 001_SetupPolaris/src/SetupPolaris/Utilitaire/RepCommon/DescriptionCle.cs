using System;
using System.Xml.Serialization;

namespace SetupPolaris.Utilitaire.RepCommon
{
    /// <summary>
    /// Définition d'une clé d'intégrité
    /// Contrainte d'intégrité de domaine
    /// </summary>
    public class DescriptionCle : TChamp
    {
        /// <summary>
        /// Name of the key; it is the lookup reference, and AddContrainte finds keys by this name
        /// in lower case.
        /// </summary>
        public string Cle;
        /// <summary>
        /// Colonnes définissant la clé (numéros)
        /// </summary>
        public int[] Index;
        /// <summary>
        /// L'index est unique
        /// </summary>
        public bool Unique;


        /// <summary>
        /// Excluded from XML serialization because it only mirrors Cle.
        /// </summary>
        [XmlIgnore]
        public string Reference
        {
            get
            {
                return this.Cle;
            }
        }

        /// <summary>
        /// Définition des contraintes 
        /// permet de recopier dans l'instance le champ 
        /// lors d'une cération.
        /// Non supporté
        /// </summary>
        public string Contrainte = "";
    }
}
