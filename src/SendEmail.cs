/*
 * Builds an email message and passes it to the database instead of sending it directly. The
 * instance Send and both static Send overloads end in SendByDB, which runs the ASPMail_New stored
 * procedure with the fields as input parameters and returns the number it gets back. Every field
 * starts as an empty string, so fields left unset reach the procedure as empty strings, not null.
 */
using System;
using System.Collections;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;


namespace Obvifen.PRIVAVEX.Vault.Core.Business
{
	
	

	public class SendEmail
	{
		#region Accessors
		
		public string CCList
		{
			get{	return ccList; 		}
			set{ 	ccList = value; 	}
		}

		public string FromName
		{
			get{	return fromName; 	}
			set{ 	fromName = value; 	}
		}
		
		public string FromAddress
		{
			get{	return fromAddress; 	}
			set{ 	fromAddress = value; 	}
		}		
		
		public string ToName
		{
			get{	return toName; 	}
			set{ 	toName = value; 	}
		}
		
		public string ToAddress
		{
			get{	return toAddress; 	}
			set{ 	toAddress = value; 	}
		}
		
		public string Subject
		{
			get{	return subject; 	}
			set{ 	subject = value; 	}
		}
		
		public string BodyText
		{
			get{	return bodyText; 	}
			set{ 	bodyText = value; 	}
		}
		#endregion


		#region members

		private string fromName = string.Empty;
		private string fromAddress = string.Empty;
		private string toName = string.Empty;
		private string toAddress = string.Empty;
		private string subject = string.Empty;
		private string bodyText = string.Empty;
		private string ccList = string.Empty;

		#endregion 
		

		#region constructors

		public SendEmail()
		{}

		/// <summary>
		/// Sets every field except the CC list, which stays empty unless CCList is assigned.
		/// </summary>
		public SendEmail(string fromName, string fromAddress, string toName, string toAddress, string subject, string bodytext)
		{
			this.fromName = fromName;
			this.fromAddress = fromAddress;
			this.toName = toName;
			this.toAddress = toAddress;
			this.subject = subject;
			this.bodyText = bodytext;
		}

		#endregion


		#region public methods

		/// <summary>
		/// Same as calling the static Send with this instance.
		/// </summary>
		public int Send()
		{
			return SendEmail.Send(this);
		}

		public static int Send(SendEmail mail)
		{
 
			return SendByDB(
					mail.FromName, 
					mail.FromAddress, 
					mail.ToName, 
					mail.ToAddress, 
					mail.Subject, 
					mail.BodyText, 
					mail.ccList);
		}

		public static int Send(string fromName, string fromAddress, string toName, string toAddress, string subject, string bodytext, string ccList)
		{
			
			return SendByDB(
					fromName, 
					fromAddress, 
					toName, 
					toAddress, 
					subject, 
					bodytext, 
					ccList);
		}
		
		private static int SendByDB(string fromName, string fromAddress, string toName, string toAddress, string subject, string bodytext, string ccList)
		{
			const string SP = "ASPMail_New";
			int retVal = 0;

			SqlAccessor	sql	= new SqlAccessor();
			ArrayList	p = new ArrayList();
		
			p.Add(new SqlAccessor.Parameter("@FromName", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, fromName, 255));
			p.Add(new SqlAccessor.Parameter("@FromAddress", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, fromAddress, 255));
			p.Add(new SqlAccessor.Parameter("@RecptName", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, toName, 255));
			p.Add(new SqlAccessor.Parameter("@RecptAddress", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, toAddress, 255));
			p.Add(new SqlAccessor.Parameter("@CCList", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, ccList, 255));
			p.Add(new SqlAccessor.Parameter("@Subject", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, subject, 255));
			p.Add(new SqlAccessor.Parameter("@BodyText", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, bodytext, 8000));

			try
			{
				// run stored proc...
				retVal = sql.RunSPReturnNumber(SP , "@Error", ref p); 
			}
			catch (Exception ex)
			{
				// Any failure, including one raised by the accessor, is wrapped with a fixed
				// caller text naming this step.
				throw new VaultException(ex, string.Empty, "Sending email by calling sproc ASPMail", true);
			}

			return retVal;		
		}

		#endregion
	}
}
