/*
 * Keeps items in insertion order alongside a dictionary from each item's Reference to the item, so
 * items can be reached by position or by key. Add keeps the two in step: a new Reference appends,
 * while a known one replaces the old item in place. The CollectionBase hooks reject values of
 * other types, and removing or clearing also drops keys. Key lookups return the item or its
 * position, searched in the list at call time.
 */
namespace SetupPolaris.Utilitaire.RepCommon {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    ///  Classe de collection d'instances de la class TChamp
    /// </summary>
    public class TChamps<Champ> : CollectionBase where Champ : class, TChamp {

        // Clé = Reference / Objet = Champ
        [NonSerialized()]
        [System.Xml.Serialization.XmlIgnore()]
        protected Dictionary<String, Champ> _ListeH = new Dictionary<String, Champ>();

        public virtual Champ this[int index] {
            get { return (Champ)(List[index]); }
            set { List[index] = value; }
        }

        /// <summary>
        /// Returns the position the item ends up at. Example: adding a with Reference "x" and then
        /// b with "y" returns 0 and 1; adding c with "x" puts c at 0 and returns 0, and Count stays
        /// 2.
        /// </summary>
        public int Add(Champ value) {
            int i = 0;
            if (_ListeH.ContainsKey(value.Reference)) {
                // Find the old entry's position while the map still holds it; updating the map
                // first would look up the new instance, which is not yet in the list.
                i = IndexOf(_ListeH[value.Reference]);
                this[i] = value;
                _ListeH[value.Reference] = value;
            }
            else {
                i = List.Add(value);
                _ListeH.Add(value.Reference, value);
            }

            return (i);
        }

        /// <summary>
        /// Each element goes through the single Add, so duplicates inside the array collapse: [a
        /// "x", b "y", c "x"] yields [c, b].
        /// </summary>
        public void Add(Champ[] value) {
            foreach (Champ Champ in value) {
                Add(Champ);
            }

        }

        public void Add(TChamps<Champ> value) {
            foreach (Champ t in value) {
                Add(t);
            }
        }

        /// <summary>
        /// Linear search of the list, so key lookups that end here cost O(n).
        /// </summary>
        public int IndexOf(Champ value) {
            return (List.IndexOf(value));
        }

        /// <summary>
        /// Always throws, so this method can't place an item at a chosen index; Add decides where
        /// items go.
        /// </summary>
        public void Insert(int index, Champ value) {
            throw new System.ArgumentException("Ne pas utiliser cette fonction", "value");
        }

        /// <summary>
        /// Runs after Clear has emptied the list, so both stores end empty.
        /// </summary>
        protected override void OnClearComplete() {
            _ListeH.Clear();
            base.OnClearComplete();
        }

        /// <summary>
        /// The key leaves the dictionary first; if the item is in the list, List.Remove then fires
        /// OnRemove, whose second removal of the same key finds nothing and does nothing.
        /// </summary>
        public void Remove(Champ value) {
            _ListeH.Remove(value.Reference);
            List.Remove(value);
        }

        public Boolean Contains(Champ value) {
            return (List.Contains(value));
        }

        protected override void OnInsert(int index, Object value) {
            if (!(value is Champ)) {
                throw new System.ArgumentException(String.Format("Le type {0} n'est pas pris en compte dans le type {1}",
                                                                 value.GetType().ToString(),
                                                                 this.GetType().ToString()));
            }
        }

        protected override void OnRemove(int index, Object value) {
            if (!(value is Champ)) {
                throw new System.ArgumentException(String.Format("Le type {0} n'est pas pris en compte dans le type {1}",
                                                                 value.GetType().ToString(),
                                                                 this.GetType().ToString()));
            }
            // Every removal, RemoveAt included, takes the key out of the map.
            _ListeH.Remove(((Champ)value).Reference);
        }

        protected override void OnSet(int index, Object oldValue, Object newValue) {
            if (!(newValue is Champ)) {
                throw new System.ArgumentException(String.Format("Le type {0} n'est pas pris en compte dans le type {1}",
                                                                 newValue.GetType().ToString(),
                                                                 this.GetType().ToString()));
            }
        }

        /// <summary>
        /// CollectionBase calls this before the insert, set and remove hooks, so a value of another
        /// type is rejected before the list changes.
        /// </summary>
        protected override void OnValidate(Object value) {
            if (!(value is Champ)) {
                throw new System.ArgumentException(String.Format("Le type {0} n'est pas pris en compte dans le type {1}",
                                                                 value.GetType().ToString(),
                                                                 this.GetType().ToString()));
            }
        }

        /// <summary>
        /// Chercher l'objet correspondant (retour Null si n'exite pas)
        /// </summary>
        public Champ ReturnObject(String Name) {
            // Unlike ReturnPos, an empty collection is an error here rather than a miss.
            if (_ListeH.Count == 0) {
                throw new Exception("ReturnObject : aucun objet dans la liste de correspondance");
            }

            try {
                // The name is trimmed and lowercased, but Add stores Reference unchanged, so only
                // items whose Reference is already trimmed and lowercase can be found. A null name
                // fails in Trim, and the catch turns that into null.
                Name = Name.Trim().ToLower();
                if (_ListeH.ContainsKey(Name)) {
                    return (_ListeH[Name]);
                }
                else {
                    return (null);
                }
            }
            catch {
                return (null);
            }
        }

        /// <summary>
        /// Chercher la position de l'objet correspondant (Retour -1 si post 0 based n'exite pas)
        /// </summary>
        public int ReturnPos(String Cle) {
            if (_ListeH.Count == 0) {
                return (-1);
            }

            // Same normalisation as ReturnObject, but there is no catch, so a null key throws.
            Cle = Cle.Trim().ToLower();
            if (_ListeH.ContainsKey(Cle)) {
                return (IndexOf(_ListeH[Cle]));
            }
            else {
                return (-1);
            }
        }

        /// <summary>
        /// Copies in current list order, so any earlier Sort shows in the array.
        /// </summary>
        public Champ[] ToArray() {
            Champ[] t = new Champ[this.Count];
            int x = 0;

            foreach (Champ matche in this) {
                t[x] = matche;
                x++;
            }
            return t;
        }

        /// <summary>
        /// Sorts the inner list directly, without the CollectionBase hooks. The dictionary holds
        /// items, not positions, so it needs no update. This form needs the items to implement
        /// IComparable.
        /// </summary>
        public virtual void Sort() { InnerList.Sort(); }

        public virtual void Sort(IComparer Comparer) { InnerList.Sort(Comparer); }

        public virtual void Sort(int Index, int Count, IComparer Comparer) { InnerList.Sort(Index, Count, Comparer); }

    }

}
