/*
 * Shared schema-description types: the kinds of table, foreign-key match types, referential
 * actions, and a column description whose Reference is its name.
 */
using System.Xml.Serialization;

namespace SetupPolaris.Utilitaire.RepCommon
{
    public enum TypeTable
    {
        Table,
        View
    }
    public enum RelationType
    {
        Full,
        Partial,//Pas suppoté par Sql Server et Access
        None,
    }
    public enum ActionRule
    {
        Cascade,
        SetToNull,
        SetToDefault,
        Restrict,
        NoAction
    }
    public interface TChamp
    {
        string Reference { get;}
    }
    public class DescriptionChamp : TChamp
    {
        public string Nom;
        public string TypeChamp;
        public bool NotNull;
        /// <summary>
        /// For numeric columns Npgsql_Handler stores precision plus scale divided by 100 here, so
        /// numeric(10,2) gives 10.02.
        /// </summary>
        public decimal Taille;//Précision - Scale

		/// <summary>
		/// XmlIgnore keeps Reference out of serialized XML, because it only repeats Nom.
		/// </summary>
		[XmlIgnore]
		public string Reference
		{
			get { return Nom; }
		}
    }
}
