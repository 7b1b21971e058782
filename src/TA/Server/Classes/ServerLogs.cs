using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data;
using System.Windows.Input;
using System.IO;
using System.Diagnostics;
using TA.TAES.Common;
using System.Xml.XPath;
using System.Threading;
using System.Globalization;
using TA.TAES.CMS.BL;
namespace TA.Server.Classes
{
    /// <summary>
    /// Reads the transaction log XML into a DataTable, keeping only Activity entries that pass
    /// FilterOptions and newest dates first.
    /// </summary>
    class ServerLogs
    { 
        CultureInfo OldCulture;
        
        public SrvLogFilterOptions FilterOptions;
       
        public ServerLogs()
        {
            // The thread culture is replaced until LoadLogEntries ends so Convert.ToDateTime
            // reads filter and log dates as day/month/year.
            OldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo CultureInfo = new System.Globalization.CultureInfo(OldCulture.Name);
            CultureInfo.DateTimeFormat.ShortDatePattern = "d/M/yyyy";
            CultureInfo.DateTimeFormat.DateSeparator = "/";
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo;
        }
        /// <summary>
        /// Returns the passed table unchanged when the file is missing or any step throws, so
        /// callers must handle null. Puts back the culture that the constructor replaced.
        /// </summary>
        public DataTable LoadLogEntries(String xmlFile, DataTable dt)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                if (File.Exists(xmlFile) == false) return dt;

                //get all node from xml
                XDocument document = XDocument.Load(xmlFile);
                IEnumerable<XElement> selectedNodes = from xml in document.Descendants("Activity") where GetLogFilterRecords(xml) select xml;

                // SelectedColumns must hold "names~captions", both comma lists of equal length,
                // e.g. "Id,UserName~No,User"; without a '~' the [1] index throws and the table
                // comes back unchanged. Unset, every child element of an entry becomes a column.
                String[] Columns = FilterOptions.SelectedColumns == null ? selectedNodes.SelectMany(x => x.Elements()).Select(x => x.Name.ToString()).Distinct().ToArray() : FilterOptions.SelectedColumns.Split('~')[0].Split(',');
                String[] ColumnsCaption = FilterOptions.SelectedColumns == null ? Columns : FilterOptions.SelectedColumns.Split('~')[1].Split(',');

                dt = GetSelectedData(selectedNodes, dt, Columns, ColumnsCaption, "FileExtension");


                return dt;
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.TAServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, String.Empty, ex);
                return dt;
            }
            finally
            {
                Mouse.OverrideCursor = null;
                System.Threading.Thread.CurrentThread.CurrentCulture = OldCulture;
            }

        }
        /// <summary>
        /// Any throw here, such as a missing child element or an unparsable date, drops the entry
        /// instead of failing the whole load.
        /// </summary>
        private bool GetLogFilterRecords(XElement ele)
        {
            try
            {
                //Apply Filter for Shared Rec
                if (FilterOptions.SharedRecList != null)
                {
                    // An empty SharedRecList rejects every entry; otherwise PartyID must equal one
                    // of the dictionary values, and the keys are ignored.
                    if (!FilterOptions.SharedRecList.Any(pair => pair.Value.Equals(ele.Element("PartyID").Value)))
                        return false;
                }
                //Apply Filter for UserName
                if (FilterOptions.UserName != null && !FilterOptions.UserName.Equals("All"))
                {
                    if (!ele.Element("UserName").Value.Equals(FilterOptions.UserName))
                        return false;
                }
                //Apply Filter for Status
                if (FilterOptions.Status != null && !FilterOptions.Status.Equals("All"))
                {
                    // A filter of Successed also keeps SuccessedWithWarning entries; every other
                    // status must match exactly.
                    if (FilterOptions.Status.Equals(OperationStatus.Successed.ToString()))
                    {
                        if (!(ele.Element("OperationStatus").Value.Equals(OperationStatus.SuccessedWithWarning.ToString()) || ele.Element("OperationStatus").Value.Equals(FilterOptions.Status)))
                            return false;
                    }
                    else
                    {
                        if (!ele.Element("OperationStatus").Value.Equals(FilterOptions.Status))
                            return false;
                    }


                }

                if (!String.IsNullOrWhiteSpace(FilterOptions.FromDate))
                {
                    // Only the date part of the entry is compared, so an entry at 23:59 on ToDate
                    // still passes.
                    DateTime xmlDate = Convert.ToDateTime(ele.Element("Date").Value).Date;
                    DateTime FromDate = Convert.ToDateTime(FilterOptions.FromDate);
                    DateTime ToDate;
                    // With FromDate set and ToDate empty, the range ends today; ToDate alone is
                    // ignored.
                    if (!String.IsNullOrWhiteSpace(FilterOptions.ToDate))
                        ToDate = Convert.ToDateTime(FilterOptions.ToDate);
                    else
                        ToDate = DateTime.Now.Date;

                    if ((xmlDate < FromDate) || (xmlDate > ToDate))
                        return false;
                }

                //Apply Filter for attributes: each key names a child element that must hold the value
                if (FilterOptions.FilterAttributes != null && FilterOptions.FilterAttributes.Any(pair => (string)ele.Element(pair.Key) != pair.Value))
                    return false;
                //Apply Filter for the range in days, hours and minutes back from now; all "0" (or unset) is no limit
                TimeSpan range = new TimeSpan(Convert.ToInt32(FilterOptions.DateRangeCode), Convert.ToInt32(FilterOptions.HourRangeCode), Convert.ToInt32(FilterOptions.MinuteRangeCode), 0);
                if (range > TimeSpan.Zero && DateTime.Parse(ele.Element("PhotoTimestampInUtc").Value, CultureInfo.CurrentCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal) < DateTime.UtcNow - range)
                    return false;

                return true;


            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.TAServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, String.Empty, ex);
                return false;
            }
        }



        /// <summary>
        /// When dt is null the columns are built from Columns; a passed table is filled as it
        /// stands.
        /// </summary>
        private DataTable GetSelectedData(IEnumerable<XElement> selectedNodes, DataTable dt, String[] Columns, String[] ColumnsCaption, String InclsionType)
        {
            DataTable returntable = null;
            try
            {

                bool IsDataTableAssigned = false;

                if (dt != null)
                {
                    returntable = dt;
                    IsDataTableAssigned = true;
                }
                else
                {

                    returntable = new DataTable("xmlProgress");
                }


                if (!IsDataTableAssigned)
                {
                    for (int len = 0; len < Columns.Length; len++)
                    {
                        DataColumn column = null;
                        if (Columns[len].Equals("Id"))
                        {
                            // The "Id" column is the auto-incremented row number.
                            column = new DataColumn(Columns[len], System.Type.GetType("System.Int32"));
                            column.Caption = ColumnsCaption[len];
                            column.AutoIncrement = true;
                            column.AutoIncrementSeed = 1;
                            column.AutoIncrementStep = 1;
                        }
                        else if (Columns[len].Equals("SortDate") || Columns[len].Equals("Time"))
                        {
                            column = new DataColumn(Columns[len]);
                            column.Caption = ColumnsCaption[len];
                            column.DataType = System.Type.GetType("System.DateTime");
                        }
                        else
                        {
                            column = new DataColumn(Columns[len]);
                            column.Caption = ColumnsCaption[len];
                            column.DataType = System.Type.GetType("System.String");
                        }

                        if (!returntable.Columns.Contains(column.ColumnName))
                        {
                            returntable.Columns.Add(column);
                        }
                    }
                    IsDataTableAssigned = true;
                }




                foreach (var ele in selectedNodes)
                {
                    DataRow dr = returntable.NewRow();
                    foreach (XElement tableColumn in ele.Descendants())
                    {
                        if (tableColumn.Name.ToString().Equals("Date") && returntable.Columns.Contains("SortDate"))
                        {
                            // With a SortDate column, each Date element fills both SortDate (day
                            // only, used for ordering) and Time (full timestamp), which must exist
                            // too or the row throws.
                            dr["SortDate"] = Convert.ToDateTime(tableColumn.Value).Date;
                            dr["Time"] = Convert.ToDateTime(tableColumn.Value);

                        }
                        else
                        {
                            if (returntable.Columns.Contains(tableColumn.Name.ToString()))
                            {
                                dr[tableColumn.Name.ToString()] = tableColumn.Value;
                            }
                        }
                    }
                    // Rows with .tmp, .bak, .aud or .d extensions are kept only when InclusionType
                    // starts with InclsionType; otherwise the row is discarded. A table without
                    // FileExtension keeps every row.
                    if (!returntable.Columns.Contains("FileExtension") || (Routines.GetExtension(Convert.ToString(dr["FileExtension"])).ToLower() != ".tmp"
                        && Routines.GetExtension(Convert.ToString(dr["FileExtension"])).ToLower() != ".bak"
                        && Routines.GetExtension(Convert.ToString(dr["FileExtension"])).ToLower() != ".aud"
                        && Routines.GetExtension(Convert.ToString(dr["FileExtension"])).ToLower() != ".d"))
                        returntable.Rows.Add(dr);
                    else if (Convert.ToString(dr["InclusionType"]).ToLower().IndexOf(InclsionType.ToLower()) == 0)
                    {
                        returntable.Rows.Add(dr);
                    }
                    else
                    {
                        dr.RejectChanges();
                    }

                }

                DataView view = new DataView(returntable);
                DataTable ResultTable = new DataTable();
                if (returntable.Columns.Contains("SortDate")) view.Sort = "SortDate DESC";
                if (returntable.Rows.Count > 0)
                {
                    // CopyToDataTable throws on an empty sequence, which is why this only runs
                    // when rows exist.
                    ResultTable = view.ToTable(returntable.TableName).AsEnumerable().CopyToDataTable();

                    int i = 1;
                    foreach (DataRow row in ResultTable.Rows)
                    {
                        // Ids are renumbered 1..n after sorting, so Id is the display position and
                        // not the auto-increment value.
                        if (ResultTable.Columns.Contains("Id")) row["Id"] = i;
                        i++;
                    }

                    // ToTable does not carry captions over, so they are copied by name.
                    foreach (DataColumn column in returntable.Columns)
                    {
                        if (!ResultTable.Columns.Contains(column.ColumnName))
                            continue;
                        ResultTable.Columns[column.ColumnName].Caption = column.Caption;
                    }

                    returntable = ResultTable;
                }


            }

            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.TAServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, String.Empty, ex);
            }

            return returntable;
        }


    }
}
