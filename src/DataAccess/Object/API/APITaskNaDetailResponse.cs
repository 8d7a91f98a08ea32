/*
 * Shapes an NA task's detail reply. Car data, claim causes, claim items and pictures arrive as
 * nested API objects, while every date, time, place and coordinate is a string. The signature
 * picture is separate from the Pictures list, and the notice fields hold the code, NoticeCodeBy
 * and the notice date and times.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskNaDetailResponse
    {
        public string TaskId { get; set; }
        public APITaskProcess TaskProcess { get; set; }
        public APICarInfo CarInfo { get; set; }
        /// <summary>
        /// Date, time and combined date-time are three separate strings; nothing in this type keeps
        /// them consistent.
        /// </summary>
        public string AccidentDate { get; set; }
        public string AccidentDateTime { get; set; }
        public string AccidentTime { get; set; }
        public string AccidentPlace { get; set; }
        public string AccidentProvince { get; set; }
        public string AccidentDesc { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string DriverFirstName { get; set; }
        public string DriverLastName { get; set; }
        public string DriverNumber { get; set; }
        public List<APIClaimCauseOfLoss> ClaimCauseOfLosses { get; set; }
        public List<APIClaimItem> ClaimItems { get; set; }
        public APITaskPicture PictureSignature { get; set; }
        public List<APITaskPicture> Pictures { get; set; }
        public APITemplateESlip TemplateESlip { get; set; }
        public string DeductExcessMessage { get; set; }
        public string NoticeCode { get; set; }
        public string NoticeCodeBy { get; set; }
        public string NoticeDate { get; set; }
        public string NoticeDateTime { get; set; }
        public string NoticeTime { get; set; }
    }
}
