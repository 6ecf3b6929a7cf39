/*
 * Sets the Contrainte text of five named keys in a caller-supplied dictionary to
 * assembly-qualified type name strings. The constructor does all the work and changes the
 * DescriptionCle objects the caller still holds, so construction succeeds only when all five keys
 * are present.
 */
using System;
using System.Collections.Generic;
using SetupPolaris.Utilitaire.RepCommon;

namespace SetupPolaris.Utilitaire.SchemaHandler
{
    /// <summary>
    /// Plomberie pour la gestion des contraintes d'intégrité de domaines
    /// </summary>
    class AddContrainte
    {
        /// <summary>
        /// Dictionnaire des index
        /// </summary>
        private Dictionary<string, DescriptionCle> _DicCles;

        public AddContrainte(Dictionary<string, DescriptionCle> DicCles)
        {
            this._DicCles = DicCles;

            //********* Referentiel
            this._Add(
                "k_magasin_lien",
                "RepGestionBase.ControlCle.K_Magasin_Lien, RepGestionBase"
                );
            this._Add(
                "k_societe_lien",
                "RepGestionBase.ControlCle.K_Societe_Lien, RepGestionBase"
                );
            this._Add(
                "k_magasin_lien_rfs",
                "RepGestionBase.ControlCle.K_Magasin_Lien_Rfs, RepGestionBase"
                );

            this._Add(
                "k_societe_lien_rfs",
                "RepGestionBase.ControlCle.K_Societe_Lien_Rfs, RepGestionBase"
                );

            this._Add(
                "k_ean_type",
                "RepGestionBase.ControlCle.K_Ean_Type, RepGestionBase"
                );
        }

        /// <summary>
        /// Keys are looked up lowercased, so the dictionary must be keyed by lowercase names. A
        /// missing key throws, and entries updated before it stay changed.
        /// </summary>
        private void _Add(string Cle, string Contrainte)
        {
            if (this._DicCles.ContainsKey(Cle.ToLower()))
            {
                this._DicCles[Cle.ToLower()].Contrainte = Contrainte;
            }
            else
            {
                throw new Exception("0x1000092");
            }//end if
        }
    }
}
