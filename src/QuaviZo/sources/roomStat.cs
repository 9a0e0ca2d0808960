/*
 * Types for room occupancy statistics. roomStatsParam holds the daily hour window in minutes,
 * roomStatsDemand carries a room, a date range and the list of bookings, and roomStatsResult
 * receives totals, arrays and details. Only the records are defined here; nothing in this file
 * computes the figures.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Windows;

namespace QuaviZo.sources
{
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class roomStatsParam
    {
        /// <summary>
        /// Times are minutes since midnight: 9 * 60 = 540 and 1080 = 18 * 60, which makes a
        /// 540-minute window.
        /// </summary>
        public int hdeb = 9 * 60; //9 Heures
        public int hfin = 1080; //18 heures
        public bool week = false;
        /// <summary>
        /// Returns an independent copy, so changing the hours or the week flag on the copy leaves
        /// this instance untouched.
        /// </summary>
        public roomStatsParam copie()
        {
            roomStatsParam param = new roomStatsParam();
            param.hdeb = hdeb;
            param.hfin = hfin;
            param.week = week;

            return param;
        }

    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class roomStatsDemand
    {
        public roomStatsParam rsp = new roomStatsParam();
        public int idRoom = 0;

        /// <summary>
        /// The default range spans one year.
        /// </summary>
        public DateTime dtStart = new DateTime(2017, 1, 1);
        public DateTime dtEnd = new DateTime(2018, 1, 1);
        /// <summary>
        /// Null until it is filled; code that reads rsl has to handle null.
        /// </summary>
        public List<RoomStat> rsl = null;
        public string error = "";
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class roomStatsResult : System.ComponentModel.INotifyPropertyChanged
    {
        public roomStatsParam rsp = new roomStatsParam();
        public int idRoom = 0;
        public DateTime dtStart = new DateTime(2017, 1, 1);
        public DateTime dtEnd = new DateTime(2018, 1, 1);

        public int tranches = 0;
        /// <summary>
        /// tab and tabj start null and are not sized here; tranches is a separate count, and
        /// nothing ties it to their lengths.
        /// </summary>
        public int[] tab = null;
        public int[] tabj = null;
        public int maxMinutes = 0;
        public int totalMinutes = 0;
        public string error = "";

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this,
                      new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// MaxMinutes and TotalMinutes are XmlIgnore because they expose the maxMinutes and
        /// totalMinutes fields, which are already serialized. Each setter raises PropertyChanged,
        /// while assigning the field directly does not.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int MaxMinutes
        {
            get { return maxMinutes; }
            set { maxMinutes = value; OnPropertyChanged("MaxMinutes"); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int TotalMinutes
        {
            get { return totalMinutes; }
            set { totalMinutes = value; OnPropertyChanged("TotalMinutes"); }
        }

        /// <summary>
        /// Details are not serialized, so a result read from XML has an empty list.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<detailRoomStat> drs = new List<detailRoomStat>();

    }

    /// <summary>
    /// One booking of a room for the statistics: its day (DayOfWeek number, 0 is Sunday), start,
    /// and start and end hours in minutes since midnight, like roomStatsParam.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class RoomStat
    {
        public int jour = 0;
        public DateTime startDate = new DateTime(1900, 1, 1);
        public int hdeb = 0;
        public int hfin = 0;
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class detailRoomStat
    {
        public int id { get; set; }
        public DateTime dt { get; set; }
        public int tranche { get; set; }
        public int Value { get; set; }
    }
}
