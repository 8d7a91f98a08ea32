using System;

namespace MideFen.Library
{
    // Names match Task.TaskTypeId values (compared through ToString()).
    public enum EnumTaskTypeName
    {
        NA,
        ISP
    }
}
