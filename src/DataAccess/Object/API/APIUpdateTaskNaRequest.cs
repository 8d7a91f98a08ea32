/*
 * Extends the add-NA request with a Required TaskId for the task to update.
 */
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIUpdateTaskNaRequest : APIAddTaskNaRequest
    {
        [Required]
        public string TaskId { get; set; }
    }
}
