/*
 * Holds one action and its state in a single node that threads swap without locks. Take removes
 * the node, so after the first successful Take later calls get null. PushTransform replaces the
 * node with a new one whose state is transformed and retries when another thread changed the node
 * first. Once the node is taken, IsEmpty reports true and every transform returns false.
 */
using System;
using System.Threading;

internal sealed class AtomicAction<T>
{
    private ActionNode _node;

    public AtomicAction(Action<T> action, T state)
    {
        _node = new ActionNode(action, state);
    }

    public bool IsEmpty()
    {
        return Interlocked.CompareExchange(ref _node, null, null) == null;
    }

    public IActionNode Take()
    {
        return Interlocked.Exchange(ref _node, null);
    }

    public bool PushTransform(Func<T, T> transform)
    {
        ActionNode current, replacement, observed;
        do
        {
            // The compare-exchange here serves as an atomic read, because writing back the same
            // reference leaves the field as it was.
            current = Interlocked.CompareExchange(ref _node, _node, _node);
            if (current == null)
            {
                return false;
            }

            // The transform runs again on every retry, so under contention it can run more than
            // once for a single push.
            replacement = new ActionNode(current, transform);
            // If another thread swapped the node since the read, observed differs from current and
            // the loop tries again from the newer node.
            observed = Interlocked.CompareExchange(ref _node, replacement, current);
        } while (!ReferenceEquals(current, observed));

        return true;
    }

    private sealed class ActionNode : IActionNode
    {
        private readonly Action<T> _action;
        private readonly T _state;

        public ActionNode(Action<T> action, T state)
        {
            _action = action;
            _state = state;
        }

        /// <summary>
        /// Keeps the earlier action and stores only the transformed state; the earlier node itself
        /// is not changed.
        /// </summary>
        public ActionNode(ActionNode previous, Func<T, T> transform)
        {
            _action = previous._action;
            _state = transform(previous._state);
        }

        public void Invoke()
        {
            var action = _action;
            if (action == null)
            {
                return;
            }

            action(_state);
        }
    }

    public interface IActionNode
    {
        void Invoke();
    }
}
