/*
 * Parses a multipart/form-data POST body into a Hashtable that maps each field name to a Vector of
 * its values in arrival order. Plain fields become Strings. File fields become FileUpload objects
 * whose content is either kept in memory or written into baseDirectory under the client's bare
 * file name. parse reads the input stream line by line with readLine, using removeEOS to cut line
 * endings and getLocalFilePath to place files. It throws on a wrong method, a wrong content type,
 * an oversized body, a missing boundary, a malformed part header or a body that ends early.
 */
using System;
using javax.servlet.http;
using StringImpl = com.ms.vjsharp.lang.StringImpl;
namespace velmeren.fenvozo
{
    public sealed class MultiPartForm
    {
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;"), 
        com.ms.vjsharp.cor.JavaFlags(26)]
        private static System.String getLocalFilePath(System.String _baseDirectory, System.String _filePath)
        {
            System.String localFilePath;
            // Both slash kinds are treated alike, so only the last path segment of the client's
            // name is kept: "C:\docs\a.txt" gives slash_position 7 and the segment "a.txt".
            int slash_position = _filePath.Replace('\\', '/').LastIndexOf('/');
            if (slash_position == - 1)
            {
                localFilePath = Utils.concatPaths(_baseDirectory, _filePath);
            }
            else
            {
                localFilePath = Utils.concatPaths(_baseDirectory, _filePath.Substring(slash_position + 1));
            }
            // After joining, every separator is turned into the platform's own separator
            // character.
            return localFilePath.Replace('/', java.io.File.separatorChar).Replace('\\', java.io.File.separatorChar);
        }
        [com.ms.vjsharp.cor.JavaFlags(26)]
        private static int removeEOS(sbyte[] buffer, int bytes_read)
        {
            // Trims a trailing "\n" or "\r\n" from the count, for example "ab\r\n" with count 4
            // gives 2; a lone trailing "\r" stays. It expects bytes_read to be at least 1.
            if (buffer[bytes_read - 1] == '\n')
            {
                bytes_read--;
                if (bytes_read > 0 && buffer[bytes_read - 1] == '\r')
                    bytes_read--;
            }
            return bytes_read;
        }
        [com.ms.vjsharp.cor.JavaFlags(25)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public static java.util.Hashtable parse(HttpServletRequest _request, System.String baseDirectory, int maxContentLength)
        {
            // Without a charset, names and text values keep the decoding of the plain string
            // conversions below.
            return parse(_request, baseDirectory, maxContentLength, null);
        }
        [com.ms.vjsharp.cor.JavaFlags(25)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public static java.util.Hashtable parse(HttpServletRequest _request, System.String baseDirectory, int maxContentLength, System.String charset)
        {
            System.String method = _request.getMethod();
            // Only POST is accepted, compared without regard to case.
            if (!StringImpl.equalsIgnoreCase(method, "POST"))
                throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.unsupported", "Method-Type", method));
            System.String contentType = _request.getContentType();
            if (contentType == null)
                throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.field_was_not_found", "Content-Type"));
            // The semicolon is part of the required prefix, so the header must carry parameters
            // after the media type.
            if (!StringImpl.startsWith(StringImpl.toLowerCase(contentType), "multipart/form-data;"))
                throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.unsupported", "Content-Type", contentType));

            // A maxContentLength of -1 disables the size check. A request whose length is unknown
            // reports -1 and so always passes.
            if (maxContentLength != - 1)
            {
                int contentLength = _request.getContentLength();
                if (contentLength > maxContentLength)
                    throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.request_content_length_exceeds_maximum_request_content_length", "" + (contentLength), "" + (maxContentLength)));
            }
            // The tag is searched in the header's original casing. Everything after "boundary=" up
            // to the end of the header is taken as the boundary.
            int index = StringImpl.indexOf(contentType, CONTENT_BOUNDARY_TAG);
            if (index == - 1)
                throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.content_boundary_was_not_found", CONTENT_BOUNDARY_TAG));
            System.String contentBoundary = StringImpl.substring(contentType, index + CONTENT_BOUNDARY_TAG.Length);
            if (contentBoundary == null)
                throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.content_boundary_was_not_found", CONTENT_BOUNDARY_TAG));
            if (contentBoundary.Length == 0)
                throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.content_boundary_was_not_found", CONTENT_BOUNDARY_TAG));
            // Delimiter lines in the body carry two extra dashes: boundary "abc" gives "--abc"
            // between parts and "--abc--" after the last part.
            contentBoundary = "--" + contentBoundary;
            System.String endContentBoundary = contentBoundary + "--";
            bool contentDisposition_was_found;
            int i, j, bytes_read, pre_bytes_read;
            System.String line, lower_line, name, filename, contentType_str;
            java.io.OutputStream os;
            FileUpload fileUpload;
            Object values;
            java.io.ByteArrayOutputStream pre_buffer = new java.io.ByteArrayOutputStream();
            java.util.Hashtable hash = new java.util.Hashtable();
            // Lines longer than BUF_SIZE come back from readLine in several pieces, and each piece
            // is handled as its own line.
            sbyte[] buffer = new sbyte[Constants.BUF_SIZE];
            sbyte[] pre_line = new sbyte[Constants.BUF_SIZE];
            int max_line_size = buffer.Length;
            javax.servlet.ServletInputStream sis = _request.getInputStream();
            // The first line of the body must be the opening delimiter.
            if ((bytes_read = sis.readLine(buffer, 0, max_line_size)) < 0)
                throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.unexpected_end_of_input_stream_while_searching_for_content"));
            bytes_read = removeEOS(buffer, bytes_read);
            if (!StringImpl.startsWith(StringImpl.createString(buffer, 0, bytes_read), contentBoundary))
                throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.content_boundary_was_not_found", contentBoundary));
            // Each pass handles one part. It starts with the line just after a delimiter, and when
            // the pass ends, buffer holds the delimiter that closed the part.
            while ((bytes_read = sis.readLine(buffer, 0, max_line_size)) >= 0)
            {
                contentDisposition_was_found = false;
                while (true)
                {
                    bytes_read = removeEOS(buffer, bytes_read);
                    line = StringImpl.createString(buffer, 0, bytes_read);
                    lower_line = StringImpl.toLowerCase(line);
                    // Header lines before Content-Disposition are skipped; reaching the end of the
                    // stream without finding it is an error.
                    if (StringImpl.startsWith(lower_line, "content-disposition"))
                    {
                        contentDisposition_was_found = true;
                        break;
                    }
                    if ((bytes_read = sis.readLine(buffer, 0, max_line_size)) < 0)
                        break;
                }
                if (!contentDisposition_was_found)
                    throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.unexpected_end_of_input_stream_while_searching_for_content"));
                if (!StringImpl.startsWith(lower_line, "content-disposition"))
                    throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.invalid_content_header", line));
                // Attributes are looked for only after the first ';'. Offsets come from the
                // lowercased copy, but values are cut from the original line, so their case is
                // preserved.
                index = StringImpl.indexOf(lower_line, ';');
                if (index == - 1)
                    throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.invalid_content_header", line));
                // The offset 6 is the length of name=" and points at the first character of the
                // value.
                i = StringImpl.indexOf(lower_line, "name=\"", index);
                j = StringImpl.indexOf(lower_line, "\"", i + 6);
                if (i == - 1 || j == - 1)
                    throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.invalid_content_header", line));
                name = StringImpl.substring(line, i + 6, j);
                // With a charset, the name is turned back into bytes by getBytes and decoded again
                // with that charset.
                if (charset != null)
                {
                    sbyte[] bytes = StringImpl.getBytes(name);
                    name = StringImpl.createString(bytes, 0, bytes.Length, charset);
                }
                // The filename search starts at the closing quote of the name. Without a filename
                // attribute the part is treated as a plain field.
                i = StringImpl.indexOf(lower_line, "filename=\"", j);
                j = StringImpl.indexOf(lower_line, "\"", i + 10);
                if (i == - 1 || j == - 1)
                {
                    filename = null;
                }
                else
                {
                    filename = StringImpl.substring(line, i + 10, j);
                    if (charset != null)
                    {
                        sbyte[] bytes = StringImpl.getBytes(filename);
                        filename = StringImpl.createString(bytes, 0, bytes.Length, charset);
                    }
                }
                if ((bytes_read = sis.readLine(buffer, 0, max_line_size)) < 0)
                    throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.unexpected_end_of_input_stream_while_searching_for_content"));
                bytes_read = removeEOS(buffer, bytes_read);
                line = StringImpl.createString(buffer, 0, bytes_read);
                lower_line = StringImpl.toLowerCase(line);
                if (StringImpl.startsWith(lower_line, "content-type"))
                {
                    // The offset 13 skips "content-type:", and trim drops the spaces around the
                    // value. A Content-Type line must be followed by the blank line checked next.
                    contentType_str = StringImpl.trim(StringImpl.substring(line, 13));
                    if ((bytes_read = sis.readLine(buffer, 0, max_line_size)) < 0)
                        throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.unexpected_end_of_input_stream_while_searching_for_content"));
                    bytes_read = removeEOS(buffer, bytes_read);
                    line = StringImpl.createString(buffer, 0, bytes_read);
                }
                else
                {
                    contentType_str = "application/octet-stream";
                }
                // Headers must end with an empty line, or the part is rejected.
                if (line.Length != 0)
                    throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.invalid_content_header", line));
                if (filename == null)
                {
                    pre_buffer.reset();
                    // Writes one line behind the reader. The previous line is kept in pre_line and
                    // written only once the next line proves not to be a delimiter, so the line
                    // ending just before the delimiter can be trimmed.
                    if ((pre_bytes_read = sis.readLine(pre_line, 0, max_line_size)) >= 0)
                    {
                        while ((bytes_read = sis.readLine(buffer, 0, max_line_size)) >= 0)
                        {
                            if (StringImpl.startsWith(StringImpl.createString(buffer, 0, bytes_read), contentBoundary))
                                break;
                            pre_buffer.write(pre_line, 0, pre_bytes_read);
                            System.Array.Copy(buffer, 0, pre_line, 0, bytes_read);
                            pre_bytes_read = bytes_read;
                        }
                        // For "hello\r\n" followed by "--abc", pre_line still holds "hello\r\n"
                        // here, and removeEOS cuts it to "hello" before it is written.
                        pre_bytes_read = removeEOS(pre_line, pre_bytes_read);
                        pre_buffer.write(pre_line, 0, pre_bytes_read);
                    }
                    // Without a charset, the collected bytes are turned into text by
                    // pre_buffer.ToString().
                    if (charset == null)
                    {
                        values = pre_buffer.ToString();
                    }
                    else
                    {
                        sbyte[] bytes = pre_buffer.toByteArray();
                        values = StringImpl.createString(bytes, 0, bytes.Length, charset);
                    }
                }
                else
                {
                    os = null;
                    try
                    {
                        // An empty filename with no content is read up to the next delimiter and
                        // stored nowhere.
                        if (filename.Length == 0)
                        {
                            values = null;
                            while ((bytes_read = sis.readLine(buffer, 0, max_line_size)) >= 0)
                            {
                                if (StringImpl.startsWith(StringImpl.createString(buffer, 0, bytes_read), contentBoundary))
                                    break;
                            }
                        }
                        else
                        {
                            System.String localFilePath = null;
                            fileUpload = new FileUpload();
                            fileUpload.contentType = contentType_str;
                            fileUpload.remoteFilePath = filename;
                            // Without baseDirectory the upload is collected in memory; otherwise
                            // it is streamed to a file named after the client's last path segment.
                            if (baseDirectory == null)
                            {
                                os = new java.io.ByteArrayOutputStream();
                            }
                            else
                            {
                                localFilePath = getLocalFilePath(baseDirectory, filename);
                                os = new java.io.BufferedOutputStream(new java.io.FileOutputStream(localFilePath));
                            }
                            // Same one-line lookbehind as for text fields, so the file does not
                            // end with the line break that precedes the delimiter.
                            if ((pre_bytes_read = sis.readLine(pre_line, 0, max_line_size)) >= 0)
                            {
                                while ((bytes_read = sis.readLine(buffer, 0, max_line_size)) >= 0)
                                {
                                    if (StringImpl.startsWith(StringImpl.createString(buffer, 0, bytes_read), contentBoundary))
                                        break;
                                    os.write(pre_line, 0, pre_bytes_read);
                                    System.Array.Copy(buffer, 0, pre_line, 0, bytes_read);
                                    pre_bytes_read = bytes_read;
                                }
                                pre_bytes_read = removeEOS(pre_line, pre_bytes_read);
                                os.write(pre_line, 0, pre_bytes_read);
                            }
                            if (baseDirectory == null)
                            {
                                fileUpload.buffer = ((java.io.ByteArrayOutputStream) os).toByteArray();
                            }
                            else
                            {
                                fileUpload.localFilePath = localFilePath;
                            }
                            values = fileUpload;
                        }
                    }
                    finally
                    {
                        // Only the file stream is closed here, even when reading fails; the
                        // in-memory stream needs no closing.
                        if (baseDirectory != null && os != null)
                            os.close();
                    }
                }
                // Repeated names accumulate in one Vector in arrival order. A null value, from an
                // empty file field, adds nothing.
                if (values != null)
                {
                    java.util.Vector vector;
                    if (hash.containsKey(name))
                    {
                        vector = ( java.util.Vector ) hash.get(name);
                        vector.addElement(values);
                    }
                    else
                    {
                        vector = new java.util.Vector();
                        vector.addElement(values);
                    }
                    hash.put(name, vector);
                }
                // The body ended before a delimiter closed this part.
                if (bytes_read < 0)
                    throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.unexpected_end_of_input_stream_while_searching_for_content"));
                // Only the closing delimiter ends parsing. An ordinary delimiter leaves the loop
                // condition to read the next part's first header line.
                if (StringImpl.startsWith(StringImpl.createString(buffer, 0, bytes_read), endContentBoundary))
                    break;
            }
            return hash;
        }
        public MultiPartForm():base()
        {
        }
        /// <summary>
        /// Marker that separates the boundary value in the Content-Type header.
        /// </summary>
        private const System.String CONTENT_BOUNDARY_TAG = "boundary=";
        private const int EOF = - 1;
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), 
        com.ms.vjsharp.cor.JavaFlags(4227076)]
        public Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
