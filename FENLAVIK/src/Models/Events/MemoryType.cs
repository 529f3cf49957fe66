/*
 * Memory kind for a change: volatile, non-volatile, or None.
 */
namespace FENLAVIK.Models.Events
{
    public enum MemoryType
    {
        Volatile = 0,
        NonVolatile = 1,
        None = 2
    }
}
