/*
 * Keeps hourBlocks ordered by start time and searches them by element, time and neighbour. Add
 * inserts each new block before the first one that starts later, so blocks sharing a start stay in
 * insertion order. The alignment searches and realCount skip blocks whose part is 5. Only the hbl
 * setter raises PropertyChanged; adding or inserting into the list does not notify.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System;


namespace QuaviZo.sources
{
    public class hourBlockList : System.ComponentModel.INotifyPropertyChanged
    {
        public List<hourBlock> _hbl = new List<hourBlock>();

        public List<hourBlock> hbl { get {  return _hbl;  } set {  _hbl = value; OnPropertyChanged("hbl"); } }

        public hourBlock Add(SElement se, DateTime start, DateTime end, int part)
        {
            hourBlock hb;
            hb = new hourBlock();

            hb = new hourBlock();
            hb.start = start;
            hb.end = end;
            hb.se = se;
            hb.part = part;
            if (hbl.Count == 0) hbl.Add(hb);
            else
            {
                int i = 0;
                // Finds the first block starting strictly later: with starts 08:00 and 09:00, a
                // new 08:00 block stops at index 1 and goes between them.
                for (i = 0; i < hbl.Count; i++)
                {
                    if (hbl[i].start > start)
                    {
                        break;
                    }
                }
                // When i is 0 the new block starts earliest and is inserted at the front.
                if (i == hbl.Count)
                {
                    hbl.Add(hb);
                }
                else
                {
                    hbl.Insert(i, hb);
                }
            }
            return hb;
        }

        /// <summary>
        /// Returns the index of the first block holding the same SElement instance with part p, -1
        /// when none matches, and 0 when the list is empty.
        /// </summary>
        public int chercheHourBlock(SElement s, int p)
        {
            if (hbl.Count == 0) return 0;
            else
            {
                for (int i = 0; i < hbl.Count; i++)
                {
                    if (hbl[i]._se == s && hbl[i]._part == p)
                    {
                        return (i);
                    }
                }
                return (-1);
            }
        }

        /// <summary>
        /// Returns the index of the last block starting at or before dt, or 0 when dt precedes
        /// every block or the list is empty. With starts 08:00, 09:00 and 10:00, dt 09:30 gives 1.
        /// </summary>
        public int cherchePlace(DateTime dt)
        {
            if (hbl.Count == 0) return 0;
            else
            {
                for (int i = 0; i < hbl.Count; i++)
                {
                    if (dt < hbl[i].start)
                    {
                        if (i > 0) return (i - 1);
                        else return (0);
                    }
                }
                if (hbl.Count > 0) return (hbl.Count - 1);
                else
                    return (0);
            }
        }

        /// <summary>
        /// Walks back from place, inclusive, to the front and returns the first block whose element
        /// has _modeCycle1 set, else 0; place must be a valid index and each block in that range
        /// must have an element.
        /// </summary>
        public int chercheDernierCycle(int place)
        {
            if (hbl.Count == 0) return 0;
            else
            {
                for (int i = place; i >= 0; i--)
                {
                    if (hbl[i]._se._modeCycle1) // ecrasement possible par des contents
                    {
                        return (i);
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Blocks are equal when start, end and part match; the element is not compared.
        /// </summary>
        public bool compareHourBlocks(hourBlock hb1, hourBlock hb2)
        {
            bool ok = false;

            if (hb1._start == hb2._start && hb1._end == hb2._end && hb1._part == hb2._part) return (true);

            return (ok);
        }

        /// <summary>
        /// Finds the first block equal to hb, then scans back for the nearest block with part other
        /// than 5 and returns the index after it. With parts 1, 5, 5 before hb at index 3, it
        /// returns 1. Returns 0 when hb is first, and -1 when hb is absent or only part 5 blocks
        /// precede it.
        /// </summary>
        public int chercheHoraireAlignerAvant(hourBlock hb)
        {
            if (hbl.Count == 0) return (-1);
            else
            {
                for (int i = 0; i < hbl.Count; i++)
                {
                    if (compareHourBlocks(hbl[i], hb))
                    {
                        if (i == 0)
                        {
                            return (0);
                        }
                        for (int j = i - 1; j >= 0; j--)
                        {
                            if (hbl[j].part != 5)
                            {
                                return (j + 1);
                            }
                        }
                        return (-1);
                    }
                }
                return (-1);
            }
        }

        /// <summary>
        /// Finds the first block equal to hb and returns one past the index of the next block whose
        /// part is not 5: with hb at 1, a part 5 block at 2 and a part 1 block at 3, it returns 4.
        /// Returns 0 when hb is last or no such block follows, and -1 when hb is absent.
        /// </summary>
        public int chercheHoraireAlignerApres(hourBlock hb)
        {
            if (hbl.Count == 0) return (-1);
            else
            {
                for (int i = 0; i < hbl.Count; i++)
                {
                    if (compareHourBlocks(hbl[i], hb))
                    {
                        if (i == hbl.Count - 1)
                        {
                            return (0);
                        }
                        for (int j = i + 1; j < hbl.Count; j++)
                        {
                            if (hbl[j].part != 5)
                            {
                                return (j + 1);
                            }
                        }
                        return (0);
                    }
                }
                return (-1);
            }
        }

        /// <summary>
        /// Counts the blocks whose part is not 5.
        /// </summary>
        public int realCount()
        {
            if (hbl.Count == 0) return 0;
            else
            {
                int t = 0;
                for (int i = 0; i < hbl.Count; i++)
                {
                    if (hbl[i].part != 5)
                    {
                        t++;
                    }
                }
                return t;
            }
        }

        // événement PropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // méthode OnPropertyChanged
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
