using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using QuaviZo.sources;

namespace everyWhereDatabase
{
    // Fields, constructor and small helpers shared by every part of the class.
    public partial class TVToolsEveryWhereDatabase
    {
        public int ok = 0; // 1 once connected (set by the caller or by chargeOptionsSQL)
        public string myConnectionString = "";
        public int typeBase = 2; // 1 = SQL Server Compact (.sdf), 2 = SQL Server, as connectToDatabases
        public int optionsNumber = 30; // same layout as TVTOptionsEVW
        public string[] bufSX = new string[30];
        public int[] bufVX = new int[30];

        // sqlOptions and sqlPrefix are kept by masterTVTClass; no query of this class uses them.
        public TVToolsEveryWhereDatabase(string connection, int typeBase1, string sqlOptions1, string sqlPrefix1, ref string error)
        {
            myConnectionString = connection ?? "";
            typeBase = typeBase1;
            for (int i = 0; i < optionsNumber; i++) bufSX[i] = "";
        }

        public void AjouteDebug(string mes)
        {
            System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString() + ":" + mes);
        }

        public int myIntParse(string s)
        {
            int res = 0;
            int.TryParse(s, out res);
            return res;
        }

        public string getArgument(string source, int num)
        {
            return basicParametersClass.getArgument(source, num);
        }

        /// <summary>
        /// Reads the company licence key: CryptorEngine decodes it into seven comma fields followed
        /// by a hash of them (sum of the characters). False when the key cannot be decoded or the
        /// hash is wrong.
        /// </summary>
        public bool extraitMatru(string key, ref string f1, ref string f2, ref string f3, ref string f4, ref string f5, ref string f6, ref string f7, ref string errorT)
        {
            f1 = ""; f2 = ""; f3 = ""; f4 = ""; f5 = ""; f6 = ""; f7 = "";
            try
            {
                string cr = (key == null || key == "") ? "" : CryptorEngine.Decrypt(key, true);
                int pos = (cr == null) ? -1 : cr.LastIndexOf(',');
                if (pos == -1) return false;
                string datas = cr.Substring(0, pos);
                uint somme = 0;
                foreach (char c in datas) somme += c;
                if (somme != UInt16.Parse(cr.Substring(pos + 1))) return false;
                string[] p = datas.Split(new char[] { ',' }, 7);
                if (p.Length < 7) return false;
                f1 = p[0]; f2 = p[1]; f3 = p[2]; f4 = p[3]; f5 = p[4]; f6 = p[5]; f7 = p[6];
                return true;
            }
            catch (Exception ex)
            {
                errorT = "extraitMatru error: " + ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Licence key (column key of Companies) of a company, "0" when none.
        /// </summary>
        public string searchKey(int id, ref string errorT)
        {
            if (typeBase != 1) return searchKeySQL(id, ref errorT);
            string retour = "0";
            if (ok != 1) return retour;
            try
            {
                using (SqlCeConnection myConnection = new SqlCeConnection(myConnectionString))
                {
                    myConnection.Open();
                    SqlCeCommand myCommand = new SqlCeCommand("SELECT * FROM Companies WHERE Companies.companyID=@id;");
                    myCommand.Parameters.AddWithValue("@id", id);
                    myCommand.Connection = myConnection;
                    SqlCeDataReader reader = myCommand.ExecuteReader();
                    if (reader.Read()) retour = reader["key"].ToString();
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                errorT = e.Message;
            }
            return retour;
        }

        /// <summary>
        /// Adds company i of the full lists, then its sub-companies and theirs (master_companyID
        /// pointing at it).
        /// </summary>
        public void getCompaniesList1(ref List<int> id, ref List<int> master, ref List<string> name, int i, List<int> allId, List<int> allMaster, List<string> allName)
        {
            if (id.Contains(allId[i])) return;
            id.Add(allId[i]);
            master.Add(allMaster[i]);
            name.Add(allName[i]);
            for (int j = 0; j < allId.Count; j++)
            {
                if (allMaster[j] == allId[i]) getCompaniesList1(ref id, ref master, ref name, j, allId, allMaster, allName);
            }
        }

        public TVToolsResponseGetCompaniesEVW getCompaniesListEVW(int companyID, ref string errorT)
        {
            if (typeBase == 1) return getCompaniesListEVWCE(companyID, ref errorT);
            return getCompaniesListEVWSQL(companyID, ref errorT);
        }

        public List<TVToolsResponseComputersEVW> getPlayerPCList1(int[] companyIDs, ref string errorT)
        {
            if (typeBase == 1) return getPlayerPCList1CE(companyIDs, ref errorT);
            return getPlayerPCList1SQL(companyIDs, ref errorT);
        }

        public bool saveComputerScheduleLevel(int idComputer, int idLevel, string levelName, ref string errorT)
        {
            if (typeBase == 1) return saveComputerScheduleLevelCE(idComputer, idLevel, levelName, ref errorT);
            return saveComputerScheduleLevelSQL(idComputer, idLevel, levelName, ref errorT);
        }
    }
}
