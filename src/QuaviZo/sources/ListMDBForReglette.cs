using System;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    /// <summary>
    /// The master database and the label ("reglette") database of one shelf side, with the file
    /// names they are saved under.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ListMDBForReglette
    {
        public myXML masterDb = null;
        public string masterDbName = "";
        public myXML regletteDb = null;
        public string regletteDbName = "";
        public int regletteDbId = 0;
    }

    /// <summary>
    /// One ListMDBForReglette per row, for the left and the right side.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ListMDBForRegletteHead
    {
        public List<ListMDBForReglette> left = new List<ListMDBForReglette>();
        public List<ListMDBForReglette> right = new List<ListMDBForReglette>();
    }
}
