/*
 * Holds a notice number and its optional date-time, together with the lower-case success flag and
 * message of the reply.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class K4KNotice
    {
        public string NoticeNumber { get; set; }
        public DateTime? NoticeDatetime { get; set; }
        public bool success { get; set; }
        public string message { get; set; }
    }
}
