/*
 * Bindable record that keeps a numbered list of IDRensItem values in _lid, along with a second
 * item list _lidInfo, picture and associated-file name lists, a name and a flag. Its compare
 * reports equality by walking _lid alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class IDRens : INotifyPropertyChanged {
        public int _numIDRens;
        public List<IDRensItem> _lid;
        public List<IDRensItem> _lidInfo;
        public List<string> _listPictures;
        public List<string> _listAssociateFiles;
        public string _realName;
        public bool _complex;

        [XmlIgnore]
        public List<IDRensItem> lid {
            get { return _lid; }
            set {
                _lid = value;
                OnPropertyChanged("lid");
            }
        }

        [XmlIgnore]
        public List<IDRensItem> lidInfo {
            get { return _lidInfo; }
            set {
                _lidInfo = value;
                OnPropertyChanged("lidInfo");
            }
        }


        [XmlIgnore]
        public int numIDRens {
            get { return _numIDRens; }
            set {
                _numIDRens = value;
                OnPropertyChanged("numIDRens");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }




        public IDRens() {
            _numIDRens = 0;
            _lid = new List<IDRensItem>();
            _lidInfo = new List<IDRensItem>();
            _listPictures = new List<string>();
            _listAssociateFiles = new List<string>();
            _realName = "";
            _complex = false;
        }

        /// <summary>
        /// Returns false for null or a different _lid length, and otherwise compares items pair by
        /// pair by position through IDRensItem.compare, so the same items in another order count as
        /// different. _lidInfo, the file lists, _realName, _complex and _numIDRens are not
        /// compared. The item comparison may also rewrite line breaks in this record's item
        /// strings.
        /// </summary>
        public bool compare(IDRens idrens) {
            bool gardeCetteLigne = true;
            if (idrens == null) return false;

            if (_lid.Count != idrens._lid.Count) return false;
            for (int i = 0; i < _lid.Count;i++) {
                if (!_lid[i].compare(idrens._lid[i])) return false;
            }
            return gardeCetteLigne;
        }
    }
}
