// Stand-in for the code's own Redmine client: the support tracker server cannot be had here, so
// every call that would reach it answers null ("not reached"), the failure value its callers test
// for. The record types hold what the callers read and write.
using System;
using System.Collections.Generic;

namespace Redmine
{
    public class RedmineClient
    {
        public RedmineClient(string host, int port, string path, bool https, string apiKey) { }

        public Users getUsers() => null;
        public Projects getProjects(bool withTrackers) => null;
        public User createUser(NewUser user) => null;
        public string associateUser(int projectId, int userId) => null;
        public Issue createIssue(NewIssue issue, string impersonateLogin) => null;
        public newUpLoad uploadFile(string fileName, string impersonateLogin) => null;
        public Issue updateUplaodIssue(NewUploadIssue upload, string impersonateLogin) => null;
    }

    public class User
    {
        public int id;
        public string login;
    }

    public class Users
    {
        public List<User> list = new List<User>();
        public int Count => list.Count;
    }

    public class Tracker
    {
        public int id;
        public string Name;
    }

    public class Project
    {
        public int id;
        public string Name;
        public List<Tracker> trackers = new List<Tracker>();
    }

    public class Projects
    {
        public List<Project> list = new List<Project>();
        public int Count => list.Count;
    }

    public class NewUser
    {
        public NewUser(string login, string firstname, string lastname, string password, string mail)
        {
            this.login = login; this.firstname = firstname; this.lastname = lastname; this.password = password; this.mail = mail;
        }

        public string login, firstname, lastname, password, mail;
    }

    public class CustomFields
    {
    }

    public class NewIssue
    {
        public NewIssue(Project project, Tracker tracker, string subject, string description)
        {
            project_id = project.id; tracker_id = tracker.id; this.subject = subject; this.description = description;
        }

        public int project_id, tracker_id, author_id;
        public string subject, description;
    }

    public class Issue
    {
        public int id;
        public DateTime created_on;
    }

    public class newUpLoad
    {
        public string token;
    }

    public class upLoad
    {
        public upLoad(string token, string filename, string description, string content_type)
        {
            this.token = token; this.filename = filename; this.description = description; this.content_type = content_type;
        }

        public string token, filename, description, content_type;
    }

    public class NewUploadIssue
    {
        public NewUploadIssue(Issue issue, upLoad upload)
        {
            this.issue = issue; uploads.Add(upload);
        }

        public Issue issue;
        public List<upLoad> uploads = new List<upLoad>();
    }
}
