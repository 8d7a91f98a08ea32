/*
 * Holds one claim task, keyed by a text TaskId the caller supplies, with its type, process step,
 * insurer and account. Besides the optional CarId link, it keeps its own plate, brand, model,
 * driver and policy columns. It also records accident details, sending state, notice code and
 * knock-for-knock references. Child rows of ClaimCauseOfLoss, ClaimItem and TaskPicture are loaded
 * through their TaskId column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("Task")]
    public class Task
    {
        /// <summary>
        /// Not generated by the database, so a row must have its TaskId set before it is added.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string TaskId { get; set; }

        public Guid AccId { get; set; }
        /// <summary>
        /// TaskTypeId is text such as "NA", while TaskProcessId below is an int that is never null,
        /// so every task carries a process value.
        /// </summary>
        public string TaskTypeId { get; set; }
        public int TaskProcessId { get; set; }
        public string InsId { get; set; }
        public Guid? AppId { get; set; }
        /// <summary>
        /// Nullable, so a task may have no CarInfo row; the CarInfo navigation is then null and the
        /// task's own plate and model columns remain.
        /// </summary>
        public int? CarId { get; set; }
        public string CarRegisFront { get; set; }
        public string CarRegisBack { get; set; }
        public string CarRegisProvinceCode { get; set; }
        public string CarBrandId { get; set; }
        public string CarModelId { get; set; }
        public string CarMile { get; set; }
        public DateTime? AccidentDate { get; set; }
        public string AccidentPlace { get; set; }

        // Province code of the accident place.
        public string AccidentProvince { get; set; }

        public string AccidentDesc { get; set; }
        /// <summary>
        /// Coordinates are stored as text, such as "13.7563" and "100.5018" in the example.
        /// </summary>
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string DriverFirstName { get; set; }
        public string DriverLastName { get; set; }
        public string DriverPhoneNumber { get; set; }
        public string PolicyCode { get; set; }
        public DateTime? PolicyStartdate { get; set; }
        public DateTime? PolicyEnddate { get; set; }
        public string PolicyFirstName { get; set; }
        public string PolicyLastName { get; set; }
        public string PolicyPhoneNumber { get; set; }
        public string Ref1 { get; set; }
        public string Ref2 { get; set; }
        public string PrefixRef2 { get; set; }
        public string Note { get; set; }
        public string InsureRemark { get; set; }
        public string DamageConclusion { get; set; }
        /// <summary>
        /// A plain bool that starts false, while IsSendInsurance is bool? and can stay null.
        /// </summary>
        public bool IsUpload { get; set; }
        public bool? IsSendInsurance { get; set; }
        public string SendInsuranceMessage { get; set; }
        public string SendInsuranceError { get; set; }
        public string NoticeCode { get; set; }
        public DateTime? NoticeCodeDate { get; set; }
        public string NoticeCodeBy { get; set; }
        public string DeductExcessMessage { get; set; }

        // Token ids of the two RequestK4KLog rows a K4K task was built from.
        public Guid? K4KOwnerRefId { get; set; }

        public Guid? K4KPartyRefId { get; set; }
        /// <summary>
        /// Stored as a number only; no navigation to PartyAtFault is mapped on this class.
        /// </summary>
        public int? K4KPartyFaultId { get; set; }
        public DateTime? CreateDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string UpdateBy { get; set; }

        [ForeignKey("AccId")]
        public virtual AccountProfile AccountProfile { get; set; }

        [ForeignKey("TaskTypeId")]
        public virtual TaskType TaskType { get; set; }

        [ForeignKey("TaskProcessId")]
        public virtual TaskProcess TaskProcess { get; set; }

        [ForeignKey("InsId")]
        public virtual Insurer Insurer { get; set; }

        [ForeignKey("CarId")]
        public virtual CarInfo CarInfo { get; set; }

        /// <summary>
        /// Province is reached twice, so each ForeignKey attribute names its own column:
        /// CarRegisProvinceCode here and AccidentProvince below.
        /// </summary>
        [ForeignKey("CarRegisProvinceCode")]
        public virtual Province CarRegisProvince { get; set; }

        // Province of the accident (AccidentProvince).
        [ForeignKey("AccidentProvince")]
        public virtual Province Province { get; set; }

        [ForeignKey("CarBrandId")]
        public virtual CarBrand CarBrand { get; set; }

        [ForeignKey("CarModelId")]
        public virtual CarModel CarModel { get; set; }

        /// <summary>
        /// Both navigations go to RequestK4KLog; the ForeignKey attributes keep them apart by
        /// column.
        /// </summary>
        [ForeignKey("K4KOwnerRefId")]
        public virtual RequestK4KLog K4KOwner { get; set; }

        [ForeignKey("K4KPartyRefId")]
        public virtual RequestK4KLog K4KParty { get; set; }

        /// <summary>
        /// On these collections the attribute names the child's TaskId column, so each list holds
        /// the child rows whose TaskId equals this task's key.
        /// </summary>
        [ForeignKey("TaskId")]
        public virtual List<ClaimCauseOfLoss> ClaimCauseOfLosses { get; set; }

        [ForeignKey("TaskId")]
        public virtual List<ClaimItem> ClaimItems { get; set; }

        [ForeignKey("TaskId")]
        public virtual List<TaskPicture> TaskPictures { get; set; }
    }
}
