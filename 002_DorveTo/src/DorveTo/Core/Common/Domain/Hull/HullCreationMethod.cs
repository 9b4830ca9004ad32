/*
 * Hull creation methods: Convex is 0 and the default value, Concave is 1.
 */
namespace DorveTo.Core.Common.Domain.Hull
{
    enum HullCreationMethod
    {
        Convex,
        Concave
    }
}
