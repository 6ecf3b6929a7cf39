using System;

namespace SetupPolaris.Utilitaire.RepCommon
{
    /// <summary>
    /// Liste des relations par table
    /// </summary>
    [Serializable]
    public class DescriptionRelations :  TChamps<DescriptionRelation>
    {
    }
}
