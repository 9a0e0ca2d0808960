using System;
using System.Collections.Generic;

namespace DorvoMex.Models
{
    /// <summary>
    /// One field value of an Employee record as the browser sends it: id (record id, or ""), val,
    /// and vals, the extra values of a multi-value field.
    /// </summary>
    public class TVTField
    {
        public string id { get; set; }
        public string val { get; set; }
        public List<string> vals { get; set; }

        public TVTField()
        {
            id = "";
            val = "";
            vals = new List<string>();
        }
    }
}
