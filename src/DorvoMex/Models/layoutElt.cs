/*
 * Exchange shapes for media items. TvtAngMediaItem2 groups a list of TvtAngMediaItem under an id
 * and a name. TvtAngMediaItemList bundles those groups with an ids string and an error text. The
 * two properties classes carry the editable settings of one media element, one form for reading
 * and one for saving. Per-user rights travel in both forms as lists of TvtSElementRights.
 * Constructors give strings an empty value and flags false, so a new object serialises without
 * nulls except for the rights lists.
 */
using System.Collections.Generic;
using System.Web;
using QuaviZo.sources;

namespace DorvoMex.Models
{
    public class TvtAngMediaItem2
    {
        public List<TvtAngMediaItem> mil { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public int parent { get; set; }

        /// <summary>
        /// The list starts empty and every string starts empty, so a new group has no null members.
        /// </summary>
        public TvtAngMediaItem2()
        {
            mil = new List<TvtAngMediaItem>();
            id = "";
            parent = 0;
            id = "";
            name = "";
        }
    }

    /// <summary>
    /// ids is a single string beside the mils list; nothing here keeps the two in step.
    /// </summary>
    public class TvtAngMediaItemList
    {
        public string ids { get; set; }
        public List<TvtAngMediaItem2> mils { get; set; }
        public string error { get; set; }

        public TvtAngMediaItemList()
        {
            ids = "";
            mils = new List<TvtAngMediaItem2>();
            error = "";
        }
    }

    /// <summary>
    /// Public fields with no initializers: userID and right start at 0 and userName starts null.
    /// </summary>
    public class TvtSElementRights
    {
        public int userID;
        public int right;
        public string userName;
    }


    /// <summary>
    /// Read form of a media element's settings. Unlike the save form, it holds the item itself in
    /// ang and also has mediaAccess, but it has no version, duration or rights-change flag.
    /// </summary>
    public class TvtMediaProperties
    {
        public int id { get; set; }
        public TvtAngMediaItem ang { get; set; }
        public string description { get; set; }
        public string tvtcond { get; set; }
        public bool copyWebAccess { get; set; }
        public bool allowAttachedWebAccess { get; set; }
        public bool visibleWebAccess { get; set; }
        public bool visibleWebAccess2 { get; set; }
        public bool legalDoc { get; set; }
        public bool licence { get; set; }
        public bool val1 { get; set; }
        public bool val2 { get; set; }
        public bool val3 { get; set; }
        public bool val4 { get; set; }
        public bool val5 { get; set; }
        public bool val6 { get; set; }
        public bool val7 { get; set; }
        public bool val8 { get; set; }
        public bool val9 { get; set; }
        public bool val10 { get; set; }
        public bool val11 { get; set; }
        public string mediaAccess { get; set; }
        public string title { get; set; }
        public string color1 { get; set; }
        public string color2 { get; set; }
        public string color3 { get; set; }
        public int thumbnailType  { get; set; }
        public int excelExport { get; set; }
        public string excelSheet { get; set; }
        public string excelName { get; set; }
        public string excelS1 { get; set; }
        public string excelS2 { get; set; }
        public string background { get; set; }
        public string Param6 { get; set; }
        public List<TvtSElementRights> slRightL { get; set; }
        

        /// <summary>
        /// ang gets a new TvtAngMediaItem, so it is not null after construction. slRightL stays
        /// null until a rights list is assigned, so check it before looping.
        /// </summary>
        public TvtMediaProperties()
        {
            title = "";
            slRightL = null;
            ang = new TvtAngMediaItem();
            description = "";
            id = 0;
            tvtcond = "";
            copyWebAccess = false;
            allowAttachedWebAccess = false;
            visibleWebAccess = false;
            visibleWebAccess2 = false;
            legalDoc = false;
            licence = false;
            val1 = false;
            val2 = false;
            val3 = false;
            val4 = false;
            val5 = false;
            val6 = false;
            val7 = false;
            val8 = false;
            val9 = false;
            val10 = false;
            val11 = false;
            mediaAccess = "";
            color1 = "";
            color2 = "";
            color3 = "";
            thumbnailType = 0;
            excelExport = 0;
            excelSheet = "";
            excelName = "";
            excelS1 = "";
            excelS2 = "";
            background = "";
            Param6 = "";
        }
    }


    /// <summary>
    /// Save form. It repeats most of the read-form settings and adds version, a duration with its
    /// setDuration flag, and slRightChange beside the rights list.
    /// </summary>
    public class TvtMediaPropertiesSave
    {
        public int id { get; set; }
        public string description { get; set; }
        public string title { get; set; }
        public string tvtcond { get; set; }
        public int version { get; set; }
        public bool copyWebAccess { get; set; }
        public bool allowAttachedWebAccess { get; set; }
        public bool visibleWebAccess { get; set; }
        public bool visibleWebAccess2 { get; set; }
        public bool legalDoc { get; set; }
        public bool licence { get; set; }
        public bool val1 { get; set; }
        public bool val2 { get; set; }
        public bool val3 { get; set; }
        public bool val4 { get; set; }
        public bool val5 { get; set; }
        public bool val6 { get; set; }
        public bool val7 { get; set; }
        public bool val8 { get; set; }
        public bool val9 { get; set; }
        public bool val10 { get; set; }
        public bool val11 { get; set; }
        public int duration { get; set; }
        public bool setDuration { get; set; }

        /// <summary>
        /// slRightL starts null here too. slRightChange is a separate flag, so the list and the
        /// flag can disagree when only one of them is set.
        /// </summary>
        public List<TvtSElementRights> slRightL { get; set; }
        public bool slRightChange { get; set; }
        public string color1 { get; set; }
        public string color2 { get; set; }
        public string color3 { get; set; }

        public int thumbnailType { get; set; }
        public int excelExport { get; set; }
        public string excelSheet { get; set; }
        public string excelName { get; set; }
        public string excelS1 { get; set; }
        public string excelS2 { get; set; }
        public string background { get; set; }
        public string Param6 { get; set; }

        /// <summary>
        /// Every bool starts false, every string empty and every int 0. A posted object that omits
        /// a member keeps that value when the serializer sets only the members it finds.
        /// </summary>
        public TvtMediaPropertiesSave()
        {
            slRightL = null;
            slRightChange = false;
            description = "";
            id = 0;
            title = "";
            tvtcond = "";
            copyWebAccess = false;
            allowAttachedWebAccess = false;
            visibleWebAccess = false;
            visibleWebAccess2 = false;
            legalDoc = false;
            version = 0;
            licence = false;
            val1 = false;
            val2 = false;
            val3 = false;
            val4 = false;
            val5 = false;
            val6 = false;
            val7 = false;
            val8 = false;
            val9 = false;
            val10 = false;
            val11 = false;
            setDuration = false;
            duration = 0;
            color1 = "";
            color2 = "";
            color3 = "";
            thumbnailType = 0;
            excelExport = 0;
            excelSheet = "";
            excelName = "";
            excelS1 = "";
            excelS2 = "";
            background = "";
            Param6 = "";
        }
        
    }
}
