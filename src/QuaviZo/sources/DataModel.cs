/*
 * Plain records made only of properties, each with an integer compteur: a styled and ordered entry
 * with a name, date, unit and object text, a user with name, password and email, a named parameter
 * with a separate id, and a bare timestamp record. They hold no logic, and every property can be
 * read and set.
 */
using System;

namespace QuaviZo.sources
{
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class CCFUniteNotable
    {
        public int compteur { get; set; }
        public string Name { get; set; }
        public System.DateTime dt { get; set; }
        public string unite { get; set; }
        public string Objet { get; set; }
        /// <summary>
        /// Color and styleText are plain integers; nothing here defines how they are encoded.
        /// </summary>
        public int Color { get; set; }
        public int styleText { get; set; }
        public int order { get; set; }
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class CCFUser
    {
        public int compteur { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public string email { get; set; }
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class CCFParam
    {
        public int compteur { get; set; }
        public string Name { get; set; }
        public string Param { get; set; }
        public int id { get; set; }
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class CCFModified
    {
        public int compteur { get; set; }
        public DateTime dt { get; set; }
    }
}
