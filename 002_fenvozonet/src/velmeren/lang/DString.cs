namespace velmeren.lang;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using System.Runtime.CompilerServices;
using java.lang;


public sealed class DString {
    [JavaFlags(0x19)]
    public static int count(string @string, string delimiter)
    {
        int num1 = 0;
        int num2 = 0;
        int num3 = StringImpl.length(@string);
        if (num3 == 0)
        {
            return 0;
        }
        int num4 = StringImpl.length(delimiter);
        while (num2 < num3)
        {
            if (StringImpl.startsWith(@string, delimiter, num2))
            {
                num1++;
                num2 += num4;
            }
            else
            {
                num2++;
            }
        }
        return num1;
    }

    [JavaFlags(0x19)]
    public static int count(string @string, char delimiter)
    {
        int num1 = 0;
        int num2 = 0;
        int num3 = StringImpl.length(@string);
        if (num3 == 0)
        {
            return 0;
        }
        while (num2 < num3)
        {
            if (((int)StringImpl.charAt(@string, num2)) == ((int)delimiter))
            {
                num1++;
                num2++;
            }
            else
            {
                num2++;
            }
        }
        return num1;
    }

    [JavaFlags(0x19)]
    public static int dcount(string @string, string delimiter)
    {
        int num1 = count(@string, delimiter);
        if (num1 != 0 || StringImpl.length(@string) != 0)
        {
            num1++;
        }
        return num1;
    }

    [JavaFlags(0x19)]
    public static int dcount(string @string, char delimiter)
    {
        int num1 = count(@string, delimiter);
        if (num1 != 0 || StringImpl.length(@string) != 0)
        {
            num1++;
        }
        return num1;
    }

    [JavaFlags(0x19)]
    public static string extract(string @string, string delimiter, int offset)
    {
        int num1 = 0;
        int num2;
        for (num2 = 0; num2 < offset; num2++)
        {
            num1 = StringImpl.indexOf(@string, delimiter, num1);
            if (num1 == -1)
            {
                break;
            }
            num1 += StringImpl.length(delimiter);
        }
        if (num1 == -1)
        {
            return null;
        }
        int num3 = StringImpl.indexOf(@string, delimiter, num1);
        if (num3 == -1)
        {
            return StringImpl.substring(@string, num1, StringImpl.length(@string));
        }
        return StringImpl.substring(@string, num1, num3);
    }

    [JavaFlags(0x19)]
    public static string extract(string @string, char delimiter, int offset)
    {
        int num1 = 0;
        int num2;
        for (num2 = 0; num2 < offset; num2++)
        {
            num1 = StringImpl.indexOf(@string, (int)delimiter, num1);
            if (num1 == -1)
            {
                break;
            }
            num1 = num1 + 1;
        }
        if (num1 == -1)
        {
            return null;
        }
        int num3 = StringImpl.indexOf(@string, (int)delimiter, num1);
        if (num3 == -1)
        {
            return StringImpl.substring(@string, num1, StringImpl.length(@string));
        }
        return StringImpl.substring(@string, num1, num3);
    }

    [JavaFlags(0x19)]
    public static string replace(string @string, string old_string, string new_string)
    {
        int num1 = StringImpl.length(new_string);
        int num2 = StringImpl.length(old_string);
        int num3 = StringImpl.indexOf(@string, old_string);
        StringBuffer sBuffer1 = new StringBuffer();
        while (num3 != -1)
        {
            sBuffer1.append(StringImpl.substring(@string, 0, num3));
            sBuffer1.append(new_string);
            sBuffer1.append(StringImpl.substring(@string, num3 + num2));
            @string = sBuffer1.ToString();
            sBuffer1.setLength(0);
            num3 = StringImpl.indexOf(@string, old_string, num3 + num1);
        }
        return @string;
    }

    [JavaFlags(0x19)]
    public static string change(string @string, string old_string, string new_string)
    {
        return change(@string, old_string, new_string, 0, 0);
    }

    [JavaFlags(0x19)]
    public static string change(string @string, string old_string, string new_string, int sindex, int eindex)
    {
        if (eindex < sindex)
        {
            throw new IllegalArgumentException("Starting index exceeds ending index.");
        }
        int num1 = StringImpl.length(old_string);

        int num2 = 0;
        int num3;
        for (num3 = 0; num3 < sindex; num3++)
        {
            num2 = StringImpl.indexOf(@string, old_string, num2);

            if (num2 == -1)
            {

                return @string;
            }

            num2 += num1;
        }

        num2 = StringImpl.indexOf(@string, old_string, num2);

        if (num2 == -1)
        {

            return @string;
        }

        StringBuffer sBuffer1 = new StringBuffer(StringImpl.substring(@string, 0, num2));

        num2 += num1;

        int num4 = eindex - sindex + 1;
        int num5;
        for (int index = 0; index < num4; index++)
        {
            sBuffer1.append(new_string);

            num5 = StringImpl.indexOf(@string, old_string, num2);


            if (num5 == -1 || index == num4 - 1)
            {

                break;
            }

            sBuffer1.append(StringImpl.substring(@string, num2, num5));
            num2 = num5 + num1;
        }

        sBuffer1.append(StringImpl.substring(@string, num2));

        return sBuffer1.ToString();
    }

    [JavaFlags(0x19)]
    public static string pad(string @string, string delimiter, int size, char justification)
    {
        StringBuffer sBuffer1 = new StringBuffer(@string);
        justification = Character.toLowerCase(justification);
        while (sBuffer1.length() < size)
        {
            if (((int)justification) == ((int)'r'))
            {
                sBuffer1.insert(0, delimiter);
            }
            else
            {
                sBuffer1.append(delimiter);
            }
        }
        if (((int)justification) == ((int)'r'))
        {
            return StringImpl.substring(sBuffer1.ToString(), sBuffer1.length() - size, sBuffer1.length());
        }
        return StringImpl.substring(sBuffer1.ToString(), 0, size);
    }

    [JavaFlags(0x19)]
    public static string pad(string @string, char delimiter, int size, char justification)
    {
        StringBuffer sBuffer1 = new StringBuffer(@string);
        justification = Character.toLowerCase(justification);
        while (sBuffer1.length() < size)
        {
            if (((int)justification) == ((int)'r'))
            {
                sBuffer1.insert(0, delimiter);
            }
            else
            {
                sBuffer1.append(delimiter);
            }
        }
        if (((int)justification) == ((int)'r'))
        {
            return StringImpl.substring(sBuffer1.ToString(), sBuffer1.length() - size, sBuffer1.length());
        }
        return StringImpl.substring(sBuffer1.ToString(), 0, size);
    }

    [JavaFlags(0x19)]
    public static string trim(string @string)
    {
        int num1 = StringImpl.length(@string);
        if (num1 == 0)
        {

            return @string;
        }
        int num2 = 0;
        while (num2 < num1)
        {
            if (((int)StringImpl.charAt(@string, num2)) != ((int)' '))
            {

                break;
            }
            num2++;
        }
        int num3 = num1 - 1;
        while (num3 >= num2)
        {
            if (((int)StringImpl.charAt(@string, num3)) != ((int)' '))
            {

                break;
            }
            num3 += -1;
        }
        StringBuffer sBuffer1 = new StringBuffer();
        bool flag1 = false;
        int num4;
        for (int index = num2; index <= num3; index++)
        {
            num4 = StringImpl.charAt(@string, index);

            if (((int)num4) == ((int)' '))
            {
                if (!(flag1))
                {

                    flag1 = true;

                    sBuffer1.append((char)num4);
                }
                continue;
            }
            flag1 = false;

            sBuffer1.append((char)num4);
        }
        return sBuffer1.ToString();
    }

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

    [JavaFlags(0x19)]
    public static int find(string @string, string delimiter, int offset, string substring)
    {
        int num1 = dcount(@string, delimiter);
        for (int index = offset; index < num1; index++)
        {
            if (StringImpl.equals(extract(@string, delimiter, index), (object)substring))
            {
                return index;
            }
        }
        return -1;
    }

    [JavaFlags(0x19)]
    public static int find(string @string, char delimiter, int offset, string substring)
    {
        int num1 = dcount(@string, delimiter);
        for (int index = offset; index < num1; index++)
        {
            if (StringImpl.equals(extract(@string, delimiter, index), (object)substring))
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

    [JavaFlags(0x19)]
    public static int findIgnoreCase(string @string, string delimiter, int offset, string substring)
    {
        int num1 = dcount(@string, delimiter);
        for (int index = offset; index < num1; index++)
        {
            if (StringImpl.equalsIgnoreCase(extract(@string, delimiter, index), substring))
            {
                return index;
            }
        }
        return -1;
    }

    [JavaFlags(0x19)]
    public static int findIgnoreCase(string @string, char delimiter, int offset, string substring)
    {
        int num1 = dcount(@string, delimiter);
        for (int index = offset; index < num1; index++)
        {
            if (StringImpl.equalsIgnoreCase(extract(@string, delimiter, index), substring))
            {
                return index;
            }
        }
        return -1;
    }

    [JavaFlags(0x19)]
    public static string trimT(string @string)
    {
        int num1 = StringImpl.length(@string);
        if (num1 == 0)
        {

            return @string;
        }
        int num2 = num1 - 1;
        while (num2 >= 0)
        {
            if (((int)StringImpl.charAt(@string, num2)) != ((int)' '))
            {

                break;
            }
            num2 += -1;
        }
        return StringImpl.substring(@string, 0, num2 + 1);
    }

    [JavaFlags(0x19)]
    public static string trimL(string @string)
    {
        int num1 = StringImpl.length(@string);
        if (num1 == 0)
        {

            return @string;
        }
        int num2 = 0;
        while (num2 < num1)
        {
            if (((int)StringImpl.charAt(@string, num2)) != ((int)' '))
            {

                break;
            }
            num2++;
        }

        return StringImpl.substring(@string, num2, num1);
    }

    [JavaFlags(0x19)]
    public static string trimB(string @string)
    {
        int num1 = StringImpl.length(@string);
        if (num1 == 0)
        {

            return @string;
        }
        int num2 = 0;
        while (num2 < num1)
        {
            if (((int)StringImpl.charAt(@string, num2)) != ((int)' '))
            {

                break;
            }
            num2++;
        }
        int num3 = num1 - 1;
        while (num3 >= num2)
        {
            if (((int)StringImpl.charAt(@string, num3)) != ((int)' '))
            {

                break;
            }
            num3 += -1;
        }
        return StringImpl.substring(@string, num2, num3 + 1);
    }
}
