/*
 * Reports whether a task is in the Running state, wrapped in a result that always marks success; a
 * null task counts as not running.
 */
using System.Threading.Tasks;

namespace Dalmeren.Base.Adapters
{
    public class TaskAdapter
    {
        public static Result<bool> IsRunning(Task source)
        {
            return new Result<bool>
            {
                Value = source != null && source.Status == TaskStatus.Running,
                Success = true
            };
        }
    }
}
