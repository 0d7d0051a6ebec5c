using com.ms.vjsharp.cor;
namespace velmeren.net
{
	
	/// <summary> SMTP mailer that sends internet messages to SMTP servers via TCP/IP.  A note
	/// must be made that the low-level SMTP protocol provided here is just enough to be functional.
	/// Much of the protocol has been stripped and chewed with several points of optimization.
	/// But the mailer can take CC's!
	/// </summary>
	public sealed partial class Mailer
	{
		private const int SMTP_PORT = 25;
		private const string START = "220";
		private const string HELLO = "HELO ";
		private const string RESET = "RSET";
		private const string FROM = "MAIL FROM: ";
		private const string TO = "RCPT TO: ";
		private const string DATA = "DATA";
		private const string READY = "250";
		private const string CLOSING = "221";
		private const string START_BODY = "354";
		private const string EOD = ".";
		private const string EOL = "\r\n";
		
		[JavaFlags(0x4)]
		public java.net.Socket s;
		[JavaFlags(0x4)]
		public java.io.PrintStream os;
		[JavaFlags(0x4)]
		public java.io.DataInputStream @is;
		
        /// <summary> Create an instance of this class with the specified smtp service information </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		public Mailer(java.net.InetAddress _ip):this(_ip, SMTP_PORT)
		{
		}
		
        /// <summary> Create an instance of this class with the specified smtp service information </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		public Mailer(string _ip):this(_ip, SMTP_PORT)
		{
		}
		
        /// <summary> Create an instance of this class with the specified smtp service information </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		public Mailer(java.net.InetAddress _ip, int _port)
		{
			// The socket connects and the greeting completes here, so a constructed Mailer is
			// ready for send.
			_mailer(new java.net.Socket(_ip, _port));
		}
		
        /// <summary> Create an instance of this class with the specified smtp service information </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		public Mailer(string _ip, int _port)
		{
			_mailer(new java.net.Socket(_ip, _port));
		}
		
        /// <summary> Send an internet message.
		/// </summary>
		[JavaThrownExceptions("2;java/io/IOException;java/net/ProtocolException;")]
		[JavaFlags(0x11)]
		public void  send(Message _message)
		{
			writeln(os, FROM + _message.getFrom(), READY);
			// to is sent as one RCPT TO without splitting, unlike cc.
			writeln(os, TO + _message.getTo(), READY);
			
			// CC
			System.String cc = _message.getCC();
			if (cc != null)
			{
				System.String rcpt;
				// cc is split on ';' and each part is trimmed. "a@x; b@y" gives two RCPT TO
				// commands.
				int count = velmeren.lang.DString.dcount(cc, ";");
				for (int i = 0; i < count; i++)
				{
					rcpt = com.ms.vjsharp.lang.StringImpl.trim(velmeren.lang.DString.extract(cc, ";", i));
					writeln(os, TO + rcpt, READY);
				}
			}
			
			// DATA
			writeln(os, DATA, START_BODY);

			// Message.send must leave the stream at the start of a line, or the terminating dot
			// will not stand alone.
			_message.send(os);
			writeln(os, EOD, READY);
		}
		
        /// <summary> Closes quitty </summary>
		[JavaFlags(0x11)]
		public void  close()
		{
			try
			{
				// QUIT expects 221. Any IOException, including ProtocolException, is ignored, so
				// close never throws it.
				writeln(os, "QUIT", CLOSING);
				s.close();
				s = null;
			}
			catch (java.io.IOException)
			{
			}
		}
		
        /// <summary> Write a message through a print socket </summary>
		[JavaThrownExceptions("2;java/io/IOException;java/net/ProtocolException;")]
		[JavaFlags(0x12)]
		private void  writeln(java.io.PrintStream _ps, System.String _message, System.String _rc)
		{
			write(_ps, _message);
			// SMTP requires CRLF line ends on every platform, so EOL is written explicitly instead
			// of using println.
			_ps.print(EOL);
			_ps.flush();
			
			// Extract the ready code
			System.String line = readLine(@is);
			// Only the prefix of the reply is checked. A closed connection returns null and also
			// throws ProtocolException.
			if (line == null || !com.ms.vjsharp.lang.StringImpl.startsWith(line, _rc))
				throw new java.net.ProtocolException(line);
		}
		
		/*
		* Write a message to the stream
		*/
		[JavaFlags(0x12)]
		[JavaThrownExceptions("2;java/net/ProtocolException;java/io/IOException;")]
		private void  write(java.io.PrintStream _ps, System.String _message)
		{
			_ps.print(_message);
		}
		
        /// <summary> Reads a line off the buffer </summary>
		[JavaFlags(0x12)]
		[JavaThrownExceptions("1;java/io/IOException;")]
		private System.String readLine(java.io.DataInputStream @is)
		{
			// DataInputStream.readLine accepts CR, LF or CRLF endings. It maps each byte to one
			// char without charset decoding, and returns null at end of stream.
			System.String line = @is.readLine();
			return line;
		}
		
		/// <summary> Prints a debug message to the standard output stream </summary>
		[JavaFlags(0x12)]
		private void  debug(System.String msg)
		{
			java.lang.System.@out.println(msg);
		}
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(0x408004)]
		public object MemberwiseClone()
		{
			return com.ms.vjsharp.lang.ObjectImpl.clone(this);
		}
		
		[JavaFlags(0x408001)]
		public override string ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		private void  _mailer(java.net.Socket _s)
		{
			s = _s;
			try
			{
				os = new java.io.PrintStream(s.getOutputStream());
				@is = new java.io.DataInputStream(s.getInputStream());
				// The server must greet with 220 before HELO is sent.
				System.String line = readLine(@is);
				if (line == null || !com.ms.vjsharp.lang.StringImpl.startsWith(line, START))
					throw new java.net.ProtocolException(line);
				writeln(os, HELLO + System.Net.Dns.GetHostName(), READY);
			}
			catch (java.io.IOException)
			{
				// On any I/O or protocol failure during setup the socket is closed before
				// rethrowing, so a failed constructor leaves no open connection.
				s.close();
				throw;
			}
		}
	}
}
