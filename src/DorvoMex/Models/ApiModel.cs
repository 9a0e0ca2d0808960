/*
 * Declares plain data classes for employees and their ordering, thumbnails, multizone item lists,
 * command requests and results, and upload checks. Several nest: EmployeeOrderList holds
 * EmployeeOrder entries, EmployeeList holds Employee records (each with a list of TVTField),
 * multizoneHeadList holds multizoneItem entries, and verifyUpload holds verifyUploadItem entries.
 * Each parameterless constructor sets strings to "", numbers to 0, flags to false and lists to new
 * empty lists, so a new instance has no null members. Only multizoneItem and Employee add
 * behavior: ordering by name and a partial copy.
 */
using System;
using System.Collections.Generic;
using System.Web;
using DorvoMex.Providers;

namespace DorvoMex.Models
{
    public class EmployeeOrder
    {
        public int id { get; set; }
        public int tvtorder { get; set; }
        public EmployeeOrder()
        {
            id = 0;
            tvtorder = 0;
        }
    }

    public class EmployeeOrderList
    {
        public string name { get; set; }
        public int type { get; set; }
        public List<EmployeeOrder> employeeOrders { get; set; }
        public bool serverCanUpdateOrder { get; set; }
        public EmployeeOrderList()
        {
            // Starting with an empty list rather than null lets callers Add to or iterate the list
            // right away.
            employeeOrders = new List<EmployeeOrder>();
            type = 0;
            name = "";
            serverCanUpdateOrder = false;
        }
    }
    public class TVTThumbnail
    {
        public string databaseName { get; set; }
        public int id { get; set; }
        public string base64 { get; set; }
        public string logId { get; set; }
        public int dirType { get; set; }
        public int delete { get; set; }
        public bool highRes { get; set; }
        public string ePLVId { get; set; }

        public TVTThumbnail()
        {
            databaseName = "";
            id = 0;
            base64 = "";
            logId = "";
            dirType = 0;
            delete = 0;
            highRes = false;
            ePLVId = "";
        }
    }
    public class EmployeeList
    {
        public string name { get; set; }
        public int type { get; set; }
        public List<Employee> employees { get; set; }
        public int mustValidateNewRecord { get; set; }
        public bool mustValidate { get; set; }
        public bool mustCheck { get; set; }
        public bool mustUpdateModel { get; set; }
        public bool ePLVMode { get; set; }
        public bool replaceMode { get; set; }

        public EmployeeList()
        {
            employees = new List<Employee>();
            name = "";
            type = 0;
            mustValidateNewRecord = 0;
            mustValidate = false;
            mustCheck = false;
            mustUpdateModel = false;
            ePLVMode = false;
            replaceMode = false;
        }
    }
    public class multizoneItem : IComparable
    {
        public int id { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public bool hasFiles { get; set; }

        public multizoneItem()
        {
            id = 0;
            name = "";
            type = 0;
            hasFiles = false;
        }

        /// <summary>
        /// Implemented explicitly, so it is reached through IComparable, as
        /// List&lt;multizoneItem&gt;.Sort() does, rather than called as a public method on
        /// multizoneItem.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            // The cast throws InvalidCastException when obj is not a multizoneItem, and a null obj
            // throws NullReferenceException when mzItem.name is read.
            multizoneItem mzItem = (multizoneItem)obj;
            // String.Compare(string, string) is culture-sensitive and sorts a null name before any
            // non-null one; for example, "alpha" comes before "Beta", whereas an ordinal
            // comparison would put "Beta" first.
            return (System.String.Compare(name, mzItem.name));
        }


    }
    public class multizoneHeadList
    {
        public int maxId { get; set; }
        public string root { get; set; }
        /// <summary>
        /// These items can be ordered by name with Sort(), through multizoneItem's CompareTo.
        /// </summary>
        public List<multizoneItem> mzItems { get; set; }

        public multizoneHeadList()
        {
            mzItems = new List<multizoneItem>();
            root = "";
            maxId = 0;
        }
    }
    public class Employee
    {
        public string EmpId { get; set; }
        public List<TVTField> fields { get; set; }
        public string thumbnail { get; set; }
        public string databaseLastModified { get; set; }
        public string mdbId { get; set; }
        public string mdbLast { get; set; }
        public string logId { get; set; }

        public Employee()
        {
            EmpId = "";
            fields = new List<TVTField>();
            thumbnail = "";
            databaseLastModified = "";
            mdbId = "";
            mdbLast = "";
            logId = "";
        }

        /// <summary>
        /// Copies only EmpId; fields, thumbnail, databaseLastModified, mdbId, mdbLast and logId
        /// keep this instance's current values.
        /// </summary>
        public void copyFrom(Employee source)
        {
            EmpId = source.EmpId;
        }
    }

    public class everyWhereCommand
    {
        /// <summary>
        /// ids and types are separate lists; nothing in this class keeps them the same length or
        /// pairs their entries by index.
        /// </summary>
        public List<int> ids { get; set; }
        public List<int> types { get; set; }
        public int typeCommande { get; set; }
        public string commande { get; set; }
        public bool mywait { get; set; }
        public everyWhereCommand()
        {
            ids = new List<int>();
            types = new List<int>();
            typeCommande = 0;
            commande = "";
            mywait = false;
        }
    }
    public class verifyUploadItem
    {
        public string filename { get; set; }
        public int res { get; set; }
        public int id { get; set; }
        public string canvaId { get; set; }
        public string error { get; set; }
        public string newName { get; set; }
        public int newNameCount { get; set; }

        public verifyUploadItem()
        {
            filename = "";
            res = 0;
            error = "";
            id = 0;
            newName = "";
            newNameCount = 0;
            canvaId = "";
        }
    }

    public class verifyUpload
    {
        public int dirID { get; set; }
        public int type { get; set; }
        public List<verifyUploadItem> items { get; set; }

        public verifyUpload()
        {
            dirID = 0;
            type = 0;
            items = new List<verifyUploadItem>();
        }
    }



    public class stringExchange
    {
        public string name { get; set; }

        public stringExchange()
        {
            name = "";
        }
    }

    public class everyWhereResult
    {
        /// <summary>
        /// status is a public field, while the other members here are auto-properties; the
        /// constructor still sets it to "".
        /// </summary>
        public string status;
        public List<int> states { get; set; }
        public List<string> res { get; set; }

        public everyWhereResult()
        {
            states = new List<int>();
            res = new List<string>();
            status = "";
        }
    }



}
