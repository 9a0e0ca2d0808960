/*
 * Pairs a user id with a rights value for an SElement; SElement.faitArgument writes each pair as
 * "userID:right" into argument 10 of paramSE.
 */
using System.ComponentModel;
using System.Data.SqlServerCe;
using System.Reflection;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    [Obfuscation(Exclude = true)]
    public class SElementRights : System.ComponentModel.INotifyPropertyChanged
    {
        public int _userID;
        public int _right;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public SElementRights()
        {
            _userID = 0;
            _right = 0;
        }

        /// <summary>
        /// True only when both fields match; false for null or any difference.
        /// </summary>
        public bool compare(SElementRights mi)
        {
            try
            {
                if (mi == null) return false;
                if (_userID != mi._userID) return false;
                if (_right != mi._right) return false;
            }
            catch { }

            return true;
        }
    }
}
