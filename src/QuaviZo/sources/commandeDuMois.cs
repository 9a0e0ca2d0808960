using System;

namespace QuaviZo.sources
{
    /// <summary>
    /// The order of a month: its id and the month, datec being the month's name ("mai 2024").
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class commandeDuMois
    {
        public int commandId = 0;
        public string datec = "";
        public int month = 0;
        public int year = 0;
    }
}
