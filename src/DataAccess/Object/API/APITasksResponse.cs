/*
 * Returns one page of tasks with the current, previous and next page numbers, the page size and
 * the total record count.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITasksResponse
    {
        public int ThisPage { get; set; }
        public int PreviousPage { get; set; }
        public int NextPage { get; set; }
        public int PageSize { get; set; }
        public int TotalRecord { get; set; }
        public List<APITaskInfo> Tasks { get; set; }
    }
}
