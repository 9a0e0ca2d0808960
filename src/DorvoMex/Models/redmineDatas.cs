using System;

namespace DorvoMex.Models
{
    /// <summary>What the support tracker was last read to hold: its client, users, projects and the "Support" tracker.</summary>
    public class redmineDatas
    {
        public Redmine.RedmineClient r;
        public Redmine.Users rus;
        public Redmine.Projects projects;
        public Redmine.Project proj;
        public Redmine.Tracker tracker;
        public DateTime lastDone;

        /// <summary>The tracker's user of that login, or null.</summary>
        public Redmine.User getUser(string login)
        {
            if (rus == null || login == null) return null;
            return rus.list.Find(u => string.Equals(u.login, login, StringComparison.OrdinalIgnoreCase));
        }
    }
}
