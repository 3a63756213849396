using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>
	/// Base of the classes that link two business objects by their ids (firstId and secondId),
	/// stored as one row with its own association id. A subclass names the fields, parameters and
	/// procedures; this class loads the ids from a row and runs SaveNew, SaveExisting and Delete,
	/// on a connection of its own or within a caller's connection and transaction.
	/// </summary>
	public abstract class VaultAssociationBase : VaultObjectBase
	{
		protected int firstId = 0;
		protected int secondId = 0;
		protected int associationId = 0;
		protected bool selected = true;

		protected abstract string FIRSTIDFIELD { get; }
		protected abstract string SECONDIDFIELD { get; }
		protected abstract string ASSOCIATIONIDFIELD { get; }
		protected abstract string FIRSTIDPARAM { get; }
		protected abstract string SECONDIDPARAM { get; }
		protected abstract string ASSOCIATIONIDPARAMETER { get; }
		protected abstract string SP_SAVEEXISTINGNAME { get; }
		protected abstract string SP_SAVENEWNAME { get; }
		protected abstract string SP_DELETENAME { get; }

		/// <summary>
		/// The id of the stored association row; 0 until it is saved or loaded.
		/// </summary>
		public virtual int AssociationId
		{
			get { return this.associationId; }
			set { this.associationId = value; }
		}

		/// <summary>
		/// Whether the link is wanted: an owner's save keeps or adds the selected links it holds
		/// and deletes the others.
		/// </summary>
		public virtual bool Selected
		{
			get { return this.selected; }
			set { this.selected = value; }
		}

		public virtual bool Loaded
		{
			get { return this.associationId > 0; }
		}

		public virtual void SetValues(SqlDataReader reader)
		{
			string blockName = "";
			try
			{
				blockName = "Getting " + FIRSTIDFIELD + " from the reader";
				this.firstId = SqlAccessor.GetIntValue(reader, FIRSTIDFIELD);
				blockName = "Getting " + SECONDIDFIELD + " from the reader";
				this.secondId = SqlAccessor.GetIntValue(reader, SECONDIDFIELD);
				blockName = "Getting " + ASSOCIATIONIDFIELD + " from the reader";
				this.associationId = SqlAccessor.GetIntValue(reader, ASSOCIATIONIDFIELD);
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}

		public virtual void SetValues(DataRowView row)
		{
			string blockName = "";
			try
			{
				blockName = "Getting " + FIRSTIDFIELD + " from the row";
				this.firstId = SqlAccessor.GetIntValue(row, FIRSTIDFIELD);
				blockName = "Getting " + SECONDIDFIELD + " from the row";
				this.secondId = SqlAccessor.GetIntValue(row, SECONDIDFIELD);
				blockName = "Getting " + ASSOCIATIONIDFIELD + " from the row";
				this.associationId = SqlAccessor.GetIntValue(row, ASSOCIATIONIDFIELD);
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}

		/// <summary>
		/// Saves a new association, or the existing one when it has an association id.
		/// </summary>
		public virtual void Save()
		{
			this.ClearMessages();
			if (this.Loaded)
			{
				this.SaveExisting();
			}
			else
			{
				this.SaveNew();
			}
		}

		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			this.ClearMessages();
			if (this.Loaded)
			{
				this.SaveExisting(ref conn, ref trans);
			}
			else
			{
				this.SaveNew(ref conn, ref trans);
			}
		}

		protected virtual void SaveNew()
		{
			this.RunOwnTransaction(delegate(ref SqlConnection conn, ref SqlTransaction trans) { this.SaveNew(ref conn, ref trans); });
		}

		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			try
			{
				ArrayList parameters = new ArrayList();
				this.BuildSaveNewParameters(ref parameters);
				this.associationId = new SqlAccessor(this.ConnectionStringKey).RunSPReturnNumber(SP_SAVENEWNAME, ASSOCIATIONIDPARAMETER, ref parameters, ref conn, ref trans);
				this.messageText = "Association " + this.associationId + " was inserted successfully.";
				this.messageCode = "Toolkit.VaultAssociationBase.SaveNew.AssociationInsertSuccessful";
			}
			catch (VaultException exc)
			{
				exc.Handle(exc, GetType().FullName + ".SaveNew");
				throw exc;
			}
		}

		protected virtual void SaveExisting()
		{
			this.RunOwnTransaction(delegate(ref SqlConnection conn, ref SqlTransaction trans) { this.SaveExisting(ref conn, ref trans); });
		}

		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			try
			{
				ArrayList parameters = new ArrayList();
				this.BuildSaveExistingParameters(ref parameters);
				new SqlAccessor(this.ConnectionStringKey).RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);
				this.messageText = "Association " + this.associationId + " was updated successfully.";
				this.messageCode = "Toolkit.VaultAssociationBase.SaveExisting.AssociationUpdateSuccessful";
			}
			catch (VaultException exc)
			{
				exc.Handle(exc, GetType().FullName + ".SaveExisting");
				throw exc;
			}
		}

		/// <summary>
		/// Deletes the stored association by its association id.
		/// </summary>
		public virtual void Delete()
		{
			this.RunOwnTransaction(delegate(ref SqlConnection conn, ref SqlTransaction trans) { this.Delete(ref conn, ref trans); });
		}

		public virtual void Delete(ref SqlConnection conn, ref SqlTransaction trans)
		{
			this.ClearMessages();
			if (!this.IsValidForDelete())
			{
				return;
			}
			try
			{
				ArrayList parameters = new ArrayList();
				this.BuildDeleteParameters(ref parameters);
				new SqlAccessor(this.ConnectionStringKey).RunSP(SP_DELETENAME, ref parameters, ref conn, ref trans);
				this.messageText = "Association " + this.associationId + " was deleted successfully.";
				this.messageCode = "Toolkit.VaultAssociationBase.Delete.AssociationDeleteSuccessful";
				this.associationId = 0;
			}
			catch (VaultException exc)
			{
				exc.Handle(exc, GetType().FullName + ".Delete");
				throw exc;
			}
		}

		/// <summary>
		/// Only a stored association can be deleted.
		/// </summary>
		protected virtual bool IsValidForDelete()
		{
			if (this.associationId <= 0)
			{
				this.messageNumber = 100;
				this.messageText = "The association has not been saved, so it cannot be deleted.";
				this.messageCode = "Toolkit.VaultAssociationBase.IsValidForDelete.AssociationNotSaved";
				return false;
			}
			return true;
		}

		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			this.AddIdParameters(parameters);
		}

		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			parameters.Add(IntParameter(ASSOCIATIONIDPARAMETER, this.associationId));
			// Not through BuildSaveNewParameters: a subclass that overrides both builders appends
			// its own parameters to each.
			this.AddIdParameters(parameters);
		}

		protected virtual void BuildDeleteParameters(ref ArrayList parameters)
		{
			parameters.Add(IntParameter(ASSOCIATIONIDPARAMETER, this.associationId));
		}

		private void AddIdParameters(ArrayList parameters)
		{
			parameters.Add(IntParameter(FIRSTIDPARAM, this.firstId));
			parameters.Add(IntParameter(SECONDIDPARAM, this.secondId));
		}

		private static SqlAccessor.Parameter IntParameter(string name, int value)
		{
			return new SqlAccessor.Parameter(name, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, value, SqlAccessor.NumericSize.Int);
		}

		private void ClearMessages()
		{
			this.messageNumber = SUCCESS;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();
		}

		private delegate void TransactedCall(ref SqlConnection conn, ref SqlTransaction trans);

		/// <summary>
		/// Runs a call in a transaction of its own, committed when the call succeeds with no
		/// message and rolled back otherwise.
		/// </summary>
		private void RunOwnTransaction(TransactedCall call)
		{
			SqlAccessor accessor = new SqlAccessor(this.ConnectionStringKey);
			SqlConnection conn = null;
			SqlTransaction trans = null;
			bool commit = false;
			try
			{
				call(ref conn, ref trans);
				commit = this.messageNumber == SUCCESS;
			}
			finally
			{
				accessor.FinalizeTransaction(ref trans, commit);
				accessor.FinalizeConnection(ref conn);
			}
		}
	}
}
