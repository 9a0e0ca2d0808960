/*
 * Defines three data-holder classes with public get/set properties and constructors that set
 * starting values. TvtAngTable carries its column descriptions as a list of TvtAngField.
 * TvtAngMediaItem holds one media entry and implements the non-generic IComparable, so sorting
 * through a default comparer orders items by their text.
 */
using System;
using System.Collections.Generic;

namespace DorvoMex.Models
{
    /********** for the lists into jsonObjects (config & flashlaunch pages) ********/
    public class TvtAngField
    {
        public string name { get; set; }
        public string type { get; set; }
        public bool notVisibleTVT { get; set; }
        public bool notVisibleWEB { get; set; }
        public bool notEditWEB { get; set; }
        public bool hideColumnWEB { get; set; }
        public bool heritage { get; set; }
        public string columnTitle { get; set; }
        public int columnWidth { get; set; }
        public int columnMinWidth { get; set; }
        public string defaultValue { get; set; }
        public int numList { get; set; }
        public string tableName { get; set; }
        public string tableField { get; set; }
        public int tO_templateNum { get; set; }
        public bool mandatory { get; set; }
        /// <summary>
        /// Every string property starts as an empty string rather than null, so callers can
        /// concatenate or compare without null checks. notVisibleTVT and columnMinWidth are not
        /// assigned here and keep the language defaults, false and 0.
        /// </summary>
        public TvtAngField()
        {
            name = "";
            type = "";
            notVisibleWEB = false;
            notEditWEB = false;
            hideColumnWEB = false;
            heritage = false;
            columnTitle = "";
            columnWidth = 0;
            defaultValue = "";
            numList = 0;
            tableName = "";
            tableField = "";
            tO_templateNum = 0;
            mandatory = false;
        }
    }

    /********** TvtAngTable Object **************/
    public class TvtAngTable
    {
        public int typeVue { get; set; }
        public int previewDesignID { get; set; }
        public int Flags { get; set; }
        public int recordsCount { get; set; }
        public string lastModified { get; set; }
        public string title { get; set; }
        public int rowHeight { get; set; }
        public int maxWidth { get; set; }
        public int duration { get; set; }
        public string design { get; set; }
        public bool randomP { get; set; }
        public bool multicast { get; set; }
        public bool mustUpdateRubriques { get; set; }
        public bool mustUpdateModels { get; set; }
        public bool newEditionMode { get; set; }
        public string param { get; set; }
        public int screenType { get; set; }
        public int screenWidth { get; set; }
        public int screenHeight { get; set; }
        public int canvaType { get; set; }
        public bool keepRatio { get; set; }
        public bool autoSave { get; set; }
        public bool bigThumbnails { get; set; }
        public bool stats { get; set; }
        public bool publicAccess { get; set; }
        public bool checkout { get; set; }
        public string backgroundColor { get; set; }
        public string weightList { get; set; }
        public string tvtcond { get; set; }
        public string theme { get; set; }
        public int themeId { get; set; }
        public int specialType { get; set; }
        public string specialTypeParameter { get; set; }
        public string selectedRubriques { get; set; }
        public string rubriqueLevels { get; set; }
        public bool thumbnail { get; set; }
        public bool highResThumbnail { get; set; }
        public bool plv { get; set; }
        public bool lockedMode { get; set; }
        public bool fastModel { get; set; }
        public bool setSoundLevel { get; set; }
        public bool setSynchro { get; set; }
        public bool doNotShowDefaultModel { get; set; }
        public int soundLevel { get; set; }
        public string synchroParams { get; set; }
        /// <summary>
        /// Column descriptions in order; each entry is a TvtAngField.
        /// </summary>
        public List<TvtAngField> fields { get; set; }
        /// <summary>
        /// Every string property starts empty and every number at 0. mustUpdateModels, screenType,
        /// screenWidth, screenHeight, canvaType and autoSave are not assigned here, so they hold
        /// the language defaults, false or 0.
        /// </summary>
        public TvtAngTable()
        {
            mustUpdateRubriques = false;
            thumbnail = false;
            previewDesignID = 0;
            typeVue = 0;
            // Created empty so fields can be added right away without a null check.
            fields = new List<TvtAngField>();
            Flags = 0;
            recordsCount = 0;
            lastModified = "";
            title = "";
            rowHeight = 0;
            maxWidth = 0;
            design = "";
            duration = 0;
            randomP = false;
            multicast = false;
            param = "";
            newEditionMode = false;
            keepRatio = false;
            backgroundColor = "";
            weightList = "";
            tvtcond = "";
            theme = "";
            themeId = 0;
            bigThumbnails = false;
            stats = false;
            checkout = false;
            publicAccess = false;
            specialType = 0;
            specialTypeParameter = "";
            selectedRubriques = "";
            rubriqueLevels = "";
            lockedMode = false;
            fastModel = false;
            setSoundLevel = false;
            soundLevel = 0;
            highResThumbnail = false;
            plv = false;
            synchroParams = "";
            setSynchro = false;
            doNotShowDefaultModel = false;
        }
    }

    /**** TvtAngMediaItem object sent to the client ****/
    public class TvtAngMediaItem : IComparable
    {
        public int id { get; set; }
        public string text { get; set; }
        public int parent { get; set; }
        public int type { get; set; }
        public string subtype { get; set; }
        public int dirType { get; set; }
        public bool hasItems { get; set; }
        public string root { get; set; }
        public string base64 { get; set; }
        public string fileUrl { get; set; }
        public int sizex { get; set; }
        public int sizey { get; set; }
        public int duration { get; set; }
        public string title { get; set; }
        public bool doNotCopy { get; set; }
        public bool allowAll { get; set; }
        public bool googleSync { get; set; }
        public bool doNotRename { get; set; }
        public bool legal { get; set; }
        public bool licence { get; set; }
        public bool warn { get; set; }
        public bool hasVign { get; set; }
        public string lastModified { get; set; }
        public string canvaId { get; set; }
        public string description { get; set; }
        public int encoded { get; set; }
        public int sp { get; set; }
        public bool attached { get; set; }
        public string Param6 { get; set; }
        /// <summary>
        /// Most strings start empty, but base64, fileUrl and description are not assigned and stay
        /// null, and duration keeps its default of 0. Code reading these three strings must allow
        /// for null.
        /// </summary>
        public TvtAngMediaItem()
        {
            this.text = "";
            id = 0;
            sp = 0;
            type = 0;
            subtype = "";
            parent = 0;
            dirType = 0;
            root = "";
            hasItems = false;
            sizex = 0;
            sizey = 0;
            lastModified = "";
            title = "";
            doNotCopy = false;
            allowAll = false;
            googleSync = false;
            canvaId = "";
            doNotRename = false;
            warn = false;
            licence = false;
            legal = false;
            encoded = 0;
            attached = false;
            hasVign = false;
            Param6 = "";
        }
        //IComparable   //special methods to sort
        int IComparable.CompareTo(object obj)  //sort by ALPHA asc.
        {
            // The cast throws InvalidCastException if obj is another type. A null obj casts to
            // null, and reading obja.text then throws NullReferenceException.
            TvtAngMediaItem obja = (TvtAngMediaItem)obj;
            // string.Compare uses the current culture. For example, with text "apple" and "Banana"
            // it returns a negative value, so "apple" sorts first even though uppercase letters
            // come first in ordinal order. A null text sorts before any non-null text, and two
            // null texts compare equal.
            return string.Compare(this.text, obja.text);
        }
    }
}
