/*
 * Static helpers for delimiter-separated strings: counting delimiters and fields, pulling out or
 * searching for the Nth field, replacing some or all occurrences of a substring, padding to a
 * fixed width, and removing spaces. Fields are numbered from 0. dcount builds on count, and the
 * find and findIgnoreCase overloads loop over the fields dcount reports, pulling each one with
 * extract, so they share one idea of where fields begin and end. Each method has a
 * string-delimiter and a char-delimiter form that behave alike apart from the delimiter width. The
 * trim methods treat only the space character as blank.
 */
namespace velmeren.lang;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using System.Runtime.CompilerServices;
using java.lang;


public sealed class DString {
    /// <summary>
    /// Counts non-overlapping occurrences of delimiter, scanning left to right and jumping past
    /// each match, so count("aaaa", "aa") is 2, not 3. An empty input gives 0.
    /// </summary>
    [JavaFlags(0x19)]
    public static int count(string @string, string delimiter)
    {
        int matches = 0;
        int index = 0;
        int length = StringImpl.length(@string);
        if (length == 0)
        {
            return 0;
        }
        int delimiter_length = StringImpl.length(delimiter);
        while (index < length)
        {
            if (StringImpl.startsWith(@string, delimiter, index))
            {
                matches++;
                index += delimiter_length;
            }
            else
            {
                index++;
            }
        }
        return matches;
    }

    /// <summary>
    /// Counts every position holding the delimiter character; an empty input gives 0.
    /// </summary>
    [JavaFlags(0x19)]
    public static int count(string @string, char delimiter)
    {
        int matches = 0;
        int index = 0;
        int length = StringImpl.length(@string);
        if (length == 0)
        {
            return 0;
        }
        while (index < length)
        {
            if (StringImpl.charAt(@string, index) == delimiter)
            {
                matches++;
                index++;
            }
            else
            {
                index++;
            }
        }
        return matches;
    }

    /// <summary>
    /// Number of fields: one more than the delimiter count, except that an empty string has none.
    /// So "a,b" gives 2, "," gives 2 (two empty fields) and "" gives 0.
    /// </summary>
    [JavaFlags(0x19)]
    public static int dcount(string @string, string delimiter)
    {
        int fields = count(@string, delimiter);
        // The empty string is the only case left at 0; a non-empty string with no delimiter is one
        // field.
        if (fields != 0 || StringImpl.length(@string) != 0)
        {
            fields++;
        }
        return fields;
    }

    /// <summary>
    /// Char form of the field count, with the same rule that only an empty string has 0 fields.
    /// </summary>
    [JavaFlags(0x19)]
    public static int dcount(string @string, char delimiter)
    {
        int fields = count(@string, delimiter);
        if (fields != 0 || StringImpl.length(@string) != 0)
        {
            fields++;
        }
        return fields;
    }

    /// <summary>
    /// Returns field number offset, counted from 0: it skips offset delimiters, then cuts up to the
    /// next delimiter or the end. For "a,b,c" and ",", offset 1 finds the comma at 1, starts at 2,
    /// ends at the comma at 3 and gives "b". Offset 2 gives "c", and offset 3 runs out of
    /// delimiters and gives null. An offset of 0 or less returns the first field.
    /// </summary>
    [JavaFlags(0x19)]
    public static string extract(string @string, string delimiter, int offset)
    {
        int start = 0;
        int i;
        for (i = 0; i < offset; i++)
        {
            start = StringImpl.indexOf(@string, delimiter, start);
            if (start == -1)
            {
                break;
            }
            start += StringImpl.length(delimiter);
        }
        // Fewer than offset delimiters means the field does not exist, which callers see as null
        // rather than an empty string.
        if (start == -1)
        {
            return null;
        }
        int end = StringImpl.indexOf(@string, delimiter, start);
        // The last field has no delimiter after it, so it runs to the end of the string.
        if (end == -1)
        {
            return StringImpl.substring(@string, start, StringImpl.length(@string));
        }
        return StringImpl.substring(@string, start, end);
    }

    /// <summary>
    /// Same field lookup with a one-character delimiter, stepping one position past each match.
    /// </summary>
    [JavaFlags(0x19)]
    public static string extract(string @string, char delimiter, int offset)
    {
        int start = 0;
        int i;
        for (i = 0; i < offset; i++)
        {
            start = StringImpl.indexOf(@string, (int)delimiter, start);
            if (start == -1)
            {
                break;
            }
            start = start + 1;
        }
        if (start == -1)
        {
            return null;
        }
        int end = StringImpl.indexOf(@string, (int)delimiter, start);
        if (end == -1)
        {
            return StringImpl.substring(@string, start, StringImpl.length(@string));
        }
        return StringImpl.substring(@string, start, end);
    }

    /// <summary>
    /// Replaces every occurrence of old_string, rebuilding the whole string after each hit and
    /// resuming the search just past the inserted text, so replacement text is never searched
    /// again. Trace: ("aXbX", "X", "YY") gives "aYYbX", searches from 3, then gives "aYYbYY".
    /// </summary>
    [JavaFlags(0x19)]
    public static string replace(string @string, string old_string, string new_string)
    {
        int new_length = StringImpl.length(new_string);
        int old_length = StringImpl.length(old_string);
        int index = StringImpl.indexOf(@string, old_string);
        StringBuffer buffer = new StringBuffer();
        while (index != -1)
        {
            buffer.append(StringImpl.substring(@string, 0, index));
            buffer.append(new_string);
            buffer.append(StringImpl.substring(@string, index + old_length));
            @string = buffer.ToString();
            // The buffer is reused for each rebuild, so it is emptied once its text has been
            // copied back into @string.
            buffer.setLength(0);
            index = StringImpl.indexOf(@string, old_string, index + new_length);
        }
        return @string;
    }

    /// <summary>
    /// Replaces only the first occurrence, as the range 0 to 0.
    /// </summary>
    [JavaFlags(0x19)]
    public static string change(string @string, string old_string, string new_string)
    {
        return change(@string, old_string, new_string, 0, 0);
    }

    /// <summary>
    /// Replaces occurrences sindex through eindex of old_string, counted from 0 and inclusive, and
    /// leaves the others. If there are fewer than sindex + 1 occurrences, the input comes back
    /// unchanged. Trace: ("a-b-c-d", "-", "+", 1, 2) copies "a-b", then writes "+", "c", "+" and
    /// the tail "d", giving "a-b+c+d".
    /// </summary>
    [JavaFlags(0x19)]
    public static string change(string @string, string old_string, string new_string, int sindex, int eindex)
    {
        if (eindex < sindex)
        {
            throw new IllegalArgumentException("Starting index exceeds ending index.");
        }
        int old_length = StringImpl.length(old_string);

        int start = 0;
        int i;
        // Skips past the first sindex occurrences so start lands just after the last skipped one.
        for (i = 0; i < sindex; i++)
        {
            start = StringImpl.indexOf(@string, old_string, start);

            if (start == -1)
            {

                return @string;
            }

            start += old_length;
        }

        // Locates occurrence number sindex, the first to replace; everything before it is copied
        // as is.
        start = StringImpl.indexOf(@string, old_string, start);

        if (start == -1)
        {

            return @string;
        }

        StringBuffer buffer = new StringBuffer(StringImpl.substring(@string, 0, start));

        start += old_length;

        // The range is inclusive, so 1 to 2 means two replacements.
        int changes = eindex - sindex + 1;
        int next;
        for (int index = 0; index < changes; index++)
        {
            buffer.append(new_string);

            next = StringImpl.indexOf(@string, old_string, start);


            // Stops either when no further occurrence exists or after the last replacement. In
            // both cases the text from start onward is untouched and is appended whole after the
            // loop.
            if (next == -1 || index == changes - 1)
            {

                break;
            }

            buffer.append(StringImpl.substring(@string, start, next));
            start = next + old_length;
        }

        buffer.append(StringImpl.substring(@string, start));

        return buffer.ToString();
    }

    /// <summary>
    /// Returns a string exactly size characters long. 'r' in either case adds the delimiter on the
    /// left and keeps the rightmost size characters; any other justification adds it on the right
    /// and keeps the leftmost. Input longer than size is cut the same way, so ("abcdef", " ", 3,
    /// 'l') gives "abc" and with 'r' gives "def".
    /// </summary>
    [JavaFlags(0x19)]
    public static string pad(string @string, string delimiter, int size, char justification)
    {
        StringBuffer buffer = new StringBuffer(@string);
        justification = Character.toLowerCase(justification);
        while (buffer.length() < size)
        {
            if (justification == 'r')
            {
                buffer.insert(0, delimiter);
            }
            else
            {
                buffer.append(delimiter);
            }
        }
        // A multi-character delimiter can overshoot the size, so the result is cropped: ("ab",
        // "xy", 5, 'r') grows to "xyxyab" and keeps "yxyab".
        if (justification == 'r')
        {
            return StringImpl.substring(buffer.ToString(), buffer.length() - size, buffer.length());
        }
        return StringImpl.substring(buffer.ToString(), 0, size);
    }

    /// <summary>
    /// Char form of pad with the same justification and cropping rules. Each step adds one
    /// character, so it never overshoots, and cropping only matters for input already longer than
    /// size.
    /// </summary>
    [JavaFlags(0x19)]
    public static string pad(string @string, char delimiter, int size, char justification)
    {
        StringBuffer buffer = new StringBuffer(@string);
        justification = Character.toLowerCase(justification);
        while (buffer.length() < size)
        {
            if (justification == 'r')
            {
                buffer.insert(0, delimiter);
            }
            else
            {
                buffer.append(delimiter);
            }
        }
        if (justification == 'r')
        {
            return StringImpl.substring(buffer.ToString(), buffer.length() - size, buffer.length());
        }
        return StringImpl.substring(buffer.ToString(), 0, size);
    }

    /// <summary>
    /// Removes leading and trailing spaces and collapses each inner run of spaces to one, so "  a
    /// b  " gives "a b". Only ' ' is treated as blank; tabs and other whitespace are kept.
    /// </summary>
    [JavaFlags(0x19)]
    public static string trim(string @string)
    {
        int length = StringImpl.length(@string);
        // An empty input is returned as the same instance.
        if (length == 0)
        {

            return @string;
        }
        int start = 0;
        while (start < length)
        {
            if (StringImpl.charAt(@string, start) != ' ')
            {

                break;
            }
            start++;
        }
        int end = length - 1;
        // Bounded by start, so for a string of only spaces end stays below start, the copy loop
        // does nothing and the result is "".
        while (end >= start)
        {
            if (StringImpl.charAt(@string, end) != ' ')
            {

                break;
            }
            end += -1;
        }
        StringBuffer buffer = new StringBuffer();
        // True while the previous kept character was a space, so only the first space of a run is
        // copied.
        bool after_space = false;
        int c;
        for (int index = start; index <= end; index++)
        {
            c = StringImpl.charAt(@string, index);

            if (c == ' ')
            {
                if (!(after_space))
                {

                    after_space = true;

                    buffer.append((char)c);
                }
                continue;
            }
            after_space = false;

            buffer.append((char)c);
        }
        return buffer.ToString();
    }

    /// <summary>
    /// Index of the first field equal to substring, or -1; see the four-argument form.
    /// </summary>
    [JavaFlags(0x19)]
    public static int find(string @string, string delimiter, string substring)
    {
        return find(@string, delimiter, 0, substring);
    }

    [JavaFlags(0x19)]
    public static int find(string @string, char delimiter, string substring)
    {
        return find(@string, delimiter, 0, substring);
    }

    /// <summary>
    /// Scans fields from offset upward and returns the first whose text equals substring exactly,
    /// or -1. Each test calls extract, which rescans from the start of the string, so cost grows
    /// with the square of the field count. An empty string has no fields and so returns -1 even for
    /// an empty substring.
    /// </summary>
    [JavaFlags(0x19)]
    public static int find(string @string, string delimiter, int offset, string substring)
    {
        int fields = dcount(@string, delimiter);
        for (int index = offset; index < fields; index++)
        {
            if (StringImpl.equals(extract(@string, delimiter, index), substring))
            {
                return index;
            }
        }
        return -1;
    }

    /// <summary>
    /// Char-delimiter form of the same field search.
    /// </summary>
    [JavaFlags(0x19)]
    public static int find(string @string, char delimiter, int offset, string substring)
    {
        int fields = dcount(@string, delimiter);
        for (int index = offset; index < fields; index++)
        {
            if (StringImpl.equals(extract(@string, delimiter, index), substring))
            {
                return index;
            }
        }
        return -1;
    }

    [JavaFlags(0x19)]
    public static int findIgnoreCase(string @string, string delimiter, string substring)
    {
        return findIgnoreCase(@string, delimiter, 0, substring);
    }

    [JavaFlags(0x19)]
    public static int findIgnoreCase(string @string, char delimiter, string substring)
    {
        return findIgnoreCase(@string, delimiter, 0, substring);
    }

    /// <summary>
    /// Same field search as find, but the comparison ignores case.
    /// </summary>
    [JavaFlags(0x19)]
    public static int findIgnoreCase(string @string, string delimiter, int offset, string substring)
    {
        int fields = dcount(@string, delimiter);
        for (int index = offset; index < fields; index++)
        {
            if (StringImpl.equalsIgnoreCase(extract(@string, delimiter, index), substring))
            {
                return index;
            }
        }
        return -1;
    }

    /// <summary>
    /// Char-delimiter form of the case-insensitive field search.
    /// </summary>
    [JavaFlags(0x19)]
    public static int findIgnoreCase(string @string, char delimiter, int offset, string substring)
    {
        int fields = dcount(@string, delimiter);
        for (int index = offset; index < fields; index++)
        {
            if (StringImpl.equalsIgnoreCase(extract(@string, delimiter, index), substring))
            {
                return index;
            }
        }
        return -1;
    }

    /// <summary>
    /// Removes trailing spaces only; inner and leading spaces stay. A string of only spaces drives
    /// end to -1 and gives "".
    /// </summary>
    [JavaFlags(0x19)]
    public static string trimT(string @string)
    {
        int length = StringImpl.length(@string);
        if (length == 0)
        {

            return @string;
        }
        int end = length - 1;
        while (end >= 0)
        {
            if (StringImpl.charAt(@string, end) != ' ')
            {

                break;
            }
            end += -1;
        }
        return StringImpl.substring(@string, 0, end + 1);
    }

    /// <summary>
    /// Removes leading spaces only; a string of only spaces moves start to length and gives "".
    /// </summary>
    [JavaFlags(0x19)]
    public static string trimL(string @string)
    {
        int length = StringImpl.length(@string);
        if (length == 0)
        {

            return @string;
        }
        int start = 0;
        while (start < length)
        {
            if (StringImpl.charAt(@string, start) != ' ')
            {

                break;
            }
            start++;
        }

        return StringImpl.substring(@string, start, length);
    }

    /// <summary>
    /// Removes leading and trailing spaces without collapsing inner runs, unlike trim, so "  a   b
    /// " gives "a   b".
    /// </summary>
    [JavaFlags(0x19)]
    public static string trimB(string @string)
    {
        int length = StringImpl.length(@string);
        if (length == 0)
        {

            return @string;
        }
        int start = 0;
        while (start < length)
        {
            if (StringImpl.charAt(@string, start) != ' ')
            {

                break;
            }
            start++;
        }
        int end = length - 1;
        while (end >= start)
        {
            if (StringImpl.charAt(@string, end) != ' ')
            {

                break;
            }
            end += -1;
        }
        return StringImpl.substring(@string, start, end + 1);
    }
}
