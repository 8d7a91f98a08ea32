/*
 * Request pairing an account id with a TaskGenerateCode string, neither Required.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIScanTaskQRCodeRequest
    {
        public string AccId { get; set; }
        public string TaskGenerateCode { get; set; }
    }
}
