/*
 * Builds an email message and writes it as CRLF-terminated text to a PrintStream, switching to
 * MIME multipart/mixed when attachments exist. send runs sendHeaders, sendBody and sendAttachments
 * in that order, and the order matters: with attachments, the headers open the first MIME part,
 * the body fills it, and sendAttachments adds one part per attachment and then the closing
 * boundary. Extra headers are kept as preformatted "Key: value" strings, and attachments as
 * Attachment objects.
 */
using java.io;

namespace velmeren.net
{
	public sealed class Message
	{
		/// <summary>
		/// Leaves every field null, so set must run before addHeader, addAttachment or any send
		/// call, since those use the two vectors.
		/// </summary>
		public Message()
		{
		}

		public Message(string _from, string _to, string _subject, string _message)
		{
			this.set(_from, _to, null, _subject, _message, null, null);
		}

		public Message(string _from, string _to, string _cc, string _subject, string _message)
		{
			this.set(_from, _to, _cc, _subject, _message, null, null);
		}

		public Message(string _from, string _to, string _cc, string _subject, string _message, java.util.Vector _headers, java.util.Vector _attachments)
		{
			this.set(_from, _to, _cc, _subject, _message, _headers, _attachments);
		}

		/// <summary>
		/// Null header or attachment vectors become new empty ones; non-null vectors are stored by
		/// reference, so later changes by the caller show up in the message.
		/// </summary>
		public void set(string _from, string _to, string _cc, string _subject, string _message, java.util.Vector _headers, java.util.Vector _attachments)
		{
			this.fromAddress = _from;
			this.toAddress = _to;
			this.ccAddress = _cc;
			this.subject = _subject;
			this.message = _message;

			this.date = getDate();

			if (_headers == null)
			{
				this.headers = new java.util.Vector();
			}
			else
			{
				this.headers = _headers;
			}

			if (_attachments == null)
			{
				this.attachments = new java.util.Vector();
			}
			else
			{
				this.attachments = _attachments;
			}
		}


		public string getFrom()
		{
			return this.fromAddress;
		}

		public string getTo()
		{
			return this.toAddress;
		}

		public string getCC()
		{
			return this.ccAddress;
		}

		public void setTo(string _toAddress)
		{
			this.toAddress = _toAddress;
		}

		public void setCC(string _ccAddress)
		{
			this.ccAddress = _ccAddress;
		}

		/// <summary>
		/// Stored already formatted; sendHeaders writes them in insertion order after the Date
		/// line.
		/// </summary>
		public void addHeader(string key, string value)
		{
			this.headers.addElement(key + ": " + value);
		}

		public void addAttachment(Attachment _attachment)
		{
			this.attachments.addElement(_attachment);
		}

		/// <summary>
		/// The Cc line appears only when ccAddress is non-null, and the Date value is taken from
		/// the clock at send time.
		/// </summary>
		public void sendHeaders(PrintStream _ps)
		{
			_ps.
				print("From: ");
			_ps.
				print(this.fromAddress);
			_ps.
				print(Message.EOL);
			_ps.
				print("To: ");
			_ps.
				print(this.toAddress);
			_ps.
				print(Message.EOL);

			if (this.ccAddress != null)
			{
				_ps.
					print("Cc: ");
				_ps.
					print(this.ccAddress);
				_ps.
					print(Message.EOL);
			}

			_ps.
				print("Subject: ");
			_ps.
				print(this.subject);
			_ps.
				print(Message.EOL);
			_ps.
				print("Date: ");
			_ps.
				print(getDate());
			_ps.
				print(Message.EOL);

			for (int i = this.headers.size(), j = 0; j < i; j++)
			{
				_ps.
					print((string)this.headers.elementAt(j));
				_ps.
					print(Message.EOL);
			}

			// With attachments, this writes the MIME headers, a preamble, the first boundary and a
			// text/plain part header, so the body that follows becomes the first part.
			if (this.attachments.size() > 0)
			{
				_ps.
					print("Mime-Version: 1.0");
				_ps.
					print(Message.EOL);
				_ps.
					print("Content-Type: multipart/mixed; boundary=\"");
				_ps.
					print(Message.delimiter);
				_ps.
					print("\"");
				_ps.
					print(Message.EOL);
				_ps.
					print(Message.EOL);
				_ps.
					print("This is a multi-part message in MIME format.");
				_ps.
					print(Message.EOL);
				_ps.
					print(Message.EOL);
				_ps.
					print("--");
				_ps.
					print(Message.delimiter);
				_ps.
					print(Message.EOL);
				_ps.
					print("Content-Type: text/plain; charset=\"us-ascii\"");
				_ps.
					print(Message.EOL);
			}

			// The blank line ends the header block, or the first part's header block in the
			// multipart case.
			_ps.
				print(Message.EOL);
		}

		public void sendBody(PrintStream _ps)
		{
			_ps.
				print(this.message);
			_ps.
				print(Message.EOL);
		}

		/// <summary>
		/// With no attachments nothing is written, not even a closing boundary, which matches the
		/// non-multipart headers.
		/// </summary>
		public void sendAttachments(PrintStream _ps)
		{
			int i = this.attachments.size();

			if (i > 0)
			{
				for (int j = 0; j < i; j++)
				{
					Attachment _attachment =
						(Attachment)this.attachments.elementAt(j);

					_ps.
						print("--");
					_ps.
						print(Message.delimiter);
					_ps.
						print(Message.EOL);
					_ps.
						print("Content-Type: application/octet-stream; name=\"");
					_ps.
						print(_attachment.name);
					_ps.
						print("\"");
					_ps.
						print(Message.EOL);
					_ps.
						print("Content-Transfer-Encoding: base64");
					_ps.
						print(Message.EOL);
					_ps.
						print("Content-Disposition: attachment; filename=\"");
					_ps.
						print(_attachment.name);
					_ps.
						print("\"");
					_ps.
						print(Message.EOL);

					if (_attachment.description != null)
					{
						_ps.
							print("Content-Description: ");
						_ps.
							print(_attachment.description);
						_ps.
							print(Message.EOL);
					}

					_ps.
						print(Message.EOL);


					// Item bytes are written unchanged, in 74-byte lines, under a base64 header;
					// no encoding happens here. Example: length 160 gives two full lines (0–73,
					// 74–147) and then 12 remaining bytes from offset 148; length 148 gives
					// exactly two lines and no remainder; length 0 writes nothing.
					int length = _attachment.item.Length;
					int lines = length / Message.MAXLINESIZE;
					int l;

					for (l = 0; l < lines; l++)
					{
						_ps.
							write(_attachment.item, l * Message.MAXLINESIZE,
								  Message.MAXLINESIZE);
						_ps.
							print(Message.EOL);
					}

					if (lines * Message.MAXLINESIZE < length)
					{
						_ps.
							write(_attachment.item, l * Message.MAXLINESIZE,
								  length - l * Message.MAXLINESIZE);
						_ps.
							print(Message.EOL);
					}
				}

				// The boundary followed by "--" marks the end of the multipart body.
				_ps.
					print("--");
				_ps.
					print(Message.delimiter);
				_ps.
					print("--");
				_ps.
					print(Message.EOL);
			}
		}

		public void send(PrintStream _ps)
		{
			this.sendHeaders(_ps);
			this.sendBody(_ps);
			this.sendAttachments(_ps);
		}

		/// <summary>
		/// Formats the current time as "Day, D Mon YYYY HH:MM:SS ±hhmm"; the day of the month is
		/// not zero-padded.
		/// </summary>
		public static string getDate()
		{
			java.util.Date _date = new java.util.Date();
			string field;
			java.lang.StringBuffer buffer = new java.lang.StringBuffer();

			buffer.
				append(Message.DAY[_date.getDay()]);
			buffer.
				append(", ");
			buffer.
				append(_date.getDate());
			buffer.
				append(" ");
			buffer.
				append(Message.MONTH[_date.getMonth()]);
			buffer.
				append(" ");

			// getYear counts from 1900, so values above 99 get 1900 added; smaller values are
			// printed as they are.
			if (_date.getYear() > 99)
			{
				field = (1900 + _date.getYear()) + " ";
			}
			else
			{
				field = _date.getYear() + " ";
			}
			buffer.
				append(field);

			if (_date.getHours() < 10)
			{
				field = "0" + _date.getHours();
			}
			else
			{
				field = _date.getHours().ToString();
			}
			buffer.
				append(field);
			buffer.
				append(":");

			if (_date.getMinutes() < 10)
			{
				field = "0" + _date.getMinutes();
			}
			else
			{
				field = _date.getMinutes().ToString();
			}
			buffer.
				append(field);
			buffer.
				append(":");

			if (_date.getSeconds() < 10)
			{
				field = "0" + _date.getSeconds();
			}
			else
			{
				field = _date.getSeconds().ToString();
			}
			buffer.
				append(field);
			buffer.
				append(" ");

			// getTimezoneOffset is positive west of UTC, hence the minus sign: an offset of 300
			// gives "-0500", and -330 gives "+0530".
			int i = _date.getTimezoneOffset();

			if (i > 0)
			{
				buffer.
					append("-");
			}
			else
			{
				buffer.
					append("+");
			}

			i = java.lang.Math.abs(i);

			if (i / 60 < 10)
			{
				buffer.
					append("0");
			}
			buffer.
				append((i / 60).ToString());

			if (i % 60 < 10)
			{
				buffer.
					append("0");
			}
			buffer.
				append((i % 60).ToString());

			return buffer.ToString();
		}

		public new object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		public override string ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}


		/// <summary>
		/// Indexed by getDay, where 0 is Sunday.
		/// </summary>
		private static readonly string[] DAY =
			{
				"Sun", "Mon", "Tue", "Wed", "Thu",
				"Fri", "Sat"
			};
		/// <summary>
		/// Indexed by getMonth, where 0 is January.
		/// </summary>
		private static readonly string[] MONTH =
			{
				"Jan", "Feb", "Mar", "Apr", "May",
				"Jun", "Jul", "Aug", "Sep", "Oct",
				"Nov", "Dec"
			};
		private const string EOL = "\r\n";
		private const int MAXLINESIZE = 74;
		/// <summary>
		/// Boundary lines are written as "--" followed by this value.
		/// </summary>
		private const string delimiter = "---bOuNdArY";

		private string fromAddress;
		private string toAddress;
		private string ccAddress;
		private string subject;
		private string message;
		private string date;
		private java.util.Vector attachments;
		private java.util.Vector headers;
	}
}
