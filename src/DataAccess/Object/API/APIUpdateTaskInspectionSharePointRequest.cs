/*
 * An inspection update request that carries an extra AppId string.
 */
namespace BelteDor.DataAccess.Object.API
{
    public class APIUpdateTaskInspectionSharePointRequest : APIUpdateTaskInspectionRequest
    {
        public string AppId { get; set; }
    }
}
