// Stand-in for J#'s java.lang.reflect.InvocationTargetException: wraps the exception thrown by an invoked method or constructor.
namespace java.lang.reflect
{
    public class InvocationTargetException : java.lang.Exception
    {
        private readonly java.lang.Throwable target;

        public InvocationTargetException(java.lang.Throwable target) : base(null, target)
        {
            this.target = target;
        }

        public virtual java.lang.Throwable getTargetException() => target;
    }
}
