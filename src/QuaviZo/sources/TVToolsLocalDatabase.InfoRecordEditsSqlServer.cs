using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace QuaviZo.sources
{
    /// <summary>
    /// SQL Server forms of the record field methods behind effectueModifsID, sauveIDRensFieldWindow
    /// and sauveIDListesWindow: values (RensString, RensNum, RensMemo, RensDate), field
    /// definitions (RensFields) and lists (RensListeDef, RensListeTable).
    /// </summary>
    public partial class TVToolsLocalDatabase
    {
        // Keeps the new key of an added value, with its place in the caller's list.
        private static void ajouteResLigneSQL(ref valiseAModifRes res, valiseAModifIDLigne vl, int compteur)
        {
            valiseAModifResLigne valideTmp = new valiseAModifResLigne();
            valideTmp.placeDansLID = vl.placeDansLID;
            valideTmp.compteur = compteur;
            res.ligne.Add(valideTmp);
        }

        /// <summary>
        /// Command 1 deletes, 2 updates and 3 adds a number value, as effectueModifsIDNumCE.
        /// </summary>
        public void effectueModifsIDNumSQL(ref SqlConnection myConnection, valiseAModifIDLigne vl, ref valiseAModifRes res)
        {
            switch (vl.commande)
            {
                case 1: execSQL(myConnection, "DELETE FROM RensNum WHERE (CompteurRensNum=@id);", false, "@id", vl.numIDRensItem); break;
                case 2: execSQL(myConnection, "UPDATE RensNum SET [val]=@val WHERE ([CompteurRensNum]=@id);", false, "@val", vl.num, "@id", vl.numIDRensItem); break;
                case 3: ajouteResLigneSQL(ref res, vl, execSQL(myConnection, "INSERT INTO RensNum([val],[numId],[numeroChamp]) VALUES (@val,@numId,@numeroChamp);", true, "@val", vl.num, "@numId", vl.numID, "@numeroChamp", vl.numeroChamp)); break;
            }
        }

        /// <summary>
        /// Command 1 deletes, 2 updates and 3 adds a date value, kept to the minute, as
        /// effectueModifsIDDateCE.
        /// </summary>
        public void effectueModifsIDDateSQL(ref SqlConnection myConnection, valiseAModifIDLigne vl, ref valiseAModifRes res)
        {
            DateTime d = new DateTime(vl.date.Year, vl.date.Month, vl.date.Day, vl.date.Hour, vl.date.Minute, 0);
            switch (vl.commande)
            {
                case 1: execSQL(myConnection, "DELETE FROM RensDate WHERE (CompteurRensDate=@id);", false, "@id", vl.numIDRensItem); break;
                case 2: execSQL(myConnection, "UPDATE RensDate SET [val]=@val WHERE ([CompteurRensDate]=@id);", false, "@val", d, "@id", vl.numIDRensItem); break;
                case 3: ajouteResLigneSQL(ref res, vl, execSQL(myConnection, "INSERT INTO RensDate([val],[numId],[numeroChamp]) VALUES (@val,@numId,@numeroChamp);", true, "@val", d, "@numId", vl.numID, "@numeroChamp", vl.numeroChamp)); break;
            }
        }

        /// <summary>
        /// Twin of effectueModifsIDCE: applies the value changes in order on one connection and
        /// returns the keys of the added values; null when there is nothing to apply.
        /// </summary>
        public valiseAModifRes effectueModifsIDSQL(valiseAModifID vAM)
        {
            TVT.AjouteDebug("effectueModifsID");
            if (vAM == null || vAM.val == null || vAM.val.Count == 0) return null;
            valiseAModifRes res = new valiseAModifRes();
            runSQL("effectueModifsIDSQL", (ref SqlConnection c) =>
            {
                for (int i = 0; i < vAM.val.Count; i++)
                {
                    valiseAModifIDLigne ligneTmp = vAM.val[i];
                    switch (ligneTmp.typeChamp)
                    {
                        case 1: effectueModifsIDStringSQL(ref c, ligneTmp, ref res); break;
                        case 2: effectueModifsIDNumSQL(ref c, ligneTmp, ref res); break;
                        case 3: effectueModifsIDMemoSQL(ref c, ligneTmp, ref res); break;
                        case 5: effectueModifsIDDateSQL(ref c, ligneTmp, ref res); break;
                    }
                }
            });
            TVT.AjouteDebug("effectueModifsID fin");
            return res;
        }

        /// <summary>
        /// Deletes every value of field compteur from the table of its type code, as
        /// vireIDRensFieldWindowCE.
        /// </summary>
        public void vireIDRensFieldWindowSQL(ref SqlConnection myConnection, int tc, int compteur)
        {
            if (tc > 40 && tc < 80) tc = 1;
            if (tc > 100 && tc < 140) tc = 0;
            string table = null;
            switch (tc)
            {
                case 0: table = "RensString"; break;
                case 1:
                case 2:
                case 3: table = "RensNum"; break;
                case 4: table = "RensMemo"; break;
                case 5: table = "RensDate"; break;
            }
            if (table != null) execSQL(myConnection, "DELETE FROM " + table + " WHERE (numeroChamp=@id);", false, "@id", compteur);
        }

        /// <summary>
        /// Action 2 deletes a field definition with its values, 0 updates it, 1 adds it, as
        /// effectueModifsIDRensFieldWindowCE.
        /// </summary>
        public void effectueModifsIDRensFieldWindowSQL(ref SqlConnection myConnection, valiseAModifIDRens vl)
        {
            switch (vl.Action)
            {
                case 2:
                    execSQL(myConnection, "DELETE FROM RensFields WHERE (CompteurNomsChamps=@id);", false, "@id", vl.CompteurNomsChamps);
                    vireIDRensFieldWindowSQL(ref myConnection, vl.typeChamp, vl.CompteurNomsChamps);
                    break;
                case 0:
                    execSQL(myConnection, "UPDATE RensFields SET [nomChamp]=@nomChamp,[paramSEI]=@paramSEI,[typeChamp]=@typeChamp,[ordreChamp]=@ordreChamp,[typeCategorieID]=@typeCategorieID WHERE ([CompteurNomsChamps]=@id);", false,
                        "@nomChamp", vl.nomsChamp, "@paramSEI", vl.paramSEI, "@typeChamp", vl.typeChamp, "@ordreChamp", vl.ordreChamp, "@typeCategorieID", vl.typeCategorieID, "@id", vl.CompteurNomsChamps);
                    // Values saved under the old type live in another table.
                    if (vl.typeChamp != vl.oldTypeChamp) vireIDRensFieldWindowSQL(ref myConnection, vl.oldTypeChamp, vl.CompteurNomsChamps);
                    break;
                case 1:
                    vl.CompteurNomsChamps = execSQL(myConnection, "INSERT INTO RensFields([nomChamp],[typeChamp],[ordreChamp],[typeCategorieID]) VALUES (@nomChamp,@typeChamp,@ordreChamp,@typeCategorieID);", true,
                        "@nomChamp", vl.nomsChamp, "@typeChamp", vl.typeChamp, "@ordreChamp", vl.ordreChamp, "@typeCategorieID", vl.typeCategorieID);
                    break;
            }
        }

        /// <summary>
        /// Action 2 deletes a list entry, 0 updates it, 1 adds it (its key written back into vl),
        /// as effectueModifsIDListesWindowCE.
        /// </summary>
        public void effectueModifsIDListesWindowSQL(ref SqlConnection myConnection, valiseAModifIDListe1 vl)
        {
            switch (vl.Action)
            {
                case 2: execSQL(myConnection, "DELETE FROM RensListeTable WHERE (CompteurLR=@id);", false, "@id", vl.CompteurLR); break;
                case 0: execSQL(myConnection, "UPDATE RensListeTable SET [Nom]=@Nom,[ordre]=@ordre WHERE ([CompteurLR]=@id);", false, "@Nom", vl.Nom, "@ordre", vl.ordre, "@id", vl.CompteurLR); break;
                case 1: vl.CompteurLR = execSQL(myConnection, "INSERT INTO RensListeTable([Nom],[numeroListe],[ordre]) VALUES (@Nom,@numeroListe,@ordre);", true, "@Nom", vl.Nom, "@numeroListe", vl.numeroListe, "@ordre", vl.ordre); break;
            }
        }

        /// <summary>
        /// Action 2 deletes a list definition, 0 updates it, 1 adds it with its entries, as
        /// effectueModifsIDDefWindowCE.
        /// </summary>
        public void effectueModifsIDDefWindowSQL(ref SqlConnection myConnection, valiseAModifIDListe vl)
        {
            switch (vl.Action)
            {
                case 2:
                    execSQL(myConnection, "DELETE FROM RensListeDef WHERE (CompteurLRD=@id);", false, "@id", vl.CompteurLRD);
                    break;
                case 0:
                    execSQL(myConnection, "UPDATE RensListeDef SET [designation]=@designation,[type]=@type,[defaultValue]=@defaultValue,[classement]=@classement WHERE ([CompteurLRD]=@id);", false,
                        "@designation", vl.designation, "@type", vl.type, "@defaultValue", vl.defaultValue, "@classement", vl.classement, "@id", vl.CompteurLRD);
                    break;
                case 1:
                    vl.CompteurLRD = execSQL(myConnection, "INSERT INTO RensListeDef([designation],[numeroListe],[type],[defaultValue],[classement]) VALUES (@designation,@numeroListe,@type,@defaultValue,@classement);", true,
                        "@designation", vl.designation, "@numeroListe", vl.numeroListe, "@type", vl.type, "@defaultValue", vl.defaultValue, "@classement", vl.classement);
                    if (vl.vAL_vAL1 != null)
                    {
                        for (int i = 0; i < vl.vAL_vAL1.Count; i++)
                        {
                            vl.vAL_vAL1[i].numeroListe = vl.CompteurLRD;
                            effectueModifsIDListesWindowSQL(ref myConnection, vl.vAL_vAL1[i]);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Twin of sauveIDRensFieldWindowCE: every field definition change, in order, on one
        /// connection.
        /// </summary>
        public void sauveIDRensFieldWindowSQL(valiseAModifIDRensDef va)
        {
            if (va == null || va.vAL == null || va.vAL.Count == 0) return;
            runSQL("sauveIDRensFieldWindowSQL", (ref SqlConnection c) =>
            {
                for (int i = 0; i < va.vAL.Count; i++) effectueModifsIDRensFieldWindowSQL(ref c, va.vAL[i]);
            });
            TVT.AjouteDebug("effectueModifsID fin");
        }

        /// <summary>
        /// Twin of sauveIDListesWindowCE: the list definition changes, then the entry changes, on
        /// one connection.
        /// </summary>
        public void sauveIDListesWindowSQL(valiseAModifIDListeDef va)
        {
            if (va == null || va.vAL == null || va.vAL1 == null) return;
            runSQL("sauveIDListesWindowSQL", (ref SqlConnection c) =>
            {
                for (int i = 0; i < va.vAL.Count; i++) effectueModifsIDDefWindowSQL(ref c, va.vAL[i]);
                for (int i = 0; i < va.vAL1.Count; i++) effectueModifsIDListesWindowSQL(ref c, va.vAL1[i]);
            });
            TVT.AjouteDebug("effectueModifsID fin");
        }
    }
}
