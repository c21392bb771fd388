/*
 * Declares an abstract base over NAnt's Task that adds no members of its own.
 */
using NAnt.Core;

namespace Brarito.NAnt.Core
{
    public abstract class TaskBase : Task
    {
    }
}
