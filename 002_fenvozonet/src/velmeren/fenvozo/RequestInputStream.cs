/*
 * Wraps one request's input stream, counts every byte it consumes, and copies bytes read through
 * its read methods to the handler's debug log stream when one is set and the source is not a
 * ByteArrayInputStream. The underscore methods read the raw stream with no limit; _readHeader uses
 * them to parse the request line and headers. The servlet overrides read, skip and readLine are
 * capped by a byte budget set through setBytesAvailable. _init resets both counters, so until
 * setBytesAvailable is called those overrides report end of stream.
 */
namespace velmeren.fenvozo;
using java.io;
using javax.servlet;
using javax.servlet.http;
using java.util;

public sealed class RequestInputStream : ServletInputStream {
    Request request;
    java.io.InputStream @is;
    long bytesRead;
    long bytesAvailable;
    /// <summary>
    /// Allocated once, only when a header length limit is configured, and reused by every
    /// _readHeader call, so each call overwrites the bytes of the previous header.
    /// </summary>
    public sbyte[] header_buffer;

    public RequestInputStream(Request _request) {
        // -1 means no limit, and _readHeader then allocates its own growable buffer instead of
        // this one.
        if (fenvozo.max_request_header_length != -1) {
            {
                int headerLength = fenvozo.max_request_header_length;
                if ((headerLength < 0)) {
                    throw new java.lang.NegativeArraySizeException();
                }
                else {
                    this.header_buffer = new sbyte[headerLength];
                }
            }
        }
        this.request = _request;
    }

    /// <summary>
    /// Must run before any read; it also zeroes the body budget, so body reads return -1 or null
    /// until setBytesAvailable is called.
    /// </summary>
    public void _init(java.io.InputStream _is) {
        this.@is = _is;
        this.bytesRead = 0;
        this.bytesAvailable = 0;
    }



    public int _read() {
        int c = @is.read();
        if ((c != -1)) {
            bytesRead++;
            if (((request.handler.debug_log_request_os != null) 
                && !(@is is ByteArrayInputStream))) {
                request.handler.debug_log_request_os.write(c);
            }
        }
        return c;
    }



    public int _read(sbyte[] bytes) {
        return _read(bytes, 0, bytes.Length);
    }



    public int _read(sbyte[] bytes, int offset, int length) {
        int read = @is.read(bytes, offset, length);
        // Results of -1 (end of stream) and 0 leave the counter and the log untouched.
        if ((read > 0)) {
            bytesRead += read;
            if (((request.handler.debug_log_request_os != null) 
                && !(@is is ByteArrayInputStream))) {
                request.handler.debug_log_request_os.write(bytes, offset, read);
            }
        }
        return read;
    }



    /// <summary>
    /// Skipped bytes count toward bytesRead but are never written to the debug log.
    /// </summary>
    public long _skip(long n) {
        long skipped = @is.skip(n);
        if ((skipped > 0)) {
            bytesRead += skipped;
        }
        return skipped;
    }



    /// <summary>
    /// Returns a copy longer by size; if the sum overflows int, the negative length makes it throw
    /// NegativeArraySizeException.
    /// </summary>
    static sbyte[] grow_array(sbyte[] buffer, int size) {
        sbyte[] newBuffer;
        {
            int newLength = (buffer.Length + size);
            if ((newLength < 0)) {
                throw new java.lang.NegativeArraySizeException();
            }
            else {
                newBuffer = new sbyte[newLength];
            }
        }
        java.lang.System.arraycopy(buffer, 0, newBuffer, 0, buffer.Length);
        return newBuffer;
    }



    /// <summary>
    /// Reads through the budget-capped readLine, so it cannot read past the body limit. A trailing
    /// "\n" or "\r\n" is stripped, for example "abc\r\n" gives c=5, then bOffset 4 and 3, returning
    /// "abc". It returns null only when no byte was read; a final unterminated line is returned as
    /// is.
    /// </summary>
    public string _readLine() {
        sbyte[] buffer = new sbyte[1024];
        int bOffset = 0;
        int length = 1024;
        while (true) {
            int c = readLine(buffer, bOffset, length);
            if ((c == -1)) {
                if ((bOffset == 0)) {
                    return null;
                }
                break;
            }
            else {
                if ((c > 0)) {
                    bOffset += c;
                    {
                        if ((((char)(buffer[(bOffset - 1)])) == '\n')) {
                            bOffset -= 1;
                            if (((bOffset > 0) 
                                && (((char)(buffer[(bOffset - 1)])) == '\r'))) {
                                bOffset -= 1;
                            }
                            break;
                        }
                        else {
                            // length is the room left past bOffset. After 900 bytes with no
                            // newline, length is 124 (under 128), so the buffer grows to 2048 and
                            // length becomes 1148, which again ends at the array's end.
                            length -= c;
                            if ((length < 128)) {
                                length += 1024;
                                buffer = grow_array(buffer, 1024);
                            }
                        }
                    }
                }
            }
        }
        return com.ms.vjsharp.lang.StringImpl.createString(buffer, 0, bOffset);
    }



    /// <summary>
    /// Unlike readLine, this ignores bytesAvailable; it is the raw line reader used for headers.
    /// </summary>
    public int _readLine(sbyte[] buffer, int sOffset, int length) {
        int read = Utils.readLine(@is, buffer, sOffset, length);
        if ((read > 0)) {
            bytesRead += read;
            if (((request.handler.debug_log_request_os != null) 
                && !(@is is ByteArrayInputStream))) {
                request.handler.debug_log_request_os.write(buffer, sOffset, read);
            }
        }
        return read;
    }



    /// <summary>
    /// Reads one request line (uri true) or one header. When multiline_request_headers is on, it
    /// joins folded continuation lines: "Accept: a\r\n\tb\r\n" becomes "Accept: a b".
    /// </summary>
    public string _readHeader(bool uri) {
        int size;
        sbyte[] buffer;
        // Without a limit, a fresh 1024-byte buffer grows as needed; with a limit, the fixed-size
        // header_buffer is used and overflow is an error.
        if ((fenvozo.max_request_header_length == -1)) {
            size = 1024;
            buffer = new sbyte[size];
        }
        else {
            size = fenvozo.max_request_header_length;
            buffer = header_buffer;
        }
        int length = size;
        int bOffset = 0;
        bool doingMultiline = false;
        while (true) {
            int c = _readLine(buffer, bOffset, length);
            // End of stream returns whatever has been collected, which may be zero bytes, rather
            // than null.
            if ((c == -1)) {
                break;
            }
            else {
                if ((c > 0)) {
                    bOffset += c;
                    {
                        // This chunk continues the previous line, which had its line end stripped.
                        // Its first byte (a space or tab) becomes one space, and further leading
                        // spaces and tabs are shifted out.
                        if (doingMultiline) {
                            // mark where is the beginning of the line
                            int i = (bOffset - c);
                            // replace the leading white space character with a space
                            buffer[i++] = (sbyte)' ';
                            // remove other white space at the beginning of the line
                            bool shouldAppendLine = false;
                            {
                                int j = i;
                                for (; (j < bOffset); j++) {
                                    if ((((char)(buffer[j])) != ' ') 
                                                && (((char)(buffer[j])) != '\t')) {
                                        java.lang.System.arraycopy(buffer, j, buffer, i, (bOffset - j));
                                        {
                                            bOffset -= (j - i);
                                            shouldAppendLine = true;
                                        }
                                        break;
                                    }
                                }
                            }
                            // Only a chunk made up entirely of spaces and tabs, with no line end,
                            // is dropped whole.
                            if ((!shouldAppendLine)) {
                                bOffset -= c;
                            }
                            doingMultiline = false;
                        }
                        // A line ending in a newline finishes the header unless it is non-empty,
                        // folding is on, and the next raw byte is a space or tab. A blank line
                        // stops at once.
                        if ((((char)(buffer[(bOffset - 1)])) == '\n')) {
                            bOffset -= 1;
                            if (((bOffset > 0) 
                                        && (((char)(buffer[(bOffset - 1)])) == '\r'))) {
                                bOffset -= 1;
                            }
                            if (((bOffset > 0) 
                                        && (fenvozo.multiline_request_headers == true))) {
                                // Peeks one byte with mark and reset so the next header's first
                                // byte stays unread.
                                @is.mark(1);
                                int next = @is.read();
                                @is.reset();
                                if (((next == ' ') 
                                            || (next == '\t'))) {
                                    doingMultiline = true;
                                }
                                else {
                                    break;
                                }
                            }
                            else {
                                break;
                            }
                        }
                        // length drops by the full chunk, line end included, even though the
                        // stripped line end no longer occupies the buffer.
                        length -= c;
                        {
                            if ((fenvozo.max_request_header_length == -1)) {
                                if ((length < 128)) {
                                    length += 1024;
                                    buffer = grow_array(buffer, 1024);
                                }
                            }
                            else {
                                // The fixed buffer is full. The status is 414 for the request line
                                // or 413 for a header, set before the exception is thrown.
                                if ((length <= 0)) {
                                    {
                                        if (uri) {
                                            request.handler.response.setStatus(414);
                                        }
                                        else {
                                            request.handler.response.setStatus(413);
                                        }
                                    }
                throw new IOException(fenvozo.local_strings.getLocalString("err.request_header_length_exceeds_maximum_request_header_length", com.ms.vjsharp.lang.StringImpl.valueOf(fenvozo.max_request_header_length)));
                                }
                            }
                        }
                    }
                }
            }
        }
        return com.ms.vjsharp.lang.StringImpl.createString(buffer, 0, bOffset);
    }


    
    /// <summary>
    /// Sets the body byte budget that read, skip and readLine consume.
    /// </summary>
    public void setBytesAvailable(long _bytesAvailable) {
        this.bytesAvailable = _bytesAvailable;
    }

    public override int read() {
        // With no budget left, reads report end of stream without touching the underlying stream.
        if ((bytesAvailable > 0)) {
            {
                int c = _read();
                // End of the underlying stream clears the budget, so later calls return -1 at
                // once.
                if ((c == -1)) {
                    bytesAvailable = 0;
                }
                else {
                    bytesAvailable--;
                }
                return c;
            }
        }
        else {
            return -1;
        }
    }



    public override int read(sbyte[] bytes) {
        return read(bytes, 0, bytes.Length);
    }

    public override int read(sbyte[] bytes, int offset, int length) {
        if ((bytesAvailable > 0)) {
            {
                // The request is clamped to the budget, so a budget of 10 with a 4096-byte request
                // reads at most 10 bytes. The int cast is safe because bytesAvailable is below
                // length here.
                if ((length > bytesAvailable)) {
                    length = ((int)(bytesAvailable));
                }
                int read = _read(bytes, offset, length);
                if ((read == -1)) {
                    bytesAvailable = 0;
                }
                else {
                    bytesAvailable -= read;
                }
                return read;
            }
        }
        else {
            return -1;
        }
    }



    public override long skip(long length) {
        if ((bytesAvailable > 0)) {
            {
                if ((length > bytesAvailable)) {
                    length = bytesAvailable;
                }
                long skipped = _skip(length);
                // Only a positive skip consumes budget; with no budget left, skip returns 0.
                if ((skipped > 0)) {
                    bytesAvailable -= skipped;
                }
                return skipped;
            }
        }
        else {
            return 0;
        }
    }


    public string readLine() {
        if ((bytesAvailable > 0)) {
            {
                string line = _readLine();
                // A null line means end of stream, so the budget is cleared.
                if ((line == null)) {
                    bytesAvailable = 0;
                }
                return line;
            }
        }
        else {
            return null;
        }
    }


    public override int readLine(sbyte[] buffer, int sOffset, int length) {
        if ((bytesAvailable > 0)) {
            {
                // Clamped like read, so a line longer than the remaining budget comes back cut at
                // the budget.
                if ((length > bytesAvailable)) {
                    length = ((int)(bytesAvailable));
                }
                int read = _readLine(buffer, sOffset, length);
                if ((read == -1)) {
                    bytesAvailable = 0;
                }
                else {
                    bytesAvailable -= read;
                }
                return read;
            }
        }
        else {
            return -1;
        }
    }

    /// <summary>
    /// Deliberately leaves the underlying stream open; _close is what closes it.
    /// </summary>
    public override void close() {
    }
    
    /// <summary>
    /// Counts header, body and skipped bytes since the last _init.
    /// </summary>
    public long getBytesRead() {
        return bytesRead;
    }

    public long getBytesAvailable() {
        return bytesAvailable;
    }

    public java.io.InputStream getInputStream() {
        return @is;
    }

    
    public void _close() {
        @is.close();
    }
}
