namespace velmeren.lang;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

public abstract class QuickSort
{
    /// Compares two objects: &lt;0 if first precedes second, &gt;0 if after, or ==0 if equal.
    public abstract int compare(object object1, object object2);

    /// Returns the number of elements in the collection passed in.
    public abstract int count(object objects);

    /// Retrieve the element at <paramref name="index"/> (0-based).
    public abstract object extract(object objects, int index);

    /// Replace the element at <paramref name="index"/> with <paramref name="object"/>.
    public abstract void replace(object objects, int index, object @object);

    /// Sort the passed object using the QuickSort algorithm.
    public virtual object sort(object objects)
    {
        if (objects == null)
        {

            return null;
        }
        int NumElements = this.count(objects);
        if (NumElements < 2)
        {

            return objects;
        }
        return this.sort(objects, 0, NumElements - 1);
    }

    private object sort(object objects, int sOffset, int eOffset)
    {
        int startIndex = sOffset;
        int endIndex = eOffset;
        object buffer;
        object middle = this.extract(objects, (sOffset + eOffset) / 2);
        do
        {
            for (; this.compare(this.extract(objects, startIndex), middle) < 0; startIndex++)
            {
            }
            for (; this.compare(middle, this.extract(objects, endIndex)) < 0; endIndex += -1)
            {
            }
            if (startIndex <= endIndex)
            {
                buffer = this.extract(objects, startIndex);
                this.replace(objects, startIndex, this.extract(objects, endIndex));
                this.replace(objects, endIndex, buffer);

                startIndex++;
                endIndex += -1;
            }
        } while (startIndex <= endIndex);
        if (sOffset < endIndex)
        {
            objects = this.sort(objects, sOffset, endIndex);
        }
        if (startIndex < eOffset)
        {
            objects = this.sort(objects, startIndex, eOffset);
        }
        return objects;
    }
}
