using System;
using System.Xml.Serialization;

namespace SetupPolaris.Utilitaire.RepCommon
{
    /// <summary>
    /// Définition d'une relation clé étrangère
    /// contraintes d'intégrité référentielle
    /// </summary>
    public class DescriptionRelation : TChamp
    {
        /// <summary>
        /// Name of the foreign-key constraint; it is also the lookup reference returned by
        /// Reference, so two relations of one table should not share a name.
        /// </summary>
        public string Name;
        /// <summary>
        /// Numéro des colonnes clés primaires
        /// Définissant la relation
        /// </summary>
        public int[] Index;
        /// <summary>
        /// La Table pointée 
        /// par la contrainte d'intégrité référentielle
        /// </summary>
        public string ForeignTable;
        /// <summary>
        /// Numéro des colonnes clés étrangères 
        /// Définissant la relation
        /// </summary>
        public int[] ForeignIndex;

        /// <summary>
        /// Excluded from XML serialization because it only mirrors Name; serializing it would
        /// duplicate the field in the file.
        /// </summary>
        [XmlIgnore]
        public string Reference
        {
            get
            {
                return this.Name;
            }
        }
        /// <summary>
        /// Définition de l'action lors d'un Update
        /// Non supporté
        /// </summary>
        public ActionRule TypeUpdate = ActionRule.NoAction;
        /// <summary>
        /// Définition de l'action lors d'un Delete
        /// Non supporté
        /// </summary>
        public ActionRule TypeDelete = ActionRule.NoAction;
        /// <summary>
        /// Définition du type de relation
        /// Non supporté
        /// </summary>
        public RelationType TypeRelation = RelationType.None;
    }
}
