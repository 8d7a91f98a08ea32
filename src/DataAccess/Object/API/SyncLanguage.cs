/*
 * One language entry for sync, with non-nullable Sort and IsActive values.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class SyncLanguage
    {
        public string LanguageId { get; set; }
        public string LanguageName { get; set; }
        public int Sort { get; set; }
        public bool IsActive { get; set; }
    }
}
