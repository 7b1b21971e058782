using System;
using System.Collections.Generic;
namespace TA.Server.Classes
{
    /// <summary>
    /// Filters and columns for ServerLogs. A struct, so ServerLogs.FilterOptions needs no initialising;
    /// a member left null filters nothing.
    /// </summary>
    public struct SrvLogFilterOptions
    {
        public Dictionary<String, String> SharedRecList;
        public Dictionary<String, String> FilterAttributes;
        public String UserName;
        public String Status;
        public String FromDate;
        public String ToDate;
        public String SelectedColumns;
        public String StoreId;
        public String DateRangeCode;
        public String HourRangeCode;
        public String MinuteRangeCode;
    }
}
