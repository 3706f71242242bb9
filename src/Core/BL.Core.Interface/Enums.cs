/*
 * Gives constraint levels in the order ConsMethodInfo.CompareTo sorts by, and a flag set of
 * allowed constraint exceptions.
 */
using System;

namespace BL.Core.Interface
{
    public enum ConstraintLevel
    {
        StaticFixed,
        Field,
        Selectable
    }

    [Flags]
    public enum ConstraintExceptionType
    {
        NONE = 0,
        CrossTopSetValueConvertorNonVirtualFieldConsAllowed = 1
    }
}
