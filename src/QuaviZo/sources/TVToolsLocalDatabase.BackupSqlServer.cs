/*
 * Keeps dated copies of a database file in a "backups" folder under its directory.
 * backupDatabaseSQL first runs cleanBackupDatabase, then copies the file to a name built from the
 * file name without its extension, today's date and TVT.extDB. cleanBackupDatabaseSQL builds the
 * same names for older days and deletes all but one of the files it finds. Both methods catch
 * every exception and pass its message to AjouteDebugSQL.
 */
using System;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.IO;

namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase
    {
        public void cleanBackupDatabaseSQL(String databasePath, String databaseName)
        {
            try
            {
                string pname = databaseName; // nom dur sans chemin ex: masterTVTScheduler.mdf

                List<String> listeDeFichiers = new List<String>();

                DateTime d = System.DateTime.Now;
                // With no "." in the name, pos99 is -1 and Substring(0, -1) throws, so the method
                // ends in the catch block.
                int pos99 = pname.LastIndexOf(".");
                string tool = pname.Substring(pos99 + 1);
                string databaseName9 = pname.Substring(0, pos99);

                // Starts two days back; each loop step then subtracts one day first, so the dates
                // checked run from 3 to 30 days ago, 28 days in all.
                TimeSpan ts = new TimeSpan(2, 0, 0, 0, 0);
                d = d.Subtract(ts);

                for (int i = 0; i < 28; i++)
                {
                    ts = new TimeSpan(1, 0, 0, 0, 0);
                    d = d.Subtract(ts);

                    string nomfichier = databaseName9 + "-" + d.ToString("yyyy-MM-dd") + "." + TVT.extDB;


                    string dirPathFile = databasePath + "\\backups\\" + nomfichier;

                    if (File.Exists(dirPathFile))
                    {
                        // Files are added newest first, so the last entry is the oldest found.
                        listeDeFichiers.Add(dirPathFile);
                    }
                }

                //Je supprime tous les fichiers sauf le plus ancien.
                if (listeDeFichiers.Count > 1)
                {
                    // Stops one short of Count, keeping only the oldest file; with zero or one
                    // match nothing is deleted.
                    for (int i = 0; i < (listeDeFichiers.Count - 1); i++)
                    {
                        File.Delete(listeDeFichiers[i]);
                    }
                }
            }
            catch (Exception Ex)
            {
                AjouteDebugSQL("backupDatabase error:" + Ex.Message);
            }
        }

        public void backupDatabaseSQL(String databasePath, String databaseName)
        {
            cleanBackupDatabase(databasePath, databaseName);

            try
            {
                DateTime timeDate = System.DateTime.Now;

                string pname = databaseName; // nom dur sans chemin

                int pos99 = pname.LastIndexOf(".");
                string tool = pname.Substring(pos99 + 1);
                string databaseName9 = pname.Substring(0, pos99);

                // Example: "masterTVTScheduler.mdf" on 2024-03-05 gives
                // "masterTVTScheduler-2024-03-05." followed by TVT.extDB.
                string nomfichier = databaseName9 + "-" + timeDate.ToString("yyyy-MM-dd") + "." + TVT.extDB;

                string dirPathFile = databasePath + "\\backups\\" + nomfichier;

                string databasePathFile = databasePath + "\\" + databaseName;

                // The copy happens only if today's file is absent, so later calls on the same day
                // do nothing.
                if (!File.Exists(dirPathFile))
                {
                    TVT.creeTousDirectory(dirPathFile);
                    File.Copy(databasePathFile, dirPathFile, true);
                }

            }
            catch (Exception Ex)
            {
                AjouteDebugSQL("backupDatabase error:" + Ex.Message);
            }
        }

        //*****************************************************************
        public class DatabaseFileList
        {
            public string DataName = "";
            public string LogName = "";
        }
        //******************************************************************
    }
}
