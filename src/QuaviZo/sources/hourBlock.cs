/*
 * Places one part of an SElement on the schedule grid, with start and end times, a part number and
 * layout values. top and height map times of day to vertical offsets measured from
 * ScheduleSettings.startHour, treating earlier hours as belonging to the next day, and width comes
 * from ScheduleSettings.DayColumnWidth. The top setter does nothing and the height and width
 * setters only raise PropertyChanged, so bound views always read computed values.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace QuaviZo.sources
{
    [Obfuscation(Exclude = true)]
    public class hourBlock : System.ComponentModel.INotifyPropertyChanged
    {
        public DateTime _start;
        public DateTime _end;
        public SElement _se;
        public int _part;
        /// <summary>
        /// When 1, height returns the fixed ScheduleSettings.extentedHeightSchedulerElement instead
        /// of the computed span.
        /// </summary>
        public int extended = 0;
        public double _height;
        /// <summary>
        /// Added to top and subtracted from height, so a correction moves the upper edge while the
        /// lower edge stays put.
        /// </summary>
        public double _correction = 0.0;

        public DateTime start { get { return _start; } set { _start = value; OnPropertyChanged("start"); } }
        public DateTime end { get { return _end; } set { _end = value; OnPropertyChanged("end"); } }
        public SElement se { get { return _se; } set { _se = value; OnPropertyChanged("se"); } }
        public int part { get { return _part; } set { _part = value; OnPropertyChanged("part"); } }
        public double top 
        { get {
                    double i;
                    // Hours before startHour count as the next day: with startHour 6, a start of
                    // 02:00 becomes 26 hours, 93600 seconds, before the offset is taken off.
                    if (start.Hour < ScheduleSettings.startHour)
                    {
                        i = ((start.Hour + 24) * 3600) + (start.Minute * 60) + (start.Second);
                    }
                    else
                    {
                        i = ((start.Hour) * 3600) + (start.Minute * 60) + (start.Second);
                    }
                    i -= (ScheduleSettings.startHour * 3600);

                    double e;
                    int ee = ((end.Hour) * 3600) + (end.Minute * 60) + (end.Second);
                    if (ee > (ScheduleSettings.startHour * 3600))
                    {
                        e = ee;
                    }
                    else
                    {
                        e = ee + (24 * 3600);
                    }
                    e -= (ScheduleSettings.startHour * 3600);

                    // att is the pixel height of the full range. With TimeSlot 900, nbHours 24,
                    // slice height 20, startHour 6 and a start of 07:30, att is 4 * 24 * 20 =
                    // 1920, i is 5400 and top is 1920 * 5400 / 86400 = 120.
                    double att = (((3600.0 / ScheduleSettings.TimeSlot) * ScheduleSettings.nbHours) * ScheduleSettings.TimeSlotSliceHeight);
                    double b = (att * i / (ScheduleSettings.nbHours * 3600));

                    if (_correction != 0.0) b += _correction;
                    return (b); 
                } 
                set
                {}
        }
        public double height 
        { get {
                    if (extended==1) 
                    {
                        // forcer la hauteur
                        return (ScheduleSettings.extentedHeightSchedulerElement);
                    }
                    else
                    {
                        // calculer la hauteur
                        double i;
                        if (start.Hour < ScheduleSettings.startHour)
                        {
                            i = ((start.Hour+24) * 3600) + (start.Minute * 60) + (start.Second);
                        }
                        else
                        {
                            i = ((start.Hour) * 3600) + (start.Minute * 60) + (start.Second);
                        }
                        i -= (ScheduleSettings.startHour*3600);

                        double e;
                        int ee = ((end.Hour) * 3600) + (end.Minute * 60) + (end.Second);
                        // An end exactly at startHour is not greater, so it moves a day forward
                        // and marks the end of the range.
                        if (ee > (ScheduleSettings.startHour * 3600))
                        {
                            e =  ee;
                        }
                        else
                        {
                            e = ee + (24 * 3600);
                        }
                        e-=(ScheduleSettings.startHour*3600);

                        double att = (((3600.0 / ScheduleSettings.TimeSlot) * ScheduleSettings.nbHours) * ScheduleSettings.TimeSlotSliceHeight);
                        double b = (att * i / (ScheduleSettings.nbHours * 3600));
                        // Continuing the example, an end of 08:00 gives e = 7200 and h = 160 - 120
                        // = 40.
                        double h = (att * e / (ScheduleSettings.nbHours * 3600));
                        h -= b;

                        if (_correction != 0.0) h -= _correction;
                        // Blocks whose part is not 5 get at least 50, so the 40 above becomes 50;
                        // part 5 blocks keep their exact height.
                        if (_part != 5)
                        {
                            if (h < 50) h = 50;
                        }

                        return (h);
                    } 
                }
                set
                {
                	OnPropertyChanged("height");
                }
        }
        public double width {
            get
            {
                return ScheduleSettings.DayColumnWidth;
            }
            set
            {
                OnPropertyChanged("width");
            }
        }
        /// <summary>
        /// Copies start, end, se and part only; extended, _correction and _height keep their
        /// defaults, and both blocks share the same SElement.
        /// </summary>
        public hourBlock copiehb()
        {
            hourBlock hb1 = new hourBlock();
            hb1._start = this._start;
            hb1._end = this._end;
            hb1._se = this._se;
            hb1._part = this._part;
            return hb1;
        }
        // événement PropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // and the OnPropertyChanged method
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
