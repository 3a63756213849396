using System;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Core.Business.Membership;
using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine
{
	/// <summary>
	///		A Class that Represents a Business Entity in the database.  Inherits VaultObjectBase
	///			Retrieving, creating, and updating should be done through these classes. 
	/// </summary>
	public class AccountManager : VaultObjectBase 
	{
		#region Constructor
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AccountManager(){}
		#endregion
		#region Public Methods
		/// <summary>
		/// Method to Consolidate one account into another.
		/// </summary>
		/// <param name="fromAccountId">Account Id Consolidated from.</param>
		/// <param name="intoAccountId">Account Id Consolidated to.</param>
		/// <param name="sourceCode">Enrollment Source Code.</param>
		/// <param name="logonUser">Login of user who is trying to consolidate accounts.</param>
		/// <param name="customerId">Customer Id recorded on the point transfer.</param>
		public virtual void Consolidate(int fromAccountId, int intoAccountId, string sourceCode, string logonUser, int customerId)
		{
			string currentTask = "";
			SqlAccessor sqlh = null;
			SqlConnection conn = null;
			SqlTransaction trans = null;
			bool success = false;
			Account originAcct = null;
			Account destinationAcct = null;
			decimal originPoints = 0;

			try
			{
				#region TRY
				currentTask = "Consolidating accounts.";
				sqlh = new SqlAccessor(ConnectionStringKey); 
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();				
				originAcct = Membership.Factory.CurrentFactory.CreateAccount(fromAccountId); 
				originAcct.Load();
				// Only status "E" may be consolidated; any other status ends the call with message
				// 100 before anything is written.
				if( ! originAcct.EnrollmentStatusCode.Equals("E"))
				{
					messageNumber = 100;
					messageText = "Account " + originAcct.ExternalAccount + " is not enrolled.";
					messageCode = "Business.Commerce.CurrencyEngine.AccountManager.Consolidate.AccountNotEnrolled";
					messageParams.Add("#m#ExternalAccount#m#", originAcct.ExternalAccount);
					return;
				}
				// The primary customer is loaded so RecordConsolidation can write its CustomerId
				// on the origin history entry.
				originAcct.CurrentCustomer.CustomerId = originAcct.PrimaryCustomerId;
				originAcct.CurrentCustomer.Load();
				destinationAcct = Membership.Factory.CurrentFactory.CreateAccount(intoAccountId);
				destinationAcct.Load();
				if( ! destinationAcct.EnrollmentStatusCode.Equals("E"))
				{
					messageNumber = 100;
					messageText = "Account " + destinationAcct.ExternalAccount + " is not enrolled.";
					messageCode = "Business.Commerce.CurrencyEngine.AccountManager.Consolidate.AccountNotEnrolled";
					messageParams.Add("#m#ExternalAccount#m#", destinationAcct.ExternalAccount);					
					return;
				}
				// The whole available balance is moved, so the origin has no available points left
				// after consolidation.
				originAcct.LoadPoints();
				originPoints = originAcct.AvailablePoints;
				// With a zero or negative balance no transfer is made, and conn and trans are left
				// for UpdateEnrollmentStatus to set up.
				if(originPoints > 0)
				{
					// The shared conn and trans place the transfer, the status change and the
					// history entries in one transaction.
					TransferPoints(fromAccountId, intoAccountId, originPoints, sourceCode, logonUser, customerId, ref conn, ref trans);
					// A returned message leaves success false, so the finally block rolls back
					// whatever was written.
					if(messageNumber != 0){return;}
				}			
				originAcct.SourceCode = "C";
				originAcct.LogonUser = logonUser; 
						
				//Update enrollment status
				//get consolidated enrollment
				Enrollments enrgrp = new Enrollments();
				// All enrollments are loaded, then filtered to code "C", and the first match is
				// the one used.
				enrgrp.Load();
				enrgrp = enrgrp.FindByCode("C");
				Enrollment enr = new Enrollment();
				foreach(Enrollment e1 in enrgrp)
				{enr = e1;break;} 
				// The status update runs inside the same transaction, so it is rolled back if the
				// history entries fail.
				originAcct.UpdateEnrollmentStatus(ref conn, ref trans, enr);
				if(originAcct.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = originAcct.MessageText;
					messageCode = originAcct.MessageCode;
					messageParams = originAcct.MessageParams;
					return;
				}
				RecordConsolidation(originAcct, destinationAcct, sourceCode, logonUser, ref conn, ref trans);
				if(messageNumber != 0){return;}
				// success becomes true only after every step, and the finally block commits only
				// then.
				success = true;
				messageNumber = 0;
				#endregion	
			}
			catch(VaultException vex)
			{
				success = false;
				#region VaultException
				vex.Handle(vex, this.GetType().FullName);
				throw (vex);
				#endregion
			}
			catch(Exception ex)
			{
				success = false;
				#region Exception
				throw new VaultException(ex, this.GetType().FullName, currentTask, true, false);	
				#endregion
			}
			finally
			{
				#region Finally
				// The transaction is finished before the connection it runs on is released.
				if(trans != null) 
				{
					sqlh.FinalizeTransaction(ref trans, success);
					trans = null;
				}
				if(conn != null)
				{
					sqlh.FinalizeConnection(ref conn);
					conn = null;
				}
				sqlh = null;
				originAcct = null;
				#endregion
			}
		}
		/// <summary>
		/// Method to transfer points from one account to another.
		/// </summary>
		/// <param name="fromAccountId">Account Id to transfer from.</param>
		/// <param name="toAccountId">Account Id to transfer to.</param>
		/// <param name="points">Number of primary points to transfer.</param>
		/// <param name="sourceCode">Source code.</param>
		/// <param name="logonUser">Login of user transfering points.</param>
		/// <param name="customerId">Customer Id recorded on the adjustments.</param>
		public virtual void TransferPoints(int fromAccountId, int toAccountId, decimal points, string sourceCode, string logonUser, int customerId)
		{
			string currentTask = "";
			SqlAccessor sqlh = null;
			SqlConnection conn = null;
			SqlTransaction trans = null;
			bool success = false;

			try
			{
				#region TRY
				currentTask = "Transferring points between accounts.";
				sqlh = new SqlAccessor(ConnectionStringKey); 
				// The ref overload opens or joins conn and trans; this wrapper only owns
				// committing or rolling them back.
				TransferPoints(fromAccountId, toAccountId, points, sourceCode, logonUser, customerId, ref conn, ref trans);
				// A business message such as too few points returns with success false, so any
				// partial write is rolled back.
				if(messageNumber != 0)
				{
					return;
				}
				success = true;
				messageNumber = 0;
				#endregion
			}
			catch(VaultException vex)
			{
				success = false;
				#region VaultException
				vex.Handle(vex, this.GetType().FullName);
				throw (vex);
				#endregion
			}
			catch(Exception ex)
			{
				success = false;
				#region Exception
				throw new VaultException(ex, this.GetType().FullName, currentTask, true, false);	
				#endregion
			}
			finally
			{
				#region Finally
				if(trans != null) 
				{
					sqlh.FinalizeTransaction(ref trans, success);
					trans = null;
				}
				if(conn != null)
				{
					sqlh.FinalizeConnection(ref conn);
					conn = null;
				}
				sqlh = null;
				#endregion
			}
		}
		/// <summary>
		/// Method to transfer points from one account to another.
		/// </summary>
		/// <param name="fromAccountId">Account Id to transfer from.</param>
		/// <param name="toAccountId">Account Id to transfer to.</param>
		/// <param name="points">Number of primary points to transfer.</param>
		/// <param name="sourceCode">Source code.</param>
		/// <param name="logonUser">Login of user transfering points.</param>
		/// <param name="customerId">Customer Id recorded on the adjustments.</param>
		/// <param name="conn">SqlConnection</param>
		/// <param name="trans">SqlTransaction</param>
		public virtual void TransferPoints(int fromAccountId, int toAccountId, decimal points, string sourceCode, string logonUser, int customerId, ref SqlConnection conn, ref SqlTransaction trans)
		{
			string currentTask = "";

			Account fromAcct = null;
			Account toAcct = null;
			Adjustment adj = null;
			// One timestamp is used for both adjustments so the debit and the credit carry the
			// same dates.
			DateTime now = DateTime.Now;
			string comment = "";
			try
			{
				#region TRY
				currentTask = "Transferring points between accounts.";
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				toAcct = Membership.Factory.CurrentFactory.CreateAccount(toAccountId);
				toAcct.Load();
				// The destination is checked before the source, so when both are not enrolled the
				// message names the destination.
				if( ! toAcct.EnrollmentStatusCode.Equals("E"))
				{
					messageNumber = 100;
					messageText = "Account " + toAcct.ExternalAccount + " is not enrolled.";
					messageCode = "Business.Commerce.CurrencyEngine.AccountManager." + "TransferPoints.AccountNotEnrolled";
					messageParams.Add("#m#ExternalAccount#m#", toAcct.ExternalAccount);
					return;
				}
				fromAcct = Membership.Factory.CurrentFactory.CreateAccount(fromAccountId);
				fromAcct.Load();
				if( ! fromAcct.EnrollmentStatusCode.Equals("E"))
				{
					messageNumber = 100;
					messageText = "Account " + fromAcct.ExternalAccount + " is not enrolled.";
					messageCode = "Business.Commerce.CurrencyEngine.AccountManager." + "TransferPoints.AccountNotEnrolled";
					messageParams.Add("#m#ExternalAccount#m#", fromAcct.ExternalAccount);					
					return;
				}
				// Zero and negative amounts are rejected here, so both adjustments always run
				// in the stated direction.
				if(points <= 0)
				{
					messageNumber = 100;
					messageText = "Please specify the number of points to transfer.";
					messageCode = "Business.Commerce.CurrencyEngine.AccountManager." + "TransferPoints.PointsToTransferNotSpecified";
					return;
				}
				fromAcct.LoadPoints();
				// For example, asking for 500 points with 300 available fails with
				// InsufficientPoints and shows 300 as the available amount.
				if(points > (decimal)fromAcct.AvailablePoints)
				{
					messageNumber = 100;
					if(fromAcct.AvailablePoints == 0)
					{
						messageText = "Account " + fromAcct.ExternalAccount + " has no points to transfer.";
						messageCode = "Business.Commerce.CurrencyEngine.AccountManager." + "TransferPoints.NoPointsToTransfer";
						messageParams.Add("#m#ExternalAccount#m#", fromAcct.ExternalAccount);
					}
					else
					{
						messageText = "Account " + fromAcct.ExternalAccount + " has only " + fromAcct.AvailablePoints.ToString("N") + " points.";
						messageCode = "Business.Commerce.CurrencyEngine.AccountManager." + "TransferPoints.InsufficientPoints";
						messageParams.Add("#m#ExternalAccount#m#", fromAcct.ExternalAccount);
						messageParams.Add("#m#AvailablePoints#m#", fromAcct.AvailablePoints.ToString("N0"));
					}
					return;
				}

				//take away points from first account
				adj = Factory.CurrentFactory.CreateAdjustment();
				adj.AccountId = fromAccountId;
				adj.Points = -points;
				adj.PointTypeCode = "Primary";
				adj.SourceCode = sourceCode;
				adj.AdjustmentDate = now;
				adj.EffectiveDate = now;
				adj.LogonUser = logonUser;
				adj.AccountHistoryTypeCode = "PointTransfer";
				adj.CustomerId = customerId;
				// The same comment is written on both adjustments so the two sides of a transfer
				// can be matched.
				comment = "Transferred " + points + " points from Account " + fromAcct.ExternalAccount + " to Account " + toAcct.ExternalAccount + "."; 
				adj.AdjustmentComment = comment;
				adj.SourceCode = sourceCode;
				adj.Save(ref conn, ref trans);
				if(adj.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = adj.MessageText;
					messageCode = adj.MessageCode;
					messageParams = adj.MessageParams;
					return;
				}

				//add to second account
				adj = Factory.CurrentFactory.CreateAdjustment();
				adj.AccountId = toAccountId;
				adj.Points = points;
				adj.AdjustmentDate = now;
				adj.EffectiveDate = now;
				adj.PointTypeCode = "Primary";
				adj.LogonUser = logonUser;
				adj.AccountHistoryTypeCode = "PointTransfer";
				adj.CustomerId = customerId;
				adj.AdjustmentComment = comment;
				adj.SourceCode = sourceCode;
				adj.Save(ref conn, ref trans);
				if(adj.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = adj.MessageText;
					messageCode = adj.MessageCode;
					messageParams = adj.MessageParams;
					return;
				}
				#endregion
			}
			catch(VaultException vex)
			{
				#region VaultException
				vex.Handle(vex, this.GetType().FullName);
				throw (vex);
				#endregion
			}
			catch(Exception ex)
			{
				#region Exception
				throw new VaultException(ex, this.GetType().FullName, currentTask, true, false);	
				#endregion
			}
			finally
			{
				#region Finally
				fromAcct = null;
				toAcct = null;
				#endregion
			}
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Method to record an account consolidation.
		/// </summary>
		/// <param name="origin">Origin Account.</param>
		/// <param name="destination">Destination Account.</param>
		/// <param name="sourceCode">Source Code.</param>
		/// <param name="logonUser">Logon of user doing consolidation.</param>
		/// <param name="conn">SqlConnection</param>
		/// <param name="trans">SqlTransaction</param>
		protected virtual void RecordConsolidation(Account origin, Account destination, string sourceCode, string logonUser, 
			ref SqlConnection conn, ref SqlTransaction trans)
		{
			string currentTask = "";
			AccountHistory ah = null;
			try
			{
				currentTask = "Recording an account consolidation.";
				// One history object is saved twice, once for each account, with its id cleared and
				// AccountId and CustomerId changed between the saves, so each save adds an entry.
				ah = Membership.Factory.CurrentFactory.CreateAccountHistory();
				ah.LogonUser = logonUser;
				ah.FollowUp = false;
				ah.Comment = "Account " + origin.ExternalAccount + " consolidated into Account " + destination.ExternalAccount + ".";
				ah.AccountId = origin.AccountId;
				// This depends on Consolidate having loaded the origin's current customer before
				// this call.
				ah.CustomerId = origin.CurrentCustomer.CustomerId;
				ah.AccountHistoryTypeCode = "AcctConsolidation";
				ah.SourceCode = sourceCode;
				ah.Save(ref conn, ref trans);
				if(ah.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = ah.MessageText;
					messageCode = ah.MessageCode;
					messageParams = ah.MessageParams;
					return;
				}
				ah.AccountHistoryId = 0;
				ah.AccountId = destination.AccountId;
				// The destination's CurrentCustomer is never loaded in Consolidate, so this is
				// whatever CustomerId the loaded account already holds.
				ah.CustomerId = destination.CurrentCustomer.CustomerId;
				ah.Save(ref conn, ref trans);
				if(ah.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = ah.MessageText;
					messageCode = ah.MessageCode;
					messageParams = ah.MessageParams;
					return;
				}
			}
			catch(VaultException vex)
			{
				#region VaultException
				vex.Handle(vex, this.GetType().FullName);
				throw (vex);
				#endregion
			}
			catch(Exception ex)
			{
				#region Exception
				throw new VaultException(ex, this.GetType().FullName, currentTask, true, false);	
				#endregion
			}
			finally
			{
				#region Finally
				ah = null;
				#endregion
			}
		}
		#endregion
	}
}
