/*
 * One claim item: a numeric id with a name and a description.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIClaimItem
    {
        public long Id { get; set; }
        public string ItemName { get; set; }
        public string ItemDesc { get; set; }
    }
}
