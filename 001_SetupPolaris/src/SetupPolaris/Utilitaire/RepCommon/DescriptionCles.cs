using System;

namespace SetupPolaris.Utilitaire.RepCommon
{
    /// <summary>
    /// Liste des clés par table
    /// </summary>
    [Serializable]
    public class DescriptionCles : TChamps<DescriptionCle>
    {
    }
}
