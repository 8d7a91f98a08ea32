/*
 * An empty class; it has no members.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object
{
    public class TaskSearchModel
    {
    }
}
