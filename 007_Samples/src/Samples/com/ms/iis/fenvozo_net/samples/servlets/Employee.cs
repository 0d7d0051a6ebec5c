/*
 * A serializable bean that holds one row of the Employees table in six public string fields,
 * filled by the six-argument constructor in the same order as the columns of the query in
 * ConnectionPoolServlet.
 */
using System;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
namespace com.ms.iis.fenvozo_net.samples.servlets
{

	[JavaInterfaces("1;java/io/Serializable;")]
	public class Employee : java.io.Serializable
	{
		[JavaFlags(0)]
		public String email_address;
		[JavaFlags(0)]
		public String first_name;
		/// <summary>
		/// Can be null; printEmployees then leaves out both the initial and its period.
		/// </summary>
		[JavaFlags(0)]
		public String middle_initial;
		[JavaFlags(0)]
		public String last_name;
		[JavaFlags(0)]
		public String title;
		[JavaFlags(0)]
		public String telephone_number;
		
		public Employee(String email_address, String first_name, String middle_initial, String last_name, String title, String telephone_number)
		{
			this.email_address = email_address;
			this.first_name = first_name;
			this.middle_initial = middle_initial;
			this.last_name = last_name;
			this.title = title;
			this.telephone_number = telephone_number;
		}
		

        // for Java programmers
        //
		public Employee()
		{
        }
	}
}
