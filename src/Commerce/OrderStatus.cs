using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{

	/// <summary>
	/// Child class to access the OrderStatus table.
	/// </summary>
	public class OrderStatus: VaultObjectBase, iVaultDataObject
	{
		#region field constants...
		/// <summary>
		/// Field constants must match the column names returned by GetOrderStatus, and parameter
		/// constants must match the parameter names of the save procedures.
		/// </summary>
		protected const string ORDERSTATUSIDFIELD = "OrderStatusID";
		protected const string ORDERSTATUSIDPARAMETER = "@OrderStatusID";
		protected const string CODEFIELD = "Code";
		protected const string CODEPARAMETER = "@Code";
		protected const string DESCRIPTIONFIELD = "Descr";
		protected const string DESCRIPTIONPARAMETER = "@Descr";
		protected const string NAMEFIELD = "Name";
		protected const string NAMEPARAMETER = "@Name";
		#endregion

		#region fields...
		/// <summary>
		/// An orderStatusId of 0 means no database record; Loaded, Load and Save all depend on
		/// this.
		/// </summary>
		protected int orderStatusId = 0;
		protected string code = "";
		protected string descr = "";
		protected string name = "";
		#endregion

		/// <summary>
		/// Class constructor.
		/// </summary>
		public OrderStatus()
		{}

		#region properties...
		/// <summary>
		/// Identifies the stored procedure used to load a record.
		/// </summary>
		protected virtual string SP_LOADALLNAME
		{
			get{return "GetOrderStatus";}
		}

		/// <summary>
		/// Identifies the stored procedure used to save an existing record.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME
		{
			get{return "SaveExistingOrderStatus";}
		}

		/// <summary>
		/// Identifies the stored procedure used to save a new record.
		/// </summary>
		protected virtual string SP_SAVENEWNAME
		{
			get{return "SaveNewOrderStatus";}
		}

		/// <summary>
		/// Gets or sets the orderStatusId field.
		/// </summary>
		public virtual int OrderStatusId
		{
			get{return this.orderStatusId;}
			set{this.orderStatusId = value;}
		}

		/// <summary>
		/// Gets or sets the code field.
		/// </summary>
		public virtual string Code
		{
			get{return this.code;}
			set{this.code = value;}
		}

		/// <summary>
		/// Gets or sets the descr field.
		/// </summary>
		public virtual string Description
		{
			get{return this.descr;}
			set{this.descr = value;}
		}

		/// <summary>
		/// Gets or sets the name field.
		/// </summary>
		public virtual string Name
		{
			get{return this.name;}
			set{this.name = value;}
		}

		/// <summary>
		/// Returns a value indicating whether this object has been loaded.
		/// </summary>
		public virtual bool Loaded
		{
			// True for any nonzero id, even if Load never ran or found no row. When the id is 0
			// this also leaves message 100 set, because IsValidOrderStatusId writes it.
			get{return this.IsValidOrderStatusId();}
		}
		#endregion

		#region to load or save...
		/// <summary>
		/// Loads a Vault record based on the specified primary key.
		/// </summary>
		public virtual void Load()
		{
			// Message state is cleared first so a result from an earlier call is not reported for
			// this one.
			this.messageText = "";
			this.messageNumber = 0;
			this.messageCode = "";
			this.messageParams.Clear();

			string mark = "";
			SqlAccessor accessor = null;
			ArrayList parameters = null;
			SqlDataReader reader = null;

			try
			{
				mark = "Creating instances of objects";
				accessor = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();

				// With an id of 0 no query runs, and message 100 from IsValidOrderStatusId is the
				// only result.
				if(this.IsValidOrderStatusId() == true)
				{
					mark = "Adding parameters";
					parameters.Add(new SqlAccessor.Parameter(OrderStatus.ORDERSTATUSIDPARAMETER, SqlAccessor.DataTypes.sqlInt, SqlAccessor.ParamDirections.Input, this.orderStatusId, 4));
					mark = "Retrieving data";
					reader = accessor.RunSPReturnDataReader(this.SP_LOADALLNAME, ref parameters);
					// Only the first row is read; the reader is closed in the finally block.
					if(reader.Read())
						this.SetValues(reader);
					else
					{
						// A missing record is reported as message 1000, not an exception, and the
						// fields keep their previous values.
						this.messageNumber = 1000;
						this.messageText = "The OrderStatus record: " + orderStatusId.ToString() + " could not be found.";
						this.messageCode = "Business.Commerce.OrderStatus.Load.OrderStatusNotFound";
						this.messageParams.Add("#m#OrderStatusId#m#", this.orderStatusId);
					}
				}
			}
			catch(VaultException ex)
			{
				// A VaultException is handled and rethrown; any other exception is wrapped with
				// mark so the failing step is named.
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
			finally
			{
				accessor = null;
				parameters = null;
				if(reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>
		/// Sets the object properties with data from the SqlDataReader.
		/// </summary>
		/// <param name="reader">The SqlDataReader to read values from.</param>
		public virtual void SetValues(SqlDataReader reader)
		{
			string mark = "";
			try
			{
				mark = "Getting OrderStatusId from the reader";
				// Each column named here must be present in the result set, or the read fails with
				// that step in mark.
				this.orderStatusId = SqlAccessor.GetIntValue(reader, ORDERSTATUSIDFIELD);

				mark = "Getting Code from the reader";
				this.code = SqlAccessor.GetStringValue(reader, CODEFIELD);

				mark = "Getting Description from the reader";
				this.descr = SqlAccessor.GetStringValue(reader, DESCRIPTIONFIELD);

				mark = "Getting Name from the reader";
				this.name = SqlAccessor.GetStringValue(reader, NAMEFIELD);
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}

		/// <summary>
		/// Saves the record.
		/// </summary>
		public virtual void Save()
		{
			string mark = "";
			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				// Loaded decides between insert and update. When the id is 0 it sets message 100,
				// which a successful SaveNew then replaces.
				if(this.Loaded == false)
				{
					mark = "Calling SaveNew";
					this.SaveNew();
				}
				else
				{
					mark = "Calling SaveExisting";
					this.SaveExisting();
				}
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}

		/// <summary>
		/// Saves the record.
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string mark = "";
			try
			{
				// Unlike Save(), this overload does not clear message state first, so an earlier
				// message can survive if validation fails.
				if(this.Loaded == false)
				{
					mark = "Calling SaveNew";
					this.SaveNew(ref conn, ref trans);
				}
				else
				{
					mark = "Calling SaveExisting";
					this.SaveExisting(ref conn, ref trans);
				}
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}

		/// <summary>
		/// Updates an existing record.
		/// </summary>
		protected virtual void SaveExisting()
		{
			string mark = "";
			SqlAccessor accessor = null;
			ArrayList parameters = null;

			try
			{
				accessor = new SqlAccessor(this.ConnectionStringKey);
				// When validation fails nothing is sent to the database and no exception is
				// thrown. The validation message is the result.
				if(this.IsValidForSaveExisting() == true)
				{
					mark = "Creating instances of objects";
					parameters = new ArrayList();

					this.BuildSaveExistingParameters(ref parameters);

					mark = "Updating OrderStatus record.";
					accessor.RunSP(this.SP_SAVEEXISTINGNAME, ref parameters);

					this.messageNumber = 0;
					this.messageText = "OrderStatus record: " + this.OrderStatusId.ToString() + " was updated successfully.";
					this.messageCode = "Business.Commerce.OrderStatus.SaveExisting.OrderStatusUpdateSuccessful";
					this.messageParams.Add("#m#OrderStatusId#m#", this.orderStatusId);
				}
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}
		}

		/// <summary>
		/// Updates an existing record.
		/// </summary>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string mark = "";
			SqlAccessor accessor = null;
			ArrayList parameters = null;

			try
			{
				accessor = new SqlAccessor(this.ConnectionStringKey);
				if(this.IsValidForSaveExisting() == true)
				{
					mark = "Creating instances of objects";
					parameters = new ArrayList();

					this.BuildSaveExistingParameters(ref parameters);

					mark = "Updating OrderStatus record.";
					// The caller's connection and transaction are used, and this method never
					// commits or rolls back, so that stays with the caller.
					accessor.RunSP(this.SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

					this.messageNumber = 0;
					this.messageText = "OrderStatus record: " + this.OrderStatusId.ToString() + " was updated successfully.";
					this.messageCode = "Business.Commerce.OrderStatus.SaveExisting.OrderStatusUpdateSuccessful";
					this.messageParams.Add("#m#OrderStatusId#m#", this.orderStatusId);
				}
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}
		}

		/// <summary>
		/// Inserts a new record.
		/// </summary>
		protected virtual void SaveNew()
		{
			string mark = "";
			SqlAccessor accessor = null;
			ArrayList parameters = null;

			try
			{
				if(this.IsValidForSaveNew() == true)
				{
					mark = "Creating instances of objects";
					accessor = new SqlAccessor(this.ConnectionStringKey);
					parameters = new ArrayList();

					this.BuildSaveNewParameters(ref parameters);

					mark = "Creating OrderStatus record.";
					// The new id comes back through the @OrderStatusID output parameter. A nonzero
					// id makes Loaded true, so a later Save updates this record instead of
					// inserting again.
					this.OrderStatusId = accessor.RunSPReturnNumber(this.SP_SAVENEWNAME, OrderStatus.ORDERSTATUSIDPARAMETER, ref parameters);

					this.messageNumber = 0;
					this.messageText = "OrderStatus record: " + this.OrderStatusId.ToString() + " was created successfully.";
					this.messageCode = "Business.Commerce.OrderStatus.SaveNew.OrderStatusInsertSuccessful";
					this.messageParams.Add("#m#OrderStatusId#m#", this.orderStatusId);
				}
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}
		}

		/// <summary>
		/// Inserts a new record.
		/// </summary>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string mark = "";
			SqlAccessor accessor = new SqlAccessor(this.ConnectionStringKey);
			ArrayList parameters = null;

			try
			{
				if(this.IsValidForSaveNew() == true)
				{
					mark = "Creating instances of objects";
					parameters = new ArrayList();

					this.BuildSaveNewParameters(ref parameters);

					mark = "Creating OrderStatus record.";
					this.OrderStatusId = accessor.RunSPReturnNumber(this.SP_SAVENEWNAME, OrderStatus.ORDERSTATUSIDPARAMETER, ref parameters, ref conn, ref trans);

					this.messageNumber = 0;
					this.messageText = "OrderStatus record: " + this.OrderStatusId.ToString() + " was created successfully.";
					this.messageCode = "Business.Commerce.OrderStatus.SaveNew.OrderStatusInsertSuccessful";
					this.messageParams.Add("#m#OrderStatusId#m#", this.orderStatusId);
				}
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}
		}

		/// <summary>
		/// Sets the object properties with data from the DataSet.
		/// </summary>
		/// <param name="row">The DataRowView to read values from.</param>
		public virtual void SetValues(DataRowView row)
		{
			string mark = "";
			try
			{
				mark = "Getting OrderStatusId from the DataSet";
				this.orderStatusId = SqlAccessor.GetIntValue(row, ORDERSTATUSIDFIELD);

				mark = "Getting Code from the DataSet";
				this.code = SqlAccessor.GetStringValue(row, CODEFIELD);

				mark = "Getting Description from the DataSet";
				this.descr = SqlAccessor.GetStringValue(row, DESCRIPTIONFIELD);

				mark = "Getting Name from the DataSet";
				this.name = SqlAccessor.GetStringValue(row, NAMEFIELD);
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}

		/// <summary>
		/// Builds the parameters for an existing record's update.
		/// </summary>
		/// <param name="parameters">The parameter collection to build.</param>
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			string mark = "";
			try
			{
				mark = "Building parameters for update";
				mark = "Adding OrderStatusId parameter";
				// An update sends the id first, then the shared fields. Inserts leave the id out
				// because the procedure returns it.
				parameters.Add(new SqlAccessor.Parameter(ORDERSTATUSIDPARAMETER, SqlAccessor.DataTypes.sqlInt, SqlAccessor.ParamDirections.Input, this.orderStatusId, 4));

				this.BuildParametersForSave(ref parameters);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}

		/// <summary>
		/// Builds the parameters for a new record's insert.
		/// </summary>
		/// <param name="parameters">The parameter collection to build.</param>
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			string mark = "";
			try
			{
				mark = "Building parameters for insert";
				this.BuildParametersForSave(ref parameters);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}

		/// <summary>
		/// Builds the parameters for a record save.
		/// </summary>
		/// <param name="parameters">The parameter collection to build.</param>
		protected virtual void BuildParametersForSave(ref ArrayList parameters)
		{
			string mark = "";
			try
			{
				mark = "Adding Code parameter";
				// The sizes 24, 255 and 50 must stay equal to the lengths checked in IsValidCode,
				// IsValidDescription and IsValidName.
				parameters.Add(new SqlAccessor.Parameter(CODEPARAMETER, SqlAccessor.DataTypes.sqlVarChar, SqlAccessor.ParamDirections.Input, this.code, 24));

				mark = "Adding Description parameter";
				// A null or empty description is sent as DBNull rather than as an empty string.
				if(this.descr == null || this.descr == String.Empty)
					parameters.Add(new SqlAccessor.Parameter(DESCRIPTIONPARAMETER, SqlAccessor.DataTypes.sqlVarChar, SqlAccessor.ParamDirections.Input, DBNull.Value, 255));

				else
					parameters.Add(new SqlAccessor.Parameter(DESCRIPTIONPARAMETER, SqlAccessor.DataTypes.sqlVarChar, SqlAccessor.ParamDirections.Input, this.descr, 255));

				mark = "Adding Name parameter";
				parameters.Add(new SqlAccessor.Parameter(NAMEPARAMETER, SqlAccessor.DataTypes.sqlVarChar, SqlAccessor.ParamDirections.Input, this.name, 50));
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}

		/// <summary>
		/// Verifies the orderStatusId field.
		/// </summary>
		/// <returns>A boolean value indicating whether the orderStatusId field is valid.</returns>
		protected virtual bool IsValidOrderStatusId()
		{
			string mark = "";
			try
			{
				// Only zero is rejected; negative ids pass this check.
				if(this.orderStatusId == 0)
				{
					this.messageNumber = 100;
					this.messageText = "Please assign the OrderStatusId property.";
					this.messageCode = "Business.Commerce.OrderStatus.IsValidOrderStatusId.OrderStatusIdNotSpecified";
					return false;
				}

				return true;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}

		}

		/// <summary>
		/// Verifies the name field.
		/// </summary>
		/// <returns>A boolean value indicating whether the name field is valid.</returns>
		protected virtual bool IsValidName()
		{
			string mark = "";
			try
			{
				// Null is replaced by an empty string so Trim cannot throw; this changes the field
				// itself.
				if(this.name == null)
					this.name = "";

				// A name of only whitespace counts as missing. The length check and the save still
				// use the untrimmed value, so "  A  " is stored with its spaces.
				if(this.name.Trim().Length.Equals(0))
				{
					this.messageNumber = 100;
					this.messageText = "Please assign the Name property.";
					this.messageCode = "Business.Commerce.OrderStatus.IsValidName.NameNotSpecified";
					return false;
				}

				if(!SqlAccessor.IsValidVarChar(this.name, 50))
				{
					this.messageNumber = 100;
					this.messageText = "The Name property exceeds the allowable length of the field.";
					this.messageCode = "Business.Commerce.OrderStatus.IsValidName.NameTooLong";
					return false;
				}

				return true;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}

		/// <summary>
		/// Verifies the code field.
		/// </summary>
		/// <returns>A boolean value indicating whether the code field is valid.</returns>
		protected virtual bool IsValidCode()
		{
			string mark = "";
			try
			{
				if(this.code == null)
					this.code = "";

				if(this.code.Trim().Length.Equals(0))
				{
					this.messageNumber = 100;
					this.messageText = "Please assign the Code property.";
					this.messageCode = "Business.Commerce.OrderStatus.IsValidCode.CodeNotSpecified";
					return false;
				}

				if(!SqlAccessor.IsValidVarChar(this.code, 24))
				{
					this.messageNumber = 100;
					this.messageText = "The Code property exceeds the allowable length of the field.";
					this.messageCode = "Business.Commerce.OrderStatus.IsValidCode.CodeTooLong";
					return false;
				}

				return true;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}

		/// <summary>
		/// Verifies the descr field.
		/// </summary>
		/// <returns>A boolean value indicating whether the descr field is valid.</returns>
		protected virtual bool IsValidDescription()
		{
			string mark = "";
			try
			{
				// Description is optional; only its length is checked.
				if(this.descr == null)
					this.descr = "";

				if(!SqlAccessor.IsValidVarChar(this.descr, 255))
				{
					this.messageNumber = 100;
					this.messageText = "The Description property exceeds the allowable length of the field.";
					this.messageCode = "Business.Commerce.OrderStatus.IsValidDescription.DescriptionTooLong";
					return false;
				}

				return true;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}

		/// <summary>
		/// Verifies that the record is valid for save.
		/// </summary>
		/// <returns>A boolean value indicating whether the OrderStatus object is valid.</returns>
		protected virtual bool IsValidForSave()
		{
			string mark = "";
			try
			{
				mark = "Verifying that the order status is valid for saving.";
				// The && stops at the first failure, so the check order picks the message. With
				// both Name and Code empty, NameNotSpecified is reported.
				if(this.IsValidName() && this.IsValidCode() && this.IsValidDescription())
					return true;

				return false;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}

		/// <summary>
		/// Verifies that the record is valid for save existing.
		/// </summary>
		/// <returns>A boolean value indicating whether the OrderStatus object is valid.</returns>
		protected virtual bool IsValidForSaveExisting()
		{
			string mark = "";
			try
			{
				mark = "Checking validity for saving an existing record.";
				// Field checks run before the id check, so a field error is reported in preference
				// to a missing id.
				return (this.IsValidForSave() && this.IsValidOrderStatusId());
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}

		/// <summary>
		/// Verifies that the record is valid for new save.
		/// </summary>
		/// <returns>A boolean value indicating whether the OrderStatus object is valid.</returns>
		protected virtual bool IsValidForSaveNew()
		{
			string mark = "";
			try
			{
				mark = "Checking validity for saving an existing record.";
				return this.IsValidForSave();
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}
		#endregion
	}
}
