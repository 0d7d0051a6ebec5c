// Helper of the java.util stand-ins (not a J# type): an Enumeration over a snapshot array.
namespace java.util
{
    internal sealed class ArrayEnumeration : Enumeration
    {
        private readonly object[] items;
        private int next;

        internal ArrayEnumeration(object[] items)
        {
            this.items = items;
        }

        public bool hasMoreElements() => next < items.Length;

        public object nextElement()
        {
            if (next >= items.Length)
                throw new NoSuchElementException("Enumeration");
            return items[next++];
        }
    }
}
