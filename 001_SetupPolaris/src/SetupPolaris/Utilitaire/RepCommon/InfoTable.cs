using System;
using System.Xml.Serialization;

namespace SetupPolaris.Utilitaire.RepCommon
{
    /// <summary>
    /// Liste des structures métier des tables
    /// </summary>
    public class InfoTable : TChamp
    {
        /// <summary>
        /// Nom de la table
        /// </summary>
        public string Table;

        /// <summary>
        /// Type de table
        /// </summary>
        public TypeTable TypeTable;

        [XmlIgnore]
        public string Reference
        {
            get
            {
                return this.Table;
            }
        }
        public override string ToString()
        {
            return this.Table;
        }

        /// <summary>
        /// Structure métier de la clé primaire
        /// </summary>
        public DescriptionCle ClePrimaire = new DescriptionCle();
        /// <summary>
        /// Liste métier des index
        /// </summary>
        public DescriptionCles Index = new DescriptionCles();
        /// <summary>
        /// Liste métier des colonnes
        /// </summary>
        public DescriptionChamps Champs = new DescriptionChamps();
        /// <summary>
        /// Liste métier des relations descendantes
        /// </summary>
        public DescriptionRelations RelationDescendante = new DescriptionRelations();
        /// <summary>
        /// Liste métier des relations montantes
        /// </summary>
        public DescriptionRelations RelationMontante = new DescriptionRelations();
        /// <summary>
        /// Propriétaire de la table
        /// </summary>
        public string Owner = "";
    }
}
