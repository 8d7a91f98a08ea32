/*
 * Inspection request that adds an AppId string to the base fields.
 */
namespace BelteDor.DataAccess.Object.API
{
    public class APIAddTaskInspectionQuavemexRequest : APIAddTaskInspectionRequest
    {
        public string AppId { get; set; }
    }
}
