using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace QuaviZo.sources
{
    [Obfuscation(Exclude = true)]
    public class myField : INotifyPropertyChanged
    {
        #region propriétés
        public string Name
        {
            get { return name; }
            set
            {
                // Listeners are notified on every set, even when the new value equals the old one.
                name = value;
                OnPropertyChanged("Name");
            }
        }
        public string Type
        {
            get { return type; }
            set
            {
                type = value;
                OnPropertyChanged("Type");
            }
        }
        #endregion

        #region événement modification propriétés
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // The event is null while nobody has subscribed; invoking it without this check would
            // throw NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Name and Type read and write these two; writing them directly skips PropertyChanged.
        /// </summary>
        public string name = "";
        public string type = "";
        public bool notVisibleTVT = false;           // si TRUE le champ ne pourra pas être affiché sur TVT (Windows)
        public bool notVisibleWEB = false;           // si TRUE le champ ne pourra pas être affiché sur WEB 
        public bool notEditWEB = false;              // si TRUE le champ ne pourra pas être modifié sur WEB
        public bool hideColumnWEB = false;           // si TRUE la colonne ne pourra pas être affichée sur WEB et le champ n'aura pas de valeur par défaut
        public bool heritage = false;                // si TRUE ce champ est hérité de la table référente
        public string columnTitle = "";              // titre à donner à la colonne dé données sur WEB
        public int columnWidth = 0;                  // largeur de la colonne sur WEB
        public int columnMinWidth = 0;               // largeur mini de la colonne sur WEB
        public string defaultValue = "";
        public int numList = 0;
        public string tableName = "";
        public string tableField = "";
        public int tableID = 0;
        public bool obligatoire = false;
        public List<myRecord> records = new List<myRecord>();
        public List<myField> fields = new List<myField>();

        /// <summary>
        /// Copies the settings and the records, but not fields: the copy always starts with an
        /// empty sub-field list. The values are written to the backing fields, so the copy raises
        /// no PropertyChanged.
        /// </summary>
        public myField copie()
        {
            myField c = new myField();
            c.name = this.name;
            c.type = this.type;
            c.notVisibleTVT = this.notVisibleTVT;
            c.notVisibleWEB = this.notVisibleWEB;
            c.notEditWEB = this.notEditWEB;
            c.hideColumnWEB = this.hideColumnWEB;
            c.heritage = this.heritage;
            c.columnTitle = this.columnTitle;
            c.defaultValue = this.defaultValue;
            c.columnWidth = this.columnWidth;
            c.columnMinWidth = this.columnMinWidth;
            c.numList = this.numList;
            c.tableID = this.tableID;
            c.tableName = this.tableName;
            c.tableField = this.tableField;
            c.obligatoire = this.obligatoire;
            // on passe les records
            if (this.records.Count > 0)
            {
                for (int i = 0; i < this.records.Count; i++)
                {
                    // Each record goes through its own copie(), so the copy gets new record
                    // objects rather than the original's.
                    c.records.Add(this.records[i].copie());
                }
            }

            return c;
        }

    }
}
