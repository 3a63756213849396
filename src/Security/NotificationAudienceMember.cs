/*
 * Holds one user's contact data as a plain object: a Guid user ID, email, user name, first and
 * last name, each behind a get/set property with no checks.
 */
using System;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Security
{
	public class NotificationAudienceMember
	{
		/// <summary>
		/// Stays Guid.Empty until set, and the string fields stay null.
		/// </summary>
		protected Guid userID;
		protected string email;
		protected string userName;
		protected string firstName;
		protected string lastName;
		
		public Guid UserID
		{
			get { return userID; }
			set { userID = value; }
		}

		public string Email
		{
			get { return email; }
			set { email = value; }
		}

		public string UserName
		{
			get { return userName; }
			set { userName = value; }
		}

		public string FirstName
		{
			get { return firstName; }
			set { firstName = value; }
		}

		public string LastName
		{
			get { return lastName; }
			set { lastName = value; }
		}
	}
}
