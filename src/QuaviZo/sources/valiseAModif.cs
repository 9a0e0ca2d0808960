using System;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    /// <summary>
    /// A batch of schedule changes: the schedules, elements and items to save, and the compteurs
    /// of those to delete.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class valiseAModif
    {
        public List<Schedule> sl = new List<Schedule>();
        public List<SElement> se = new List<SElement>();
        public List<SEItem> sei = new List<SEItem>();
        public List<int> ScheduleAVirer = new List<int>();
        public List<int> SElementAVirer = new List<int>();
        public List<int> SEItemAVirer = new List<int>();
    }
}
