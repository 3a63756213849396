using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	/// <summary>
	/// One enrollment status (enrolled, consolidated, ...) with the flags that decide what an
	/// account in that status may do. Enrollments fills it from the list of statuses; an account
	/// loads its own status by account id.
	/// </summary>
	public class Enrollment : VaultObjectBase, iVaultDataObject
	{
		#region Fields

		protected const string ENROLLMENTSTATUSIDFIELD = "EnrollmentStatusID";
		protected const string ENROLLMENTSTATUSCODEFIELD = "EnrollmentStatusCode";
		protected const string ENROLLMENTSTATUSNAMEFIELD = "EnrollmentStatusName";
		protected const string FORFEITPOINTSFIELD = "ForfeitPointsFl";
		protected const string REDEEMFIELD = "RedeemFl";
		protected const string CUSTOMERWEBACCESSIBLEFIELD = "CustomerWebAccessibleFl";
		protected const string ACCOUNTIDPARAM = "@AccountID";

		protected int enrollmentStatusId = 0;
		protected string enrollmentStatusCode = "";
		protected string enrollmentStatusName = "";
		protected bool forfeitPointsFl = false;
		protected bool redeemFlag = false;
		protected bool customerWebAccessibleFl = false;

		#endregion

		/// <summary>
		/// Name of the stored procedure that loads the status of one account.
		/// </summary>
		protected virtual string SP_GETBYACCOUNTIDNAME { get { return "GetEnrollmentByAccountID"; } }

		#region Properties

		public virtual int EnrollmentStatusID
		{
			get { return enrollmentStatusId; }
			set { enrollmentStatusId = value; }
		}

		public virtual string EnrollmentStatusCode
		{
			get { return enrollmentStatusCode; }
			set { enrollmentStatusCode = value; }
		}

		public virtual string EnrollmentStatusName
		{
			get { return enrollmentStatusName; }
			set { enrollmentStatusName = value; }
		}

		/// <summary>
		/// An account that takes this status forfeits its points.
		/// </summary>
		public virtual bool ForfeitPointsFl
		{
			get { return forfeitPointsFl; }
			set { forfeitPointsFl = value; }
		}

		/// <summary>
		/// An account in this status may redeem for rewards.
		/// </summary>
		public virtual bool RedeemFlag
		{
			get { return redeemFlag; }
			set { redeemFlag = value; }
		}

		/// <summary>
		/// An account in this status may use the customer web site.
		/// </summary>
		public virtual bool CustomerWebAccessibleFl
		{
			get { return customerWebAccessibleFl; }
			set { customerWebAccessibleFl = value; }
		}

		#endregion

		#region Methods

		public virtual void SetValues(SqlDataReader reader)
		{
			string blockName = "";
			try
			{
				messageNumber = SUCCESS;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				blockName = "Getting EnrollmentStatusID from the reader";
				enrollmentStatusId = SqlAccessor.GetIntValue(reader, ENROLLMENTSTATUSIDFIELD);
				blockName = "Getting EnrollmentStatusCode from the reader";
				enrollmentStatusCode = SqlAccessor.GetStringValue(reader, ENROLLMENTSTATUSCODEFIELD);
				blockName = "Getting EnrollmentStatusName from the reader";
				enrollmentStatusName = SqlAccessor.GetStringValue(reader, ENROLLMENTSTATUSNAMEFIELD);
				blockName = "Getting ForfeitPointsFl from the reader";
				forfeitPointsFl = SqlAccessor.GetBoolValue(reader, FORFEITPOINTSFIELD);
				blockName = "Getting RedeemFl from the reader";
				redeemFlag = SqlAccessor.GetBoolValue(reader, REDEEMFIELD);
				blockName = "Getting CustomerWebAccessibleFl from the reader";
				customerWebAccessibleFl = SqlAccessor.GetBoolValue(reader, CUSTOMERWEBACCESSIBLEFIELD);
			}
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}

		/// <summary>
		/// Loads the enrollment status of the account. When the account has none, message 1000
		/// is set and the values are left as they were.
		/// </summary>
		public virtual void Load(int accountId)
		{
			string blockName = "";
			SqlDataReader reader = null;
			try
			{
				messageNumber = SUCCESS;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				blockName = "Running " + SP_GETBYACCOUNTIDNAME + " for account " + accountId;
				ArrayList parameters = new ArrayList();
				parameters.Add(new SqlAccessor.Parameter(ACCOUNTIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, accountId, SqlAccessor.NumericSize.Int));
				reader = new SqlAccessor(ConnectionStringKey).RunSPReturnDataReader(SP_GETBYACCOUNTIDNAME, ref parameters);

				if (reader.Read())
				{
					SetValues(reader);
				}
				else
				{
					messageNumber = 1000;
					messageText = string.Format("No enrollment status was found for account {0}.", accountId);
					messageCode = "Business.Membership.Enrollment.Load.EnrollmentNotFound";
					messageParams.Add("#m#AccountId#m#", accountId);
				}
			}
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}
		}

		#endregion
	}
}
