/*
 * Inspection request that extends the base fields with an AppId string.
 */
namespace BelteDor.DataAccess.Object.API
{
    public class APIAddTaskInspectionSharePointRequest : APIAddTaskInspectionRequest
    {
        public string AppId { get; set; }
    }
}
