/*
 * Runs a screen wall laid out as rows of screens, using the settings kept in a database media
 * item's special-type parameter. Both methods read the same keys: row count (34), screens per row
 * (35), a schedule level id (first part of 5) and a base64 JSON device list (3). Both then find
 * the child schedule level named after the media item's level plus "_Diffusion", whose children
 * RowN_Left and RowN_Right must number exactly rows times screens per row. Slot i means the same
 * screen in three places: device entry i, diffusion child i and computer entry i, which sits in
 * row i / perRow + 1 and is left when i % perRow is 0. handleModifSpecialType16 fills in missing
 * device ids by computer name, moves devices onto their slot's level and rewrites the parameter
 * string. handleCommandSpecialType16 either publishes the diffusion schedule (command 1) or checks
 * levels and sends a configuration command to the online devices (command 2).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Newtonsoft.Json;
using QuaviZo.sources;
using DorvoMex.Models;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Returns "OK" or a string starting with "Error: ". Each failed check has its own numbered
        /// code, and any thrown exception becomes "Error: exception": a non-numeric setting, bad
        /// base64 or a failing network call. Only com 1 and com 2 act on devices. Any other value
        /// runs the checks and the device lookup and then returns "OK".
        /// </summary>
        private  string handleCommandSpecialType16(myViewBag v,int com, int databaseID)
        {
            //this is a list view with format 16
            try
            {
                AjouteDebug("handleCommandSpecialType16 com=" + com + " databaseId=" + databaseID);

                // The full name is used twice: in the access check and as the relative path under
                // the databases folder.
                string fullMediaItemName = getFullMediaItemName1(v, databaseID, "");
                // Trailing backslashes are stripped so that the name can be appended to the folder
                // path. For example, "Stores\Layout\" becomes "Stores\Layout".
                fullMediaItemName = fullMediaItemName.TrimEnd(new[] { '\\' });
                // A null result from the access check, called with argument 5, counts as a refusal
                // and stops the method before any file access.
                if (verifyIfUserCanAccessMedia(v,fullMediaItemName,5) == null)
                {
                    AjouteDebug("handleCommandSpecialType16 error0 " + fullMediaItemName);
                    return "Error: error0";
                }
                // The database file lives under MediasDir\misc\databases\ followed by the media
                // item's full name.
                string filename = v.MediasDir + "\\misc\\databases\\" + fullMediaItemName;
                AjouteDebug("handleCommandSpecialType16 filename=" + filename);
                if (System.IO.File.Exists(filename) == false)
                {
                    AjouteDebug("handleCommandSpecialType16 cannot find it");
                    return "Error: error1";
                }
                myXML res = new myXML();
                // loadMyXML returns the loaded object, which replaces the empty instance created
                // on the line above. A null result means the file could not be read.
                res = res.loadMyXML(filename);
                if (res == null)
                {
                    AjouteDebug("handleCommandSpecialType16 cannot load " + filename);
                    return "Error: error2";
                }
                // The layout is refused unless there are at least two fields and the first field
                // has at least one record.
                if (res.fields == null || res.fields.Count < 2 || res.fields[0].records == null || res.fields[0].records.Count == 0)
                {
                    AjouteDebug("handleCommandSpecialType16 nothing in " + filename);
                    return "Error: error3";
                }
                // An empty key 34 leaves zero rows, which is rejected later as error7. A
                // non-numeric value makes int.Parse throw, and the outer catch returns "Error:
                // exception".
                string argument = getArgument(res.specialTypeParameter, 34);
                AjouteDebug("handleCommandSpecialType16 param34=" + argument);
                int rowNumber = 0;
                if (argument != "")
                {
                    rowNumber = int.Parse(argument);
                }
                argument = getArgument(res.specialTypeParameter, 35);
                AjouteDebug("handleCommandSpecialType16 param35=" + argument);
                int numberByRow = 0;
                if (argument != "")
                {
                    numberByRow = int.Parse(argument);
                }
                // The master media item's level field holds the id of another media item. That
                // item's name becomes the base of the diffusion level name.
                MediaItems miMasterDB = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, databaseID);
                if (miMasterDB == null)
                {
                    AjouteDebug("handleCommandSpecialType16 miMasterDB == null");
                    return "Error: error4";
                }
                MediaItems miLevel = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, miMasterDB.level);
                if (miLevel == null)
                {
                    AjouteDebug("handleCommandSpecialType16 miLevel == null");
                    return "Error: error5";
                }
                int scheduleLevelID = 0;
                // Key 5 must split on commas into exactly two parts, and only the first part is
                // used as the schedule level id. For example, "12,7" gives 12, while "12" or
                // "12,7,3" returns error6.
                string param5 = getArgument(res.specialTypeParameter, 5);
                AjouteDebug("handleCommandSpecialType16 param5=" + argument);
                if (param5 != "")
                {
                    List<string> mylist2 = param5.Split(',').ToList();
                    if (mylist2 == null || mylist2.Count != 2)
                    {
                        AjouteDebug("handleCommandSpecialType16 error6");
                        return "Error: error6";
                    }
                    scheduleLevelID = int.Parse(mylist2[0]);
                }
                AjouteDebug("handleCommandSpecialType16 rowNumber=" + rowNumber + " numberByRow=" + numberByRow + " scheduleLevelID=" + scheduleLevelID);
                // Rows, screens per row and the schedule level must all be non-zero before any
                // schedule lookup is made.
                if (scheduleLevelID == 0 || rowNumber == 0 || numberByRow == 0)
                {
                    return "Error: error7";
                }
                // Querying with 0 only confirms that the schedule level exists; putArgument is
                // then called on the first match.
                List<ScheduleLevels> mysl = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, scheduleLevelID, 0, "");
                if (mysl == null || mysl.Count == 0)
                {
                    AjouteDebug("handleCommandSpecialType16 schedule level not found");
                    return "Error: error8";
                }
                ScheduleLevels sl = mysl[0];
                sl.putArgument();
                // For a level media item named "Lobby", the method searches for "Lobby_Diffusion"
                // among the children of scheduleLevelID (queried with 1). The match ignores case.
                string slName = miLevel.name + "_Diffusion";
                bool foundSL = false;
                int slID = 0;
                ScheduleLevels mysl2 = null;
                List<ScheduleLevels> mysll1 = null;
                var mysll = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, scheduleLevelID, 1, "");
                if (mysll != null && mysll.Count > 0)
                {
                    for (int i2 = 0; i2 < mysll.Count; i2++)
                    {
                        if (mysll[i2].name.ToLower() == slName.ToLower())
                        {
                            AjouteDebug("handleCommandSpecialType16 trouvé SL:" + slName);
                            // These children of the diffusion level are the per-screen levels.
                            // Later code reads them by slot index.
                            mysll1 = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, mysll[i2].compteur, 1, "");
                            if (mysll1 != null && mysll1.Count > 0)
                            {
                                // foundSL is set only in this branch, so any screens-per-row value
                                // other than 2 ends in error9.
                                if (numberByRow == 2)
                                {
                                    int j2 = 0;
                                    // Each row from 1 to rowNumber needs both RowN_Left and
                                    // RowN_Right. The first incomplete row breaks the loop with j2
                                    // below rowNumber. For example, with 3 rows and Row2_Right
                                    // missing, j2 stops at 1 and foundSL stays false.
                                    for (j2 = 0; j2 < rowNumber; j2++)
                                    {
                                        bool foundL = false; bool foundR = false;
                                        int j3 = j2 + 1;
                                        string sl3 = "Row" + j3 + "_Left";
                                        string sl4 = "Row" + j3 + "_Right";
                                        for (int i3 = 0; i3 < mysll1.Count; i3++)
                                        {
                                            if (mysll1[i3].name.ToLower() == sl3.ToLower())
                                            {
                                                AjouteDebug("handleCommandSpecialType16 trouvé:" + sl3);
                                                foundR = true;
                                            }
                                            if (mysll1[i3].name.ToLower() == sl4.ToLower())
                                            {
                                                AjouteDebug("handleCommandSpecialType16 trouvé:" + sl4);
                                                foundL = true;
                                            }                                            
                                        }
                                        if (foundL == false || foundR == false)
                                            break;
                                    }
                                    if (j2 >= rowNumber)
                                        foundSL = true;
                                }
                            }
                            // The first child whose name matches ends the search, even when the
                            // row check failed. Its compteur becomes the diffusion level used for
                            // publishing.
                            mysl2 = mysll[i2];
                            mysl2.putArgument();
                            slID = mysl2.compteur;
                            break;
                        }
                    }
                }
                if (!foundSL)
                {
                    AjouteDebug("handleCommandSpecialType16 foundSL=false");
                    return "Error: error9";
                }
                int total = numberByRow * rowNumber;
                // The exact count lets mysll1[i2] be read for every slot. For example, 3 rows × 2
                // screens needs exactly 6 children, so a seventh child returns error10.
                if (mysll1 == null || mysll1.Count != total)
                {
                    AjouteDebug("handleCommandSpecialType16 mysll1 problem");
                    return "Error: error10";
                }
                bool changeParam = false;
                AjouteDebug("handleCommandSpecialType16 res.specialTypeParameter=" + res.specialTypeParameter);
                argument = getArgument(res.specialTypeParameter, 3);
                AjouteDebug("handleCommandSpecialType16 param=" + argument);
                // Key 3 is base64 of UTF-8 JSON. When it is empty, parses to null or lists no
                // devices, all device work is skipped and the method returns "OK".
                if (argument != "")
                {
                    byte[] data = Convert.FromBase64String(argument);
                    argument = System.Text.Encoding.UTF8.GetString(data);
                    var objr = JsonConvert.DeserializeObject<masterSpecialTypeParameterParam3Head>(argument);
                    if (objr != null)
                    {
                        AjouteDebug("handleCommandSpecialType16 objr=" + SerializeObject(objr));
                        if (objr.devices != null && objr.devices.Count() > 0)
                        {
                            AjouteDebug("handleCommandSpecialType16 A1 objr.devices.Count()=" + objr.devices.Count() + "  total=" + total);
                            // The JSON must carry exactly one device entry per slot, in slot
                            // order.
                            if (objr.devices.Count() != total)
                            {
                                AjouteDebug("handleCommandSpecialType16 bjr.devices.Count()=" + objr.devices.Count() + " != numberByRow * rowNumber=" + total);
                                return "Error: error11";
                            }
                            // These computers are matched to device entries by counterID.
                            var computers = v.myTELREVEXHelper.connectToEveryWhere();
                            if (computers == null)
                            {
                                AjouteDebug("handleCommandSpecialType16 computers=null");
                                return "Error: error12";
                            }
                            string searchName = "";
                            // The prefix comes from the first device name: "Shop_Row1_Left" gives
                            // "Shop". Here the rebuilt names appear only in debug messages.
                            if (objr.devices[0].deviceName != "" && objr.devices[0].deviceName.Contains("_Row1_Left"))
                            {
                                searchName = objr.devices[0].deviceName.Replace("_Row1_Left", "");
                            }

                            AjouteDebug("handleCommandSpecialType16 searchName=" + searchName);
                            // A connection with a false status stops the method with error15
                            // before player states are requested.
                            everyWhereConnection myEveryWhereConnection = configureEVW(v, true);
                            if (myEveryWhereConnection.status == false)
                            {
                                AjouteDebug("handleCommandSpecialType16 cannot get everyWhereConnection");
                                return "Error: error15";
                            }
                            // Player states are fetched for the connection's company. If the call
                            // reports an error or returns nothing, ppc stays null, no device
                            // counts as found, mycount stays 0 and nothing is published or sent.
                            var rr1 = myEveryWhereConnection.oserviceEVW.getPlayerPCState2(new int[] { myEveryWhereConnection.EVWCompanyID });
                            List<PlayerPCState> ppc = null;
                            if (rr1.error == null)
                            {
                                if (rr1.res != null)
                                {
                                    ppc = new List<PlayerPCState>();
                                    ppc = (List<PlayerPCState>)v.myTELREVEXHelper.DeserializeObjectString(rr1.res, ppc);
                                }
                            }
                            List<TVToolsResponseComputersEVW> mycomp = new List<TVToolsResponseComputersEVW>();
                            int mycount = 0;
                            // Slot to position example, with 2 screens per row: i2 = 3 gives row 3
                            // / 2 + 1 = 2 and deviceNumber 1, so the slot is "_Row2_Right".
                            for (int i2 = 0; i2 < total; i2++)
                            {
                                int deviceId = 0;
                                // An empty id leaves deviceId at 0. The slot then gets a null
                                // entry and both commands skip it.
                                if (objr.devices[i2].deviceId != "")
                                {
                                    deviceId = int.Parse(objr.devices[i2].deviceId);
                                }
                                int rowNumber2 = i2 / numberByRow;
                                rowNumber2++;
                                int deviceNumber = i2 % numberByRow;
                                string seqName = "";
                                if (numberByRow == 2)
                                {
                                    if (deviceNumber == 0)
                                        seqName = "_Row" + rowNumber2 + "_Left";
                                    else
                                        seqName = "_Row" + rowNumber2 + "_Right";
                                }
                                string fullName = "";
                                if (searchName != "")
                                {
                                    fullName = searchName + seqName;
                                }
                                if (deviceId == 0)
                                {
                                    mycomp.Add(null);
                                    AjouteDebug("handleCommandSpecialType16 no device is set for level " + fullName);
                                    continue;
                                }
                                bool foundppc = false;
                                AjouteDebug("handleCommandSpecialType16 i=" + i2 + " did=" + deviceId + " fullName=" + fullName + " computers.Count=" + computers.Count);
                                // Each computer whose counterID equals the device id is appended
                                // to mycomp. The loops that follow read mycomp by slot index, so
                                // they expect one entry per slot.
                                for (int j = 0; j < computers.Count; j++)
                                {
                                    if (computers[j].counterID == deviceId)
                                    {
                                        mycomp.Add(computers[j]);
                                        ScheduleLevels slevel0 = mysll1[i2];
                                        // For command 2, the device's current level must equal its
                                        // slot's diffusion child. A mismatch returns an error
                                        // naming the device and the expected level.
                                        if (com == 2)
                                        {
                                            if (computers[j].level != slevel0.compteur)
                                            {
                                                string outp = "device " + objr.devices[i2].deviceName + " not assigned to good level " + slevel0.fullName + " please save record again.";
                                                AjouteDebug("handleCommandSpecialType16 " + outp);
                                                return "Error: " + outp;
                                            }
                                        }
                                        if (ppc != null && ppc.Count > 0)
                                        {
                                            // Every player state entry with the device's id marks
                                            // the device as found and raises mycount.
                                            for (int k = 0; k < ppc.Count; k++)
                                            {
                                                if (ppc[k].id == deviceId)
                                                {
                                                    foundppc = true;
                                                    mycount++;
                                                    AjouteDebug("handleCommandSpecialType16 trouvé device " + objr.devices[i2].deviceName + " state=" + ppc[k].state);
                                                }
                                            }
                                        }
                                    }
                                }
                                // When a device is missing from the player state list, null is
                                // added. If the device matched a computer above, that entry is
                                // replaced by null, so the slot keeps a single entry in mycomp.
                                if (foundppc == false)
                                {
                                    if (mycomp.Count > i2)
                                        mycomp[i2] = null;
                                    else
                                        mycomp.Add(null);
                                    AjouteDebug("handleCommandSpecialType16 device with id=" + deviceId + " name=" + objr.devices[i2].deviceName + "cannot be found for level " + fullName);
                                }

                            }
                            AjouteDebug("handleCommandSpecialType16 trouvé " + mycount + "devices");
                            // Nothing is published or sent unless at least one device appears in
                            // the player state list.
                            if (mycount > 0)
                            {
                                if (com == 1)
                                {
                                    string cmd = "";
                                    // Builds a device-to-level list of "counterID,levelCompteur"
                                    // pairs joined by ";". For example, devices 41 and 42 on
                                    // levels 301 and 302 give "41,301;42,302". Null slots are left
                                    // out.
                                    for (int i2 = 0; i2 < total; i2++)
                                    {
                                        if (mycomp[i2] != null)
                                        {
                                            var slevela = mysll1[i2];
                                            if (cmd != "")
                                                cmd += ";";
                                            cmd += mycomp[i2].counterID + "," + slevela.compteur;
                                        }
                                    }
                                    // The list is passed to publishSchedule together with the
                                    // diffusion level found earlier.
                                    publishSchedule(v, 1, mysl2.compteur, 0, mysl2, 0, 1, "", "", "", cmd);
                                }
                                if (com == 2)
                                {
                                    // The first non-null slot's id goes into the command text.
                                    // Every non-null slot's id is a target of the send.
                                    int foundboxid = 0;
                                    List<int> myppc2 = new List<int>();
                                    for (int j = 0; j < total; j++)
                                    {
                                        if (mycomp[j] != null)
                                        {
                                            if (foundboxid == 0)
                                            {
                                                foundboxid = mycomp[j].counterID;
                                            }
                                            myppc2.Add(mycomp[j].counterID);
                                        }
                                    }

                                    string com2 = com2 = "092¤websocketconfig PLAYER:" + foundboxid + " master";
                                    // The command is framed as "1!" + connection number + "!" +
                                    // body, the same framing used for the level change command in
                                    // handleModifSpecialType16.
                                    com2 = "1!" + myEveryWhereConnection.myNumID + "!" + com2;
                                    AjouteDebug("handleCommandSpecialType16 send for " + mycount + " com:" + com2);
                                    myEveryWhereConnection.oserviceEVW.sendCommandPPCDebut1(myppc2.ToArray(), com2, myEveryWhereConnection.myNumID);
                                }

                            }
                        }
                    }
                }
                // Also reached when key 3 held no devices or no device was found online, since
                // those paths skip the device work.
                AjouteDebug("handleCommandSpecialType16 all is OK");
                return "OK";
            }
            catch (Exception ex)
            {
                AjouteDebug("handleCommandSpecialType16 Exception error:" + ex.Message.ToString());
                // This catch covers every step above, including parse failures and calls to the
                // remote service.
                return "Error: exception";
            }
        }
        /// <summary>
        /// Returns true only when it has filled in at least one missing device id; in that case
        /// res.specialTypeParameter has been rewritten in place. Level reassignments made along the
        /// way do not change the result. Every failed check, and any exception, yields false.
        /// </summary>
        private bool handleModifSpecialType16(myViewBag v, myXML res, string oldParam, int databaseID)
        {
            //this is a list view with format 16
            try
            {
                // An empty parameter string returns false with no work done.
                if (res.specialTypeParameter != "")
                {
                    AjouteDebug("handleModifSpecialType16 res.specialTypeParameter=" + res.specialTypeParameter);
                    // Key 34 is parsed with the same rules as in handleCommandSpecialType16. Empty
                    // gives 0, and non-numeric text throws and is caught as false.
                    string argument = getArgument(res.specialTypeParameter, 34);
                    AjouteDebug("handleModifSpecialType16 param34=" + argument);
                    int rowNumber = 0;
                    if (argument != "")
                    {
                        rowNumber = int.Parse(argument);
                    }
                    argument = getArgument(res.specialTypeParameter, 35);
                    AjouteDebug("handleModifSpecialType16 param35=" + argument);
                    int numberByRow = 0;
                    if (argument != "")
                    {
                        numberByRow = int.Parse(argument);
                    }
                    // As in handleCommandSpecialType16, the name of the master item's level media
                    // item is the base of the diffusion level name.
                    MediaItems miMasterDB = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, databaseID);
                    if (miMasterDB == null)
                    {
                        AjouteDebug("handleModifSpecialType16 miMasterDB == null");
                        return false;
                    }
                    MediaItems miLevel = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, miMasterDB.level);
                    if (miLevel == null)
                    {
                        AjouteDebug("handleModifSpecialType16 miLevel == null");
                        return false;
                    }
                    int scheduleLevelID = 0;
                    // Key 5 must again split into exactly two parts. A wrong count returns false
                    // without a debug message.
                    string param5 = getArgument(res.specialTypeParameter, 5);
                    AjouteDebug("handleModifSpecialType16 param5=" + argument);
                    if (param5 != "")
                    {
                        List<string> mylist2 = param5.Split(',').ToList();
                        if (mylist2 == null || mylist2.Count != 2)
                        {
                            return false;
                        }
                        scheduleLevelID = int.Parse(mylist2[0]);
                    }
                    AjouteDebug("handleModifSpecialType16 rowNumber=" + rowNumber + " numberByRow=" + numberByRow + " scheduleLevelID=" + scheduleLevelID);
                    // Zero rows, zero screens per row or a missing level id returns false before
                    // any schedule query.
                    if (scheduleLevelID == 0 || rowNumber == 0 || numberByRow == 0)
                    {
                        return false;
                    }
                    List<ScheduleLevels> mysl = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, scheduleLevelID, 0, "");
                    if (mysl == null || mysl.Count == 0)
                    {
                        AjouteDebug("handleModifSpecialType16 schedule level not found");
                        return false;
                    }
                    ScheduleLevels sl = mysl[0];
                    sl.putArgument();
                    // The diffusion level search and the row check below repeat those in
                    // handleCommandSpecialType16, so only two screens per row can pass.
                    string slName = miLevel.name + "_Diffusion";
                    bool foundSL = false;
                    int slID = 0;
                    ScheduleLevels mysl2 = null;
                    List<ScheduleLevels> mysll1 = null;
                    var mysll = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, scheduleLevelID, 1, "");
                    if (mysll != null && mysll.Count > 0)
                    {
                        for (int i = 0; i < mysll.Count; i++)
                        {
                            if (mysll[i].name.ToLower() == slName.ToLower())
                            {
                                AjouteDebug("createZenbetecVitrine trouvé SL:" + slName);
                                mysll1 = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, mysll[i].compteur, 1, "");
                                if (mysll1 != null && mysll1.Count > 0)
                                {
                                    if (numberByRow == 2)
                                    {
                                        int j = 0;
                                        for (j = 0; j < rowNumber; j++)
                                        {
                                            bool foundL = false; bool foundR = false;
                                            int j2 = j + 1;
                                            string sl3 = "Row" + j2 + "_Left";
                                            string sl4 = "Row" + j2 + "_Right";
                                            for (int i2 = 0; i2 < mysll1.Count; i2++)
                                            {
                                                if (mysll1[i2].name.ToLower() == sl3.ToLower())
                                                {
                                                    AjouteDebug("createZenbetecVitrine trouvé:" + sl3);
                                                    foundR = true;
                                                }
                                                if (mysll1[i2].name.ToLower() == sl4.ToLower())
                                                {
                                                    AjouteDebug("createZenbetecVitrine trouvé:" + sl4);
                                                    foundL = true;
                                                }
                                            }
                                            if (foundL == false || foundR == false)
                                                break;
                                        }
                                        if (j >= rowNumber)
                                            foundSL = true;
                                    }
                                }
                                mysl2 = mysll[i];
                                mysl2.putArgument();
                                slID = mysl2.compteur;
                                break;
                            }
                        }
                    }
                    if (!foundSL)
                    {
                        AjouteDebug("handleModifSpecialType16 foundSL=false");
                        return false;
                    }
                    // The diffusion children must match the slot count exactly, because each slot
                    // reads mysll1[i2].
                    int total = numberByRow * rowNumber;
                    if (mysll1 == null || mysll1.Count != total)
                    {
                        AjouteDebug("handleModifSpecialType16 mysll1 problem");
                        return false;
                    }
                    bool changeParam = false;
                    AjouteDebug("handleModifSpecialType16 res.specialTypeParameter=" + res.specialTypeParameter);
                    argument = getArgument(res.specialTypeParameter, 3);
                    AjouteDebug("handleModifSpecialType16 param=" + argument);
                    // When key 3 is empty or its JSON parses to null, nothing changes and the
                    // method returns false.
                    if (argument != "")
                    {
                        byte[] data = Convert.FromBase64String(argument);
                        argument = System.Text.Encoding.UTF8.GetString(data);
                        var objr = JsonConvert.DeserializeObject<masterSpecialTypeParameterParam3Head>(argument);
                        if (objr != null)
                        {
                            AjouteDebug("handleModifSpecialType16 objr=" + SerializeObject(objr));
                            masterSpecialTypeParameterParam3Head objrOld = null;
                            AjouteDebug("handleModifSpecialType16 oldParam=" + oldParam);
                            // The previous parameter string goes through the same base64 and JSON
                            // decoding.
                            if (oldParam != "")
                            {
                                AjouteDebug("handleModifSpecialType16 P1");
                                argument = getArgument(oldParam, 3);
                                AjouteDebug("handleModifSpecialType16 param=" + argument);
                                if (argument != "")
                                {
                                    // The inner try covers only the JSON parse. Invalid base64 in
                                    // oldParam throws here and reaches the outer catch, so the
                                    // method returns false.
                                    data = Convert.FromBase64String(argument);
                                    argument = System.Text.Encoding.UTF8.GetString(data);
                                    try
                                    {
                                        AjouteDebug("handleModifSpecialType16 P2");
                                        objrOld = JsonConvert.DeserializeObject<masterSpecialTypeParameterParam3Head>(argument);
                                        AjouteDebug("handleModifSpecialType16 objrOld=" + SerializeObject(objrOld));
                                    }
                                    catch (Exception e)
                                    {
                                        AjouteDebug("handleModifSpecialType16 Exception1 error:" + e.Message.ToString());
                                    }
                                }
                            }
                            // A device list whose length differs from the slot count returns false
                            // before any device is touched.
                            if (objr.devices != null && objr.devices.Count() > 0)
                            {
                                AjouteDebug("handleModifSpecialType16 A1 objr.devices.Count()=" + objr.devices.Count() + "  total=" + total);
                                if (objr.devices.Count() != total)
                                {
                                    AjouteDebug("handleModifSpecialType16 bjr.devices.Count()=" + objr.devices.Count() + " != numberByRow * rowNumber=" + total);
                                    return false;
                                }
                                var computers = v.myTELREVEXHelper.connectToEveryWhere();
                                if (computers == null)
                                {
                                    AjouteDebug("handleModifSpecialType16 computers=null");
                                    return false;
                                }
                                string searchName = "";
                                // The name prefix is built as in handleCommandSpecialType16. Here
                                // it is used to find computers for slots that have no device id
                                // yet.
                                if (objr.devices[0].deviceName != "" && objr.devices[0].deviceName.Contains("_Row1_Left"))
                                {
                                    searchName = objr.devices[0].deviceName.Replace("_Row1_Left", "");
                                }
                                AjouteDebug("handleModifSpecialType16 searchName=" + searchName);
                                // The connection is opened lazily on the first needed level
                                // change, reused for later devices and stopped after the loop.
                                everyWhereConnection myEveryWhereConnection = null;
                                for (int i2 = 0; i2 < total; i2++)
                                {
                                    int deviceId = 0;
                                    if (objr.devices[i2].deviceId != "")
                                    {
                                        deviceId = int.Parse(objr.devices[i2].deviceId);
                                    }
                                    // Same slot mapping as in handleCommandSpecialType16: with 2
                                    // screens per row, slot 4 is "_Row3_Left".
                                    int rowNumber2 = i2 / numberByRow;
                                    rowNumber2++;
                                    int deviceNumber = i2 % numberByRow;
                                    string seqName = "";
                                    if (numberByRow == 2)
                                    {
                                        if (deviceNumber == 0)
                                            seqName = "_Row" + rowNumber2 + "_Left";
                                        else
                                            seqName = "_Row" + rowNumber2 + "_Right";
                                    }
                                    string fullName = "";
                                    if (searchName != "")
                                    {
                                        fullName = searchName + seqName;
                                    }
                                    AjouteDebug("handleModifSpecialType16 i=" + i2 + " did=" + deviceId + " fullName=" + fullName + " computers.Count=" + computers.Count);
                                    for (int j = 0; j < computers.Count; j++)
                                    {
                                        var stpd = computers[j];
                                        // For a slot with no id and a known prefix, a computer
                                        // whose PCName equals the rebuilt name, ignoring case,
                                        // supplies both the id and the stored name. For example,
                                        // prefix "Shop" at slot 3 matches a PC named
                                        // "SHOP_ROW2_RIGHT", and that spelling is saved. Because
                                        // deviceId is now set, the check below matches at the same
                                        // computer.
                                        if (deviceId == 0)
                                        {
                                            if (fullName != "")
                                            {
                                                if (fullName.ToLower() == stpd.PCName.ToLower())
                                                {
                                                    AjouteDebug("!!!! handleModifSpecialType16 trouvé!");
                                                    deviceId = stpd.counterID;
                                                    objr.devices[i2].deviceId = deviceId.ToString();
                                                    objr.devices[i2].deviceName = stpd.PCName;
                                                    changeParam = true;
                                                }
                                            }
                                        }
                                        // Every computer whose id matches the slot's device id is
                                        // checked against the slot's diffusion child level.
                                        if (computers[j].counterID == deviceId)
                                        {
                                            ScheduleLevels slevel0 = mysll1[i2];
                                            if (stpd.level == slevel0.compteur)
                                            {
                                                AjouteDebug("handleModifSpecialTypeAssignLevelToDevice same level!");
                                            }
                                            else
                                            {
                                                AjouteDebug("handleModifSpecialTypeAssignLevelToDevice must change oldLevel=" + stpd.level + " to " + slevel0.compteur);
                                                if (myEveryWhereConnection == null)
                                                {
                                                    // configureEVW is called once per run. If its status
                                                    // is false, each later level change only logs a
                                                    // message and the device keeps its old level.
                                                    myEveryWhereConnection = configureEVW(v, true);
                                                }
                                                if (myEveryWhereConnection.status)
                                                {
                                                    // An empty full schedule level name skips both the
                                                    // database save and the device command.
                                                    string fullScheduleName = v.myTELREVEXHelper.getFullScheduleLevelName(v.telrevexUser, slevel0.compteur);
                                                    AjouteDebug("handleModifSpecialTypeAssignLevelToDevice fullScheduleName=" + fullScheduleName);
                                                    if (fullScheduleName != "")
                                                    {
                                                        string error4 = "";
                                                        // The new level is stored for the device first. A
                                                        // "059¤" command carrying the full level name and a
                                                        // trailing "$" is then sent to that single device,
                                                        // with the same "1!" framing as in
                                                        // handleCommandSpecialType16.
                                                        v.myTELREVEXHelper.saveComputerScheduleLevel(deviceId, slevel0.compteur, fullScheduleName, ref error4);
                                                        List<int> targetids = new List<int>();
                                                        targetids.Add(computers[j].counterID);
                                                        string com = "059¤" + fullScheduleName + "$";
                                                        com = "1!" + myEveryWhereConnection.myNumID + "!" + com;
                                                        AjouteDebug("handleModifSpecialTypeAssignLevelToDevice send for device Id=" + deviceId + " com:" + com);
                                                        myEveryWhereConnection.oserviceEVW.sendCommandPPCDebut1(targetids.ToArray(), com, myEveryWhereConnection.myNumID);
                                                    }

                                                }
                                                else
                                                {
                                                    AjouteDebug("handleModifSpecialTypeAssignLevelToDevice myEveryWhereConnection.status == false");
                                                }
                                            }

                                        }

                                    }
                                }
                                // The session is stopped only when a connection was opened and
                                // reported a true status.
                                if (myEveryWhereConnection != null)
                                {
                                    if (myEveryWhereConnection.status)
                                        myEveryWhereConnection.oserviceEVW.StopSession(myEveryWhereConnection.myNumID);
                                }
                            }
                            if (changeParam)
                            {
                                // The updated device list is written back as indented JSON in
                                // UTF-8 and base64, the same encoding that was decoded above.
                                var serializedObject = JsonConvert.SerializeObject(objr, Newtonsoft.Json.Formatting.Indented);
                                byte[] plainTextBytes2 = System.Text.Encoding.UTF8.GetBytes(serializedObject);
                                serializedObject = Convert.ToBase64String(plainTextBytes2);
                                // Only keys 34, 35, 5 and 3 are written, so any other key in the
                                // previous string is lost. Example result:
                                // "34,3;35,2;5,12,7;3,<base64>", where param5 keeps its own comma.
                                res.specialTypeParameter = "34," + rowNumber + ";35," + numberByRow + ";5," + param5 + ";3," + serializedObject;
                                AjouteDebug("handleModifSpecialType16 save changes=" + res.specialTypeParameter);
                                return true;
                            }

                        }
                    }
                }
                // Reached when the parameter is empty, key 3 is missing or no device id was filled
                // in.
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, such as a bad number, bad base64 or a failing remote call, is
                // logged here, and the method returns false.
                AjouteDebug("handleModifSpecialType16 Exception error:" + ex.Message.ToString());
            }
            return false;
        }
        }
}
