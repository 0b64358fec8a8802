namespace ActionEngine
{
    using System.Collections.Generic;

    /// <summary>
    /// Free actions of one kind. Get hands out a pooled action or a new one; a released action comes
    /// back through Pool.
    /// </summary>
    internal sealed class ActionPool<T> : IActionPool where T : ActionBase, new()
    {
        readonly Stack<T> free_ = new Stack<T>();

        public T Get()
        {
            var action = free_.Count > 0 ? free_.Pop() : new T();
            action.pool_ = this;
            return action;
        }

        public void Pool(ActionBase action)
        {
            free_.Push((T)action);
        }

        public void Preallocate(int count)
        {
            while (free_.Count < count) {
                free_.Push(new T());
            }
        }
    }
}
