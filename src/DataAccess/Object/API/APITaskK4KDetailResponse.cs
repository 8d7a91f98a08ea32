/*
 * Shapes a K4K task's detail reply. CarOwner and CarParties come as APIParties objects, dates and
 * times are strings, and the signature picture is kept apart from the Pictures list, with an
 * APITemplateESlip alongside.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskK4KDetailResponse
    {
        public string TaskId { get; set; }
        public string AccidentDate { get; set; }
        public string AccidentDateTime { get; set; }
        public string AccidentTime { get; set; }
        public string NoticeCode { get; set; }
        public string NoticeCodeDate { get; set; }
        public string SendInsuranceError { get; set; }
        public APIParties CarOwner { get; set; }
        public APIParties CarParties { get; set; }
        public APITaskPicture PictureSignature { get; set; }
        public List<APITaskPicture> Pictures { get; set; }
        public APITemplateESlip TemplateESlip { get; set; }
    }
}
