/*
 * Builds the child items of one schedule element `se` for a set of special element kinds.
 * `creeSElementSpecial` switches on `special`. For each item it fills a new `SEItem`, passes it by
 * reference with the current user's counter to `creeSEItemSQL`, and then appends it to `se._seil`.
 * Values from `gp` (`var1` to `var5`, `command2`, `command4`) and from `special1` are spliced into
 * the ¤-separated `_condSEI` strings. Item order comes from literals in most cases and from the
 * running counter `cpt4` in case 4. Any exception is caught and logged, and items added before the
 * failure stay in `se._seil`.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using DorvoMex.Models;

using QuaviZo.sources;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {

        /// <summary>
        /// Appends a fixed, case-specific set of items to `se` according to `special`. Only cases 1
        /// to 7 produce items; any other value adds nothing. `v` supplies the helper that creates
        /// items, the company id and the user counter. `gp` supplies media ids, zone ids and text
        /// that vary per call. `special1` is read only by cases 2 and 5, where zero means "use the
        /// built-in zone id". `se` is passed by ref, but the method never replaces it; it only adds
        /// to `se._seil` and reads `se.CompteurSE`. Nothing is returned; the caller sees the result
        /// only through `se._seil`.
        /// </summary>
        private void creeSElementSpecial(myViewBag v, ref SElement se,int special, int special1,TVTAwesomiumParams gp)
        {
            // Every lookup and every `creeSEItemSQL` call below runs inside this try. A failure
            // part way through a case stops the remaining items of that case, while earlier items
            // keep their place in `se._seil`.
            try
            {
                // Logging happens through `AjouteDebug` at entry, at a few branch points and in
                // the catch, which gives a trace of which case ran and with which `gp` values.
                AjouteDebug("creeSElementSpecial special=" + special);
                // Only this log line is guarded against a null `gp`. Cases 1 to 7 all read `gp`
                // fields, so a null `gp` there raises a NullReferenceException, which the catch at
                // the end logs, and no item of that case is added.
                if (gp != null)
                {
                    AjouteDebug("creeSElementSpecial gp.var1=" + gp.var1);
                }
                // Each case builds its items in a fixed sequence. An unknown `special` falls to
                // `default` and leaves `se._seil` untouched.
                switch (special)
                {
                    // Cases 1 and 3 share one body that adds four items with orders 0, 1, 2 and 3.
                    // The only input-dependent parts are `gp.var2` (which picks the URL condition)
                    // and `gp.var1` (the clipboard media id).
                    case 1:     // with keyboard: BFC
                    case 3:     // with keyboard: BFR
                        // création et ajout SEI DIAP
                        SEItem se1 = new SEItem();
                        // Every block in this method follows the same pattern: a fresh `SEItem`
                        // with `CompteurSEI` 0, a media id, a type, an order, usually a
                        // `_condSEI`, and `SEID` taken from `se`. The item is then created through
                        // `creeSEItemSQL` and only afterwards added to the list.
                        se1.CompteurSEI = 0;
                        se1.MediaItemID = 54999;
                        se1.typeSEI = 3;
                        se1.order = 0;
                        // Most `_condSEI` strings here are a run of "value,flag" pairs, each
                        // followed by ¤, with one extra ¤ at the end. This one has four pairs, and
                        // only the first has a non-zero value and flag.
                        se1._condSEI = "61430,1¤0,0¤0,0¤0,0¤¤";
                        // The link to the parent is `se.CompteurSE` as it stands when this line
                        // runs, so every item created in this call carries the same `SEID`.
                        se1.SEID = se.CompteurSE;
                        // `creeSEItemSQL` gets the item by ref, so anything it assigns to the
                        // variable or its fields is what the next line adds. If the call throws,
                        // the item is not added and the rest of the case is skipped.
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se1, v.tvtUser.Compteur);
                        se._seil.Add(se1);
                        // création et ajout SEI URL 
                        se1 = new SEItem();
                        se1.CompteurSEI = 0;
                        se1.MediaItemID = 703;
                        se1.typeSEI = 3;
                        se1.order = 1;
                        // `gp.var2` acts as a switch here. Zero selects the first fixed id in the
                        // second pair, and any other value (negative included) selects the second.
                        // For example, `var2` = 3 gives "0,¤50066,0¤0,0¤0,0¤¤".
                        if (gp.var2 == 0)
                        {
                            se1._condSEI = "0,¤17448,0¤0,0¤0,0¤¤";
                        }
                        else
                        {
                            se1._condSEI = "0,¤50066,0¤0,0¤0,0¤¤";
                        }
                        se1.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se1, v.tvtUser.Compteur);
                        se._seil.Add(se1);
                        se1 = new SEItem();
                        se1.CompteurSEI = 0;
                        // Third item of cases 1/3, order 2. Its first pair carries text with an
                        // embedded comma, "slide, 2", instead of a number.
                        se1.MediaItemID = 698;
                        se1.typeSEI = 3;
                        se1.order = 2;
                        se1._condSEI = "0,slide, 2¤0,0¤0,0¤0,0¤¤";
                        se1.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se1, v.tvtUser.Compteur);
                        se._seil.Add(se1);
                        // création et ajout SEI clipboard
                        se1 = new SEItem();
                        se1.CompteurSEI = 0;
                        // The clipboard item takes its media id straight from `gp.var1` and gets
                        // no `_condSEI` in this method; type 5 is used for this `gp.var1` item in
                        // every case that adds one.
                        se1.MediaItemID = gp.var1;
                        se1.typeSEI = 5;
                        // Order 3 closes the sequence 0..3 for cases 1 and 3.
                        se1.order = 3;
                        se1.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se1, v.tvtUser.Compteur);
                        se._seil.Add(se1);
                        break;
                    // Case 2 adds seven items in this sequence: command (0), DocViewer (1), ALERT
                    // (3), KEYBOARD (3), KEYBOARD_ACC (3), INTERACTIVE (4), URL (5), clipboard
                    // (7). The three items with order 3 keep their relative place only through
                    // their position in `se._seil`.
                    case 2:     // Solution santé
                        String localPath2 = "commands\\Android\\SetLegalParameters.xml";
                        // The command item's media id is looked up by its relative path through
                        // `getIDFromName` on every call, rather than fixed as a literal like the
                        // other items.
                        int commandId2 = getIDFromName(v, localPath2);
                        AjouteDebug("createLegalSolution5 commandId="+ commandId2 + " gp.var3="+ gp.var3 + " gp.var4="+ gp.var4);

                        // création et ajout SEI keywords
                        SEItem seCommand = new SEItem();
                        seCommand.CompteurSEI = 0;
                        seCommand.MediaItemID = commandId2;
                        seCommand.typeSEI = 3;
                        seCommand.order = 0;
                        // The first pair's value is `gp.var3` as text. For example, `var3` = 12
                        // gives "0,12¤0,0¤0,0¤0,0¤¤". The remaining three pairs are fixed zeros.
                        seCommand._condSEI = "0," + gp.var3+ "¤0,0¤0,0¤0,0¤¤";
                        seCommand.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand, v.tvtUser.Compteur);
                        se._seil.Add(seCommand);

                        // création et ajout SEI PDF viewer
                        // PDF viewer: URI="<assetCompteur>.PDF"
                        seCommand = new SEItem();
                        seCommand.CompteurSEI = 0;
                        // Several items in this case share media id 3252 and differ only by the
                        // keyword in the first pair and the id in the second pair of `_condSEI`.
                        seCommand.MediaItemID = 3252;
                        seCommand.typeSEI = 3;
                        seCommand.order = 1;
                        seCommand._condSEI = "0,DocViewer¤484263,0¤0,0¤0,0¤¤";
                        seCommand.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand, v.tvtUser.Compteur);
                        se._seil.Add(seCommand);

                        // création et ajout SEI ALERT
                        seCommand = new SEItem();
                        seCommand.CompteurSEI = 0;
                        seCommand.MediaItemID = 3252;
                        seCommand.typeSEI = 3;
                        // ALERT, KEYBOARD and KEYBOARD_ACC all receive order 3 in this case.
                        seCommand.order = 3;
                        seCommand._condSEI = "0,ALERT¤484262,0¤0,0¤0,0¤¤";
                        seCommand.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand, v.tvtUser.Compteur);
                        se._seil.Add(seCommand);

                        // création et ajout SEI KEYBOARD doc
                        seCommand = new SEItem();
                        seCommand.CompteurSEI = 0;
                        seCommand.MediaItemID = 3252;
                        seCommand.typeSEI = 3;
                        seCommand.order = 3;
                        seCommand._condSEI = "0,KEYBOARD¤484251,0¤0,0¤0,0¤¤";
                        seCommand.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand, v.tvtUser.Compteur);
                        se._seil.Add(seCommand);

                        // création et ajout SEI KEYBOARD ALERT
                        seCommand = new SEItem();
                        seCommand.CompteurSEI = 0;
                        seCommand.MediaItemID = 3252;
                        seCommand.typeSEI = 3;
                        seCommand.order = 3;
                        seCommand._condSEI = "0,KEYBOARD_ACC¤484252,0¤0,0¤0,0¤¤";
                        seCommand.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand, v.tvtUser.Compteur);
                        se._seil.Add(seCommand);

                        // création et ajout SEI INTERACTIVE
                        // zone: 484217 (finger)
                        seCommand = new SEItem();
                        seCommand.CompteurSEI = 0;
                        seCommand.MediaItemID = 3252;
                        seCommand.typeSEI = 3;
                        seCommand.order = 4;
                        // `special1` is a by-value parameter, so replacing zero with the default
                        // only affects this call. Any non-zero value, negative included, is used
                        // unchanged.
                        if (special1==0)
                            special1 = 484217;
                        // Example: with `special1` = 0 the string is
                        // "0,INTERACTIVE¤484217,0¤0,0¤0,0¤¤", and with `special1` = 9 it is
                        // "0,INTERACTIVE¤9,0¤0,0¤0,0¤¤".
                        seCommand._condSEI = "0,INTERACTIVE¤" + special1 + ",0¤0,0¤0,0¤¤";
                        seCommand.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand, v.tvtUser.Compteur);
                        se._seil.Add(seCommand);

                        // création et ajout SEI URL 
                        seCommand = new SEItem();
                        seCommand.CompteurSEI = 0;
                        seCommand.MediaItemID = 703;
                        seCommand.typeSEI = 3;
                        seCommand.order = 5;
                        // A URL item with the same media id 703 as in cases 1/3, here with its own
                        // fixed id in the second pair and "0,0" as the first pair.
                        seCommand._condSEI = "0,0¤85170,0¤0,0¤0,0¤¤";
                        seCommand.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand, v.tvtUser.Compteur);
                        se._seil.Add(seCommand);

                        // création et ajout SEI clipboard
                        seCommand = new SEItem();
                        seCommand.CompteurSEI = 0;
                        seCommand.MediaItemID = gp.var1;
                        seCommand.typeSEI = 5;
                        // The clipboard item is placed last with order 7, after the URL item at
                        // order 5.
                        seCommand.order = 7;
                        seCommand.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand, v.tvtUser.Compteur);
                        se._seil.Add(seCommand);
                        // Case 5 starts on this line and has the same shape as case 2, with
                        // different fixed ids in the second pairs. It adds a QRPopup item at order
                        // 2 and a chart item at order 6 and has no KEYBOARD items. The result is
                        // eight items with orders 0 through 7, each used once.
                        break;                  case 5:

                        // BORNE INTERACTIVE

                        // Ajout de la commande commands/Android/SetLegalParameters.xml avec un fichier en PJ
                        String localPath5 = "commands\\Android\\SetLegalParameters.xml";
                        // Same command path and lookup as case 2, so both cases point their first
                        // item at the same command media id.
                        int commandId5 = getIDFromName(v, localPath5);
                        AjouteDebug("createLegalSolution5 commandId=" + commandId5 + " gp.var3=" + gp.var3 + " gp.var4=" + gp.var4);

                        // création et ajout SEI keywords
                        SEItem seCommand5 = new SEItem();
                        seCommand5.CompteurSEI = 0;
                        seCommand5.MediaItemID = commandId5;
                        seCommand5.typeSEI = 3;
                        seCommand5.order = 0;
                        // Built the same way as in case 2. For example, `gp.var3` = 12 gives
                        // "0,12¤0,0¤0,0¤0,0¤¤".
                        seCommand5._condSEI = "0," + gp.var3 + "¤0,0¤0,0¤0,0¤¤";
                        seCommand5.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand5, v.tvtUser.Compteur);
                        se._seil.Add(seCommand5);

                        // création et ajout SEI PDF viewer
                        // PDF viewer: URI="<assetCompteur>.PDF"
                        seCommand5 = new SEItem();
                        seCommand5.CompteurSEI = 0;
                        seCommand5.MediaItemID = 3252;
                        seCommand5.typeSEI = 3;
                        seCommand5.order = 1;
                        // Same DocViewer keyword as case 2, with a different id in the second
                        // pair.
                        seCommand5._condSEI = "0,DocViewer¤480327,0¤0,0¤0,0¤¤";
                        seCommand5.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand5, v.tvtUser.Compteur);
                        se._seil.Add(seCommand5);

                        // création et ajout SEI QRCODE
                        seCommand5 = new SEItem();
                        seCommand5.CompteurSEI = 0;
                        seCommand5.MediaItemID = 3252;
                        seCommand5.typeSEI = 3;
                        // Order 2 is filled here by the QRPopup item, between the viewer (1) and
                        // the alert (3).
                        seCommand5.order = 2;
                        seCommand5._condSEI = "0,QRPopup¤442359,0¤0,0¤0,0¤¤";
                        seCommand5.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand5, v.tvtUser.Compteur);
                        se._seil.Add(seCommand5);

                        // création et ajout SEI ALERT
                        seCommand5 = new SEItem();
                        seCommand5.CompteurSEI = 0;
                        seCommand5.MediaItemID = 3252;
                        seCommand5.typeSEI = 3;
                        seCommand5.order = 3;
                        seCommand5._condSEI = "0,ALERT¤480330,0¤0,0¤0,0¤¤";
                        seCommand5.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand5, v.tvtUser.Compteur);
                        se._seil.Add(seCommand5);

                        // création et ajout SEI INTERACTIVE
                        // zone: 480358 (finger) ou 484217
                        seCommand5 = new SEItem();
                        seCommand5.CompteurSEI = 0;
                        seCommand5.MediaItemID = 3252;
                        seCommand5.typeSEI = 3;
                        seCommand5.order = 4;
                        // The default zone for case 5 differs from case 2's. A zero `special1`
                        // here becomes 480358, and a non-zero value is used as given.
                        if (special1 == 0)
                            special1 = 480358;
                        seCommand5._condSEI = "0,INTERACTIVE¤" + special1 + ",0¤0,0¤0,0¤¤";
                        seCommand5.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand5, v.tvtUser.Compteur);
                        se._seil.Add(seCommand5);

                        // création et ajout SEI URL 
                        seCommand5 = new SEItem();
                        seCommand5.CompteurSEI = 0;
                        seCommand5.MediaItemID = 703;
                        seCommand5.typeSEI = 3;
                        seCommand5.order = 5;
                        // A URL item built like case 2's, with its own fixed id in the second
                        // pair.
                        seCommand5._condSEI = "0,0¤575128,0¤0,0¤0,0¤¤";
                        seCommand5.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand5, v.tvtUser.Compteur);
                        se._seil.Add(seCommand5);

                        // création et ajout SEI CHART
                        // MediaItemID=422
                        seCommand5 = new SEItem();
                        seCommand5.CompteurSEI = 0;
                        // The chart item uses media id 422. Its `_condSEI` starts with a relative
                        // file path instead of a "value,flag" pair, followed by four pairs whose
                        // flag is 1.
                        seCommand5.MediaItemID = 422;
                        seCommand5.typeSEI = 3;
                        seCommand5.order = 6;
                        seCommand5._condSEI = "GD\\borne\\borne.xml¤480494,1¤480495,1¤480495,1¤480496,1¤";
                        seCommand5.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand5, v.tvtUser.Compteur);
                        se._seil.Add(seCommand5);


                        // création et ajout SEI clipboard
                        seCommand5 = new SEItem();
                        seCommand5.CompteurSEI = 0;
                        // As in the other cases, the last item is the type-5 `gp.var1` media, here
                        // at order 7.
                        seCommand5.MediaItemID = gp.var1;
                        seCommand5.typeSEI = 5;
                        seCommand5.order = 7;
                        seCommand5.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref seCommand5, v.tvtUser.Compteur);
                        se._seil.Add(seCommand5);
                        break;   
                    
                    // Case 4 builds its list in three stages. It first adds an optional transition
                    // found by name in the media tree. It then adds the items for the layout named
                    // in `gp.command2`. Finally, unless that layout turned `doitNormal` off, it
                    // adds the `gp.var1` media. All orders come from `cpt4`, so they run 0, 1, 2…
                    // without gaps in the sequence the items are added.
                    case 4:     // multizones
                        // Gets the root media id for the current company (with 3 as the second
                        // argument). This id is the parent for the first name search below, and
                        // the same 3 is passed to every `chercheMediaItemFromNameSQL` call.
                        int firstFree4 = v.myTVTHelper.TVT.tvtEVW.getRootMediaItemIDSQL(v.myTVTHelper.TVT.myCompanyID,3);
                        MediaItems mi4 = v.myTVTHelper.TVT.tvtEVW.chercheMediaItemFromNameSQL("Principales", firstFree4, 3);
                        MediaItems mi41=null, mi42= null;
                        // `cpt4` is both the next order to use and, at the end, the count of items
                        // this case added, because each added item takes `cpt4++`.
                        int cpt4 = 0;
                        // The transition is added only if "Principales" is found under the root,
                        // "Android" under it, and "ImagesTransition.xml" under that. A null at any
                        // level skips the transition, and `cpt4` stays 0.
                        if (mi4 != null)
                        {
                            AjouteDebug("creeSElementSpecial  miCom!=null");
                            mi42 = v.myTVTHelper.TVT.tvtEVW.chercheMediaItemFromNameSQL("Android", mi4.compteur, 3);
                            if (mi42 != null)
                            {
                                AjouteDebug("creeSElementSpecial  miCom2!=null");
                                mi41 = v.myTVTHelper.TVT.tvtEVW.chercheMediaItemFromNameSQL("ImagesTransition.xml", mi42.compteur, 3);
                                if(mi41 != null)
                                {
                                    AjouteDebug("creeSElementSpecial  miCom1!=null");
                                    // ajout de la transition
                                    SEItem se3 = new SEItem();
                                    se3.CompteurSEI = 0;
                                    se3.MediaItemID = mi41.compteur;
                                    se3.typeSEI = 3;
                                    // When present, the transition always comes first with order
                                    // 0, because nothing increments `cpt4` before this point.
                                    se3.order = cpt4++;
                                    // Unlike most conditions in this method, this one is a single
                                    // pair with no trailing ¤.
                                    se3._condSEI = "0,fade";    // §Copy
                                    se3.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se3, v.tvtUser.Compteur);
                                    se._seil.Add(se3);
                                }
                            }
                        }
                        // `doitNormal` decides whether the final `gp.var1` item is added. Only the
                        // "Roulette" and "Motion Detection" branches set it to false.
                        bool doitNormal = true;

                        // A null `command2` is not equal to "", so it enters this block. It
                        // matches none of the string comparisons below, because `==` on strings
                        // handles null. It therefore behaves like an unknown layout name.
                        if(gp.command2 != "")
                        {
                            AjouteDebug("creeSElementSpecial  gp.command2=" + gp.command2);
                            // The layout names are tested with independent `if`s using exact,
                            // case-sensitive equality. All the literals are distinct, so at most
                            // one branch runs. A name that matches none adds nothing here and
                            // leaves `doitNormal` true.
                            if(gp.command2 == "One landscape monitor cut in 2 parts")
                            {
                                // ajout de la transition
                                SEItem se3 = new SEItem();
                                se3.CompteurSEI = 0;
                                se3.MediaItemID = 36720;
                                se3.typeSEI = 3;
                                se3.order = cpt4++;
                                se3.SEID = se.CompteurSE;
                                // Zone IDs go into the pairs with flag 5. For example, var2 = 1234
                                // gives "NORVANIX/multizones/paysage/2Z_portrait.xml¤1234,5¤".
                                se3._condSEI = "NORVANIX/multizones/paysage/2Z_portrait.xml¤" + gp.var2 + ",5¤";
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se3, v.tvtUser.Compteur);
                                se._seil.Add(se3);
                            }
                            if (gp.command2 == "One landscape monitor cut in 3 parts")
                            {
                                // ajout de la transition
                                SEItem se3 = new SEItem();
                                se3.CompteurSEI = 0;
                                se3.MediaItemID = 36720;
                                se3.typeSEI = 3;
                                se3.order = cpt4++;
                                se3.SEID = se.CompteurSE;
                                // The three-part layouts add a second zone pair from `gp.var3`.
                                // For example, `var2` = 10 and `var3` = 20 give
                                // ".../3Z_portrait.xml¤10,5¤20,5¤".
                                se3._condSEI = "NORVANIX/multizones/paysage/3Z_portrait.xml¤" + gp.var2 + ",5¤" +
                                    gp.var3 + ",5¤";
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se3, v.tvtUser.Compteur);
                                se._seil.Add(se3);
                            }
                            if (gp.command2 == "One portrait monitor cut in 2 parts")
                            {
                                // ajout de la transition
                                SEItem se3 = new SEItem();
                                se3.CompteurSEI = 0;
                                se3.MediaItemID = 36720;
                                se3.typeSEI = 3;
                                se3.order = cpt4++;
                                se3.SEID = se.CompteurSE;
                                // The portrait layouts use the same media id 36720 with files from
                                // the portrait folder. The 2-part variant carries one zone pair
                                // (`var2`), and the 3-part variant two (`var2` and `var3`).
                                se3._condSEI = "NORVANIX/multizones/portrait/P2Z_landscape.xml¤" + gp.var2+ ",5¤";
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se3, v.tvtUser.Compteur);
                                se._seil.Add(se3);
                            }
                            if (gp.command2 == "One portrait monitor cut in 3 parts")
                            {
                                // ajout de la transition
                                SEItem se3 = new SEItem();
                                se3.CompteurSEI = 0;
                                se3.MediaItemID = 36720;
                                se3.typeSEI = 3;
                                se3.order = cpt4++;
                                se3.SEID = se.CompteurSE;
                                se3._condSEI = "NORVANIX/multizones/portrait/P3Z_landscape.xml¤" + gp.var2 + ",5¤" +
                                    gp.var3 + ",5¤";
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se3, v.tvtUser.Compteur);
                                se._seil.Add(se3);
                            }
                            
                            // This branch adds two items: the same DIAP item as cases 1/3, and a
                            // type-0 item with a fixed media id and no `_condSEI`. `doitNormal`
                            // stays true, so the `gp.var1` item follows them.
                            if (gp.command2 == "Chiffres Magasin")
                            {
                                // création et ajout SEI DIAP
                                SEItem se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 54999;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "61430,1¤0,0¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI Jalvetia 
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 435457;
                                se32.typeSEI = 0;
                                se32.order = cpt4++;
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);
                            }
                            // Roulette turns off the final `gp.var1` item and adds exactly two
                            // items: a POPUP URL item and a type-0 live media item.
                            if (gp.command2 == "Roulette")
                            {
                                doitNormal = false;
                                // NOTE: ce n'est pas OPENLINK mais POPUP qu'il faut utiliser pour avoir le zoom !!!
                                // Il faut une Interactive Zone Topleft. 

                                // création et ajout SEI URL POPUP 460,114 400x400
                                SEItem se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                // The zone id here is a fixed literal concatenated into the
                                // string, which produces "0,POPUP¤453713,5¤0,0¤0,0¤¤". It does not
                                // come from `gp`.
                                se32._condSEI = "0,POPUP¤" + 453713 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI Jalvetia live
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 457790;
                                se32.typeSEI = 0;
                                se32.order = cpt4++;
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);
                            }
                            // Motion Detection adds a MOVE URL item with zone `gp.var2`, an IDLE
                            // URL item with zone `gp.var3`, and a command item with media id
                            // 70353. It then adds one live media item chosen by `gp.var5`, and no
                            // `gp.var1` item.
                            if (gp.command2 == "Motion Detection")
                            {
                                // création et ajout SEI URL Motion
                                SEItem se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,MOVE¤"+ gp.var2 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);
                                
                                // création et ajout SEI URL Idle
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,IDLE¤" + gp.var3 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEIL ++COMMAND
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70353;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32.SEID = se.CompteurSE;
                                // The MOVE and IDLE values in this condition are the same labels
                                // used as the first values of the two URL items just added. The
                                // first pair holds 60, and the fourth pair holds "preset=pal".
                                se32._condSEI = "0,60¤0,MOVE¤0,IDLE¤0,preset=pal¤0,0¤";
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // Only `var5` == 1 selects the first media id. Every other value,
                                // 0 and 2 included, selects the second, because this branch has no
                                // separate test for 2.
                                if (gp.var5 == 1)
                                {
                                    // création et ajout SEI media Garrotec Live Caméra
                                    se32 = new SEItem();
                                    se32.CompteurSEI = 0;
                                    se32.MediaItemID = 452798;
                                    se32.typeSEI = 0;
                                    se32.order = cpt4++;
                                    se32.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                    se._seil.Add(se32);
                                }
                                else
                                {
                                    // création et ajout SEI media Garrotec Live PTZ
                                    se32 = new SEItem();
                                    se32.CompteurSEI = 0;
                                    se32.MediaItemID = 452797;
                                    se32.typeSEI = 0;
                                    se32.order = cpt4++;
                                    se32.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                    se._seil.Add(se32);
                                }
                                // Setting `doitNormal` to false a second time has no further
                                // effect; the value was already false by the time this line runs.
                                doitNormal = false;
                            }
                            // Each "Wall" layout adds one URL item per zone (media 70351, with a
                            // position label and a zone id from `gp`), then an audio item (media
                            // 420801) built from `gp.command4`, then one live media item picked by
                            // `gp.var5`. `doitNormal` stays true, so the `gp.var1` item is added
                            // last.
                            if (gp.command2 == "Wall Landscape 1 2")
                            {
                                // création et ajout SEI URL Gauche
                                SEItem se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                // Example: `var2` = 15 gives "0,LEFT¤15,5¤0,0¤0,0¤¤". The label
                                // sits in the first pair and the zone id with flag 5 in the
                                // second.
                                se32._condSEI = "0,LEFT¤" + gp.var2 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Right
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,RIGHT¤" + gp.var3 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Audio Compteur
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 420801;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32.SEID = se.CompteurSE;
                                // `gp.command4` is inserted as text, and the last two pairs have
                                // empty values. For example, `command4` = "abc" gives
                                // "0,abc¤0,2¤0,¤0,¤¤".
                                se32._condSEI = "0," + gp.command4+ "¤0,2¤0,¤0,¤¤";
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // Two-zone walls choose between two fixed media ids. `var5` == 1
                                // picks the first, and any other value picks the second.
                                if (gp.var5 == 1)
                                {
                                    // création et ajout SEI media Garrotec Live Caméra
                                    se32 = new SEItem();
                                    se32.CompteurSEI = 0;
                                    se32.MediaItemID = 434728;
                                    se32.typeSEI = 0;
                                    se32.order = cpt4++;
                                    se32.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                    se._seil.Add(se32);
                                }
                                else
                                {
                                    // création et ajout SEI media Garrotec Live PTZ
                                    se32 = new SEItem();
                                    se32.CompteurSEI = 0;
                                    se32.MediaItemID = 434727;
                                    se32.typeSEI = 0;
                                    se32.order = cpt4++;
                                    se32.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                    se._seil.Add(se32);
                                }
                            }
                            // Same structure as the landscape 1×2 wall (LEFT/RIGHT labels), with
                            // its own pair of media ids for the live item.
                            if (gp.command2 == "Wall Portrait 1 2")
                            {
                                // création et ajout SEI URL Gauche
                                SEItem se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,LEFT¤" + gp.var2 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Right
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,RIGHT¤" + gp.var3 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Audio Compteur
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 420801;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32.SEID = se.CompteurSE;
                                se32._condSEI = "0," + gp.command4 + "¤0,2¤0,¤0,¤¤";
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                if (gp.var5 == 1)
                                {
                                    // création et ajout SEI media Garrotec Live Caméra
                                    se32 = new SEItem();
                                    se32.CompteurSEI = 0;
                                    se32.MediaItemID = 434725;
                                    se32.typeSEI = 0;
                                    se32.order = cpt4++;
                                    se32.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                    se._seil.Add(se32);
                                }
                                else
                                {
                                    // création et ajout SEI media Garrotec Live PTZ
                                    se32 = new SEItem();
                                    se32.CompteurSEI = 0;
                                    se32.MediaItemID = 434724;
                                    se32.typeSEI = 0;
                                    se32.order = cpt4++;
                                    se32.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                    se._seil.Add(se32);
                                }
                            }
                            // Walls named "2 1" use TOP and BOTTOM labels instead of LEFT and
                            // RIGHT, still reading `gp.var2` and `gp.var3` for the two zones.
                            if (gp.command2 == "Wall Portrait 2 1")
                            {
                                // création et ajout SEI URL Gauche
                                SEItem se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,TOP¤" + gp.var2 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Right
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,BOTTOM¤" + gp.var3 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Audio Compteur
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 420801;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32.SEID = se.CompteurSE;
                                se32._condSEI = "0," + gp.command4 + "¤0,2¤0,¤0,¤¤";
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                if (gp.var5 == 1)
                                {
                                    // création et ajout SEI media Garrotec Live Caméra
                                    se32 = new SEItem();
                                    se32.CompteurSEI = 0;
                                    se32.MediaItemID = 471514;
                                    se32.typeSEI = 0;
                                    se32.order = cpt4++;
                                    se32.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                    se._seil.Add(se32);
                                }
                                else
                                {
                                    // création et ajout SEI media Garrotec Live PTZ
                                    se32 = new SEItem();
                                    se32.CompteurSEI = 0;
                                    se32.MediaItemID = 471513;
                                    se32.typeSEI = 0;
                                    se32.order = cpt4++;
                                    se32.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                    se._seil.Add(se32);
                                }
                            }
                            // Same TOP/BOTTOM shape as the portrait 2×1 wall, differing only in
                            // the two live media ids.
                            if (gp.command2 == "Wall Landscape 2 1")
                            {
                                // création et ajout SEI URL Gauche
                                SEItem se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,TOP¤" + gp.var2 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Right
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,BOTTOM¤" + gp.var3 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Audio Compteur
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 420801;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32.SEID = se.CompteurSE;
                                se32._condSEI = "0," + gp.command4 + "¤0,2¤0,¤0,¤¤";
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                if (gp.var5 == 1)
                                {
                                    // création et ajout SEI media Garrotec Live Caméra
                                    se32 = new SEItem();
                                    se32.CompteurSEI = 0;
                                    se32.MediaItemID = 434741;
                                    se32.typeSEI = 0;
                                    se32.order = cpt4++;
                                    se32.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                    se._seil.Add(se32);
                                }
                                else
                                {
                                    // création et ajout SEI media Garrotec Live PTZ
                                    se32 = new SEItem();
                                    se32.CompteurSEI = 0;
                                    se32.MediaItemID = 434740;
                                    se32.typeSEI = 0;
                                    se32.order = cpt4++;
                                    se32.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                    se._seil.Add(se32);
                                }
                            }
                            // Three-zone walls read a third zone id from `gp.var4`. They add three
                            // URL items, the audio item and one live item, so `cpt4` advances by
                            // five here.
                            if (gp.command2 == "Wall Landscape 1 3")
                            {
                                // création et ajout SEI URL Gauche
                                SEItem se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,LEFT¤" + gp.var2 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Middle
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,MIDDLE¤" + gp.var3 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Right
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                // The third zone uses `gp.var4`. For example, `var4` = 30 gives
                                // "0,RIGHT¤30,5¤0,0¤0,0¤¤".
                                se32._condSEI = "0,RIGHT¤" + gp.var4 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Audio Compteur
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 420801;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32.SEID = se.CompteurSE;
                                se32._condSEI = "0," + gp.command4 + "¤0,2¤0,¤0,¤¤";
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // Three-zone walls make a three-way choice on `gp.var5`: 1 and 2
                                // each pick their own media id, and any other value picks a third.
                                if (gp.var5 == 1)
                                {
                                    // création et ajout SEI media Garrotec Live Caméra
                                    se32 = new SEItem();
                                    se32.CompteurSEI = 0;
                                    se32.MediaItemID = 434731;
                                    se32.typeSEI = 0;
                                    se32.order = cpt4++;
                                    se32.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                    se._seil.Add(se32);
                                }
                                else
                                {
                                    if (gp.var5 == 2)
                                    {
                                        // création et ajout SEI media Garrotec Live Caméra
                                        se32 = new SEItem();
                                        se32.CompteurSEI = 0;
                                        se32.MediaItemID = 434732;
                                        se32.typeSEI = 0;
                                        se32.order = cpt4++;
                                        se32.SEID = se.CompteurSE;
                                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                        se._seil.Add(se32);
                                    }
                                    else
                                    {
                                        // création et ajout SEI media Garrotec Live PTZ
                                        se32 = new SEItem();
                                        se32.CompteurSEI = 0;
                                        se32.MediaItemID = 434730;
                                        se32.typeSEI = 0;
                                        se32.order = cpt4++;
                                        se32.SEID = se.CompteurSE;
                                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                        se._seil.Add(se32);
                                    }
                                }
                            }
                            // Same three-zone shape with TOP/MIDDLE/BOTTOM labels and its own set
                            // of three live media ids.
                            if (gp.command2 == "Wall Landscape 3 1")
                            {
                                // création et ajout SEI URL Gauche
                                SEItem se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,TOP¤" + gp.var2 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Middle
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,MIDDLE¤" + gp.var3 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Bottom
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,BOTTOM¤" + gp.var4 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Audio Compteur
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 420801;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32.SEID = se.CompteurSE;
                                se32._condSEI = "0," + gp.command4 + "¤0,2¤0,¤0,¤¤";
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // `var5` == 1 picks 477826, == 2 picks 477825, and anything else
                                // picks 477823.
                                if (gp.var5 == 1)
                                {
                                    // création et ajout SEI media Garrotec Live Caméra
                                    se32 = new SEItem();
                                    se32.CompteurSEI = 0;
                                    se32.MediaItemID = 477826;
                                    se32.typeSEI = 0;
                                    se32.order = cpt4++;
                                    se32.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                    se._seil.Add(se32);
                                }
                                else
                                {
                                    if (gp.var5 == 2)
                                    {
                                        // création et ajout SEI media Garrotec Live Caméra
                                        se32 = new SEItem();
                                        se32.CompteurSEI = 0;
                                        se32.MediaItemID = 477825;
                                        se32.typeSEI = 0;
                                        se32.order = cpt4++;
                                        se32.SEID = se.CompteurSE;
                                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                        se._seil.Add(se32);
                                    }
                                    else
                                    {
                                        // création et ajout SEI media Garrotec Live PTZ
                                        se32 = new SEItem();
                                        se32.CompteurSEI = 0;
                                        se32.MediaItemID = 477823;
                                        se32.typeSEI = 0;
                                        se32.order = cpt4++;
                                        se32.SEID = se.CompteurSE;
                                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                        se._seil.Add(se32);
                                    }
                                }

                            }
                            // Portrait 1×3 uses the LEFT/MIDDLE/RIGHT labels of the landscape 1×3
                            // wall with different live media ids.
                            if (gp.command2 == "Wall Portrait 1 3")
                            {
                                // création et ajout SEI URL Gauche
                                SEItem se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,LEFT¤" + gp.var2 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Middle
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,MIDDLE¤" + gp.var3 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Right
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,RIGHT¤" + gp.var4 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Audio Compteur
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 420801;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32.SEID = se.CompteurSE;
                                se32._condSEI = "0," + gp.command4 + "¤0,2¤0,¤0,¤¤";
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);
                                if (gp.var5 == 1)
                                {
                                    // création et ajout SEI media Garrotec Live Caméra
                                    se32 = new SEItem();
                                    se32.CompteurSEI = 0;
                                    se32.MediaItemID = 434735;
                                    se32.typeSEI = 0;
                                    se32.order = cpt4++;
                                    se32.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                    se._seil.Add(se32);
                                }
                                else
                                {
                                    // Here `var5` == 2 picks 434734, and values other than 1 and 2
                                    // pick 434736.
                                    if (gp.var5 == 2)
                                    {
                                        // création et ajout SEI media Garrotec Live Caméra
                                        se32 = new SEItem();
                                        se32.CompteurSEI = 0;
                                        se32.MediaItemID = 434734;
                                        se32.typeSEI = 0;
                                        se32.order = cpt4++;
                                        se32.SEID = se.CompteurSE;
                                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                        se._seil.Add(se32);
                                    }
                                    else
                                    {
                                        // création et ajout SEI media Garrotec Live PTZ
                                        se32 = new SEItem();
                                        se32.CompteurSEI = 0;
                                        se32.MediaItemID = 434736;
                                        se32.typeSEI = 0;
                                        se32.order = cpt4++;
                                        se32.SEID = se.CompteurSE;
                                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                        se._seil.Add(se32);
                                    }
                                }
                            }
                            // Portrait 3×1 repeats the TOP/MIDDLE/BOTTOM pattern of the landscape
                            // 3×1 wall with its own live media ids.
                            if (gp.command2 == "Wall Portrait 3 1")
                            {
                                // création et ajout SEI URL Gauche
                                SEItem se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,TOP¤" + gp.var2 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Middle
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,MIDDLE¤" + gp.var3 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Bottom
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 70351;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32._condSEI = "0,BOTTOM¤" + gp.var4 + ",5¤0,0¤0,0¤¤";
                                se32.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);

                                // création et ajout SEI URL Audio Compteur
                                se32 = new SEItem();
                                se32.CompteurSEI = 0;
                                se32.MediaItemID = 420801;
                                se32.typeSEI = 3;
                                se32.order = cpt4++;
                                se32.SEID = se.CompteurSE;
                                se32._condSEI = "0," + gp.command4 + "¤0,2¤0,¤0,¤¤";
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                se._seil.Add(se32);
                                if (gp.var5 == 1)
                                {
                                    // création et ajout SEI media Garrotec Live Caméra
                                    se32 = new SEItem();
                                    se32.CompteurSEI = 0;
                                    se32.MediaItemID = 477802;
                                    se32.typeSEI = 0;
                                    se32.order = cpt4++;
                                    se32.SEID = se.CompteurSE;
                                    v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                    se._seil.Add(se32);
                                }
                                else
                                {
                                    // `var5` == 2 picks 477803, and values other than 1 and 2 fall
                                    // through to 477800.
                                    if (gp.var5 == 2)
                                    {
                                        // création et ajout SEI media Garrotec Live Caméra
                                        se32 = new SEItem();
                                        se32.CompteurSEI = 0;
                                        se32.MediaItemID = 477803; ;
                                        se32.typeSEI = 0;
                                        se32.order = cpt4++;
                                        se32.SEID = se.CompteurSE;
                                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                        se._seil.Add(se32);
                                    }
                                    else
                                    {
                                        // création et ajout SEI media Garrotec Live PTZ
                                        se32 = new SEItem();
                                        se32.CompteurSEI = 0;
                                        se32.MediaItemID = 477800;
                                        se32.typeSEI = 0;
                                        se32.order = cpt4++;
                                        se32.SEID = se.CompteurSE;
                                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                                        se._seil.Add(se32);
                                    }
                                }
                            }

                            // This layout adds one item carrying three zone pairs from `var2`,
                            // `var3` and `var4`. `doitNormal` stays true, so the `gp.var1` item
                            // follows it.
                            if (gp.command2 == "HFB5 Tablette")
                            {
                                // création et ajout SEI URL BOTTOM
                                SEItem se33 = new SEItem();
                                se33.CompteurSEI = 0;
                                se33.MediaItemID = 478881;
                                se33.typeSEI = 3;
                                se33.order = cpt4++;
                                // Example: `var2` = 1, `var3` = 2, `var4` = 3 give "...Design
                                // Final HFB 5b.xml¤1,5¤2,5¤3,5¤".
                                se33._condSEI = "NORVANIX\\multizones\\Design Final HFB 5b.xml¤" + gp.var2 + ",5¤" +
                                    gp.var3 + ",5¤" + gp.var4 + ",5¤";
                                se33.SEID = se.CompteurSE;
                                v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se33, v.tvtUser.Compteur);
                                se._seil.Add(se33);
                            }
                            

                        }
                        // Logs the state before the final step. Here `order` equals the number of
                        // items case 4 has added so far.
                        AjouteDebug("creeSElementSpecial doitNormal=" + doitNormal + " order=" + cpt4 +" id="+ gp.var1);
                        // Traces: with no transition found and an empty `command2`, only this item
                        // is added, with order 0. With a transition and "HFB5 Tablette", the
                        // orders are 0 (transition), 1 (layout) and 2 (this item). With a
                        // transition and "Motion Detection" with `var5` = 1, the orders run 0 to 4
                        // and this item is skipped.
                        if (doitNormal)
                        {
                             // ajout du mediaItem
                            SEItem se32 = new SEItem();
                            se32.CompteurSEI = 0;
                            se32.MediaItemID = gp.var1;
                            se32.typeSEI = 5;
                            se32.order = cpt4++;
                            se32.SEID = se.CompteurSE;
                            v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se32, v.tvtUser.Compteur);
                            se._seil.Add(se32);
                        }
                        break;

                    // Case 6 adds a single type-5 item for `gp.var1`, with order 1 rather than 0.
                    case 6:     // Scrolling 63024
                        AjouteDebug("creeSElementSpecial case 6, gp.var1=" + gp.var1);
                        SEItem se6 = new SEItem();
                        se6.CompteurSEI = 0;
                        se6.MediaItemID = gp.var1;
                        se6.typeSEI = 5;
                        se6.order = 1;
                        se6.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se6, v.tvtUser.Compteur);
                        se._seil.Add(se6);
                        break;

                    // Case 7 adds two items: a command item (media 882) whose first two pairs come
                    // from `gp.command2` and `gp.var2`, followed by the `gp.var1` item. The log
                    // text on the next line is the same as case 6's.
                    case 7:     // Contrôleur lecteur 64646
                        AjouteDebug("creeSElementSpecial case 6, gp.var1=" + gp.var1);
                        SEItem se7 = new SEItem();
                        se7.CompteurSEI = 0;
                        se7.MediaItemID = 882;      // command
                        se7.typeSEI = 3;
                        se7.order = 1;
                        // Example: `command2` = "abc" and `var2` = 7 give "0,abc¤0,7¤0,0¤0,0¤¤".
                        se7._condSEI = "0,"+gp.command2 + "¤0," + gp.var2 + "¤0,0¤0,0¤¤";     // IP
                        se7.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se7, v.tvtUser.Compteur);
                        se._seil.Add(se7);
                        se7 = new SEItem();
                        se7.CompteurSEI = 0;
                        se7.MediaItemID = gp.var1;  // clipboard
                        se7.typeSEI = 5;
                        // The command item takes order 1 and the clipboard item order 2, so
                        // nothing in this case uses order 0.
                        se7.order = 2;
                        se7.SEID = se.CompteurSE;
                        v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref se7, v.tvtUser.Compteur);
                        se._seil.Add(se7);
                        break;
                    // Unknown `special` values add no items and leave `se._seil` as it was.
                    default:
                        break;
                }
            }catch (Exception ex)
            {
                // The exception is logged by its message only and is not rethrown. The caller
                // cannot tell a partial list from a complete one except by inspecting `se._seil`
                // or the debug log.
                AjouteDebug("creeSElementSpecial Exception error:" + ex.Message);
            }
        }

    }
}
