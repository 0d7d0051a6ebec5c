// Stand-in for J#'s java.util.Stack: a last-in first-out Vector.
namespace java.util
{
    /// <summary>
    /// Unlike java.util.Stack, this stub has no peek, empty or search.
    /// </summary>
    public class Stack : Vector
    {
        public Stack() { }

        public virtual object push(object item)
        {
            addElement(item);
            return item;
        }

        public virtual object pop()
        {
            lock (this)
            {
                int n = size();
                if (n == 0)
                    throw new EmptyStackException();
                object top = elementAt(n - 1);
                removeElementAt(n - 1);
                return top;
            }
        }
    }
}
