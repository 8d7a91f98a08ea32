/*
 * Adds an AppId string to the inspection update request.
 */
namespace BelteDor.DataAccess.Object.API
{
    public class APIUpdateTaskInspectionQuavemexRequest : APIUpdateTaskInspectionRequest
    {
        public string AppId { get; set; }
    }
}
