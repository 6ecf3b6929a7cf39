using System;
using System.Xml.Serialization;

namespace SetupPolaris.Utilitaire.RepCommon
{
    /// <summary>
    /// Liste métés des colonnes par table
    /// </summary>
    [Serializable]
    public class DescriptionChamps : TChamps<DescriptionChamp>
    {
    }
}
