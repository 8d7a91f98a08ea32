/*
 * Adds a TaskPictures list to the fields of APITaskBikesResponse.
 */
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskBikeInfoResponse : APITaskBikesResponse
    {
        public List<APITaskPicture> TaskPictures { get; set; }
    }
}
