/*
 * Streams a servlet response body to an underlying Java OutputStream, counting every byte and,
 * when the handler has a debug log stream, copying the same bytes there unless the target is a
 * ByteArrayOutputStream. The public write, flush and close overrides first call
 * response.sendHeaders() and then delegate to the underscore-prefixed methods, which write without
 * touching headers. _init must be called before any write, since it supplies the target stream and
 * resets the byte count. close only flushes, while _close actually closes the target.
 */
using System.IO;
using System.Net.Sockets;
using com.ms.vjsharp.cor;
using javax.servlet;

namespace velmeren.fenvozo
{
	public sealed class ResponseOutputStream: ServletOutputStream
	{

		private Response response;


		/// <summary>
		/// Bytes written since the last _init, whether they came through the public write methods
		/// or the underscore methods; read by getBytesWritten.
		/// </summary>
		private long bytesWritten;


		private java.io.OutputStream os;


		public ResponseOutputStream(Response _response)
		{
			response = _response;
		}


		[JavaFlags(0x14)]


        public void _init(java.io.OutputStream _os)
		{
            os = _os;
            bytesWritten = 0;
		}


        [JavaFlags(0x14)]
        [JavaThrownExceptions("1;java/io/IOException;")]


        public void _write(int byt)
		{
            os.write(byt);
            bytesWritten++;

            // Writes are mirrored to the debug log only when the target is not a
            // ByteArrayOutputStream, so content written into an in-memory buffer is not logged
            // here.
            if (response.handler.debug_log_response_os != null && !(os is java.io.ByteArrayOutputStream))
            {
                response.handler.debug_log_response_os.write(byt);
            }
		}


		[JavaThrownExceptions("1;java/io/IOException;")]
        [JavaFlags(0x14)]


        public void _write(sbyte[] bytes)
		{
            os.write(bytes);
            bytesWritten += bytes.Length;
            if (response.handler.debug_log_response_os != null && !(os is java.io.ByteArrayOutputStream))
            {
                response.handler.debug_log_response_os.write(bytes);
            }
		}


	   	[JavaFlags(0x14)]


	   	[JavaThrownExceptions("1;java/io/IOException;")]


        public void _write(sbyte[] bytes, int offset, int length)
		{
            os.write(bytes, offset, length);
            bytesWritten += length;
            if (response.handler.debug_log_response_os != null && !(os is java.io.ByteArrayOutputStream))
            {
                response.handler.debug_log_response_os.write(bytes, offset, length);
            }
			
		}


		[JavaThrownExceptions("1;java/io/IOException;")]
        [JavaFlags(0x14)]


        public void _print(string str)
		{
			// Routing through _write(sbyte[]) means the string's bytes are counted and mirrored
			// like any other write.
			sbyte[] bytes = com.ms.vjsharp.lang.StringImpl.getBytes(str);
			_write(bytes);
		}


		[JavaThrownExceptions("1;java/io/IOException;")]


		[JavaFlags(0x14)]


        public void _print(char chr)
		{
            // Java's OutputStream.write(int) writes only the low 8 bits, so one byte is counted
            // per char, even for chars above 255.
            os.write((int)chr);
            bytesWritten++;
            if (response.handler.debug_log_response_os != null && !(os is java.io.ByteArrayOutputStream))
            {
                response.handler.debug_log_response_os.write((int)chr);
            }
		}


		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(0x14)]


        public void _println()
		{
			// The line ending is CR then LF, which adds two bytes to the count.
			_write(13);
			_write(10);
		}


        [JavaFlags(0x14)]
		[JavaThrownExceptions("1;java/io/IOException;")]


		public void _println(string str)
		{
			_print(str);
			_println();
		}


		[JavaFlags(0x14)]


		[JavaThrownExceptions("1;java/io/IOException;")]


        public void _flush()
		{
            os.flush();
		}


		[JavaThrownExceptions("1;java/io/IOException;")]
        [JavaFlags(0x11)]


        public override sealed void write(int byt)
		{		
			response.sendHeaders();
			_write(byt);
		}


        [JavaFlags(0x11)]
        [JavaThrownExceptions("1;java/io/IOException;")]


        public override sealed void write(sbyte[] bytes)
		{
            response.sendHeaders();
            _write(bytes);
		}


		[JavaFlags(0x11)]


		[JavaThrownExceptions("1;java/io/IOException;")]


        public override sealed void write(sbyte[] bytes, int offset, int length)
		{
			response.sendHeaders();
			_write(bytes,offset,length);
		}


		[JavaFlags(0x11)]


		[JavaThrownExceptions("1;java/io/IOException;")]


        public override sealed void flush()
		{
            response.sendHeaders();
            _flush();
		}


		[JavaFlags(0x11)]


		[JavaThrownExceptions("1;java/io/IOException;")]


        public override sealed void close()
		{
            // Close sends headers and flushes but leaves the target stream open; _close is what
            // closes it.
            response.sendHeaders();
            _flush();
		}


		[JavaFlags(0x11)]


        public long getBytesWritten()
		{
			return bytesWritten;
		}


		[JavaFlags(0x11)]


        public java.io.OutputStream getOutputStream()
		{
			return os;
		}


		[JavaThrownExceptions("1;java/io/IOException;")]


		[JavaFlags(0x10)]


        public void _close()
		{
			os.close();
		}
	}
}
