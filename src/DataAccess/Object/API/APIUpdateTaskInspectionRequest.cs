/*
 * Extends the add-inspection request with a Required TaskId that names the task to update.
 */
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIUpdateTaskInspectionRequest : APIAddTaskInspectionRequest
    {
        [Required]
        public string TaskId { get; set; }
    }
}
