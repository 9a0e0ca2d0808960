using System;

namespace QuaviZo.sources
{
    /// <summary>
    /// One row of table usersgroups: Compteur, Name, description, log, then the group's flags,
    /// read into Rights[1] to Rights[39].
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTUserGroup
    {
        public int Compteur = 0;
        public string Name = "";
        public string description = "";
        public int log = 0;
        public bool[] Rights = new bool[40];
    }
}
