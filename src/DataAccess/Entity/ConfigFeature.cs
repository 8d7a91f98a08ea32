/*
 * Per-insurer switches for app features, plus a phone number, in a row whose key is the insurer's
 * InsId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("ConfigFeature")]
    public class ConfigFeature
    {
        // Shares the insurer's key: at most one settings row per insurer (configured in MyContext).
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string InsId { get; set; }

        /// <summary>
        /// Every flag is bool?, so null is a third state besides true and false, and code reading a
        /// flag must choose how to treat it.
        /// </summary>
        public bool? FeatureDRY { get; set; }
        public bool? FeatureISP { get; set; }
        public bool? FeatureK4K { get; set; }
        public bool? FeatureLert { get; set; }
        public bool? FeatureRoadside { get; set; }
        public bool? FeatureLertK4K { get; set; }
        public bool? FeatureLertToCall { get; set; }
        public string LertToCallPhoneNumber { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime UpdateDate { get; set; }
        public string UpdateBy { get; set; }
    }
}
