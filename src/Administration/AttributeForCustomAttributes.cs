/*
 * Represents one custom attribute schema record (id, name, value type, default value). It loads
 * itself by id through a stored procedure and saves as an insert, update or delete, chosen from
 * its loaded and deleted flags. SetValues, from either a data row or a reader, fills the fields
 * and marks the object loaded. Save finalizes the transaction with true when messageNumber is zero
 * and with false otherwise, then updates the flags so that a deleted record becomes an unloaded
 * one.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Administration
{
	/// <summary>
	/// Summary description for AttributeForCustomAttributes.
	/// </summary>
	/// 
	public class AttributeForCustomAttributes : VaultObjectBase, Obvifen.PRIVAVEX.Vault.Toolkit.iVaultDataObject
	{

		/// <summary>
		/// Passed by ref from the parameterless Save. Any connection or transaction that the
		/// accessor assigns through those refs is kept on the object.
		/// </summary>
		private SqlConnection conn;
		private SqlTransaction trans;

		private const string SP_DELETE = "DeleteAttributeForCustomAttributesSchema";
		private const string SP_GetAttributeForCustomAttributesSchema = "GetAttributeForCustomAttributesSchema";
		private const string SP_SAVEEXISTING = "SaveExistingAttributeForCustomAttributesSchema";
		private const string SP_SAVENEW = "SaveNewAttributeForCustomAttributesSchema";

		private int id;
		private string name;
		private string valueType;
		private string defaultValue;


		//doesn't have it's own table to store deleted records, since this is effectively a root table.
		//therefore a a delete flag is needed.
		private bool isDeleted;
		/// <summary>
		/// True after SetValues or after a successful non-delete Save; Save uses it to choose
		/// between an update and an insert.
		/// </summary>
		private bool loaded;

		public int Id
		{
			set { id = value; }
			get { return id; }
		}

		public string Name
		{
			set { name = value; }
			get { return name; }
		}

		public string ValueType
		{
			set { valueType = value; }
			get { return valueType; }
		}

		public string DefaultValue
		{
			set { defaultValue = value; }
			get { return defaultValue; }
		}


		public AttributeForCustomAttributes()
		{
			Initialize();
		}

		public bool Loaded
		{
			get
			{
				return loaded;
			}
		}

		public void SetValues (DataRowView row)
		{
			id = SqlAccessor.GetIntValue(row, "Id");
			name = SqlAccessor.GetStringValue(row, "Name");
			valueType = SqlAccessor.GetStringValue(row,"ValueType");
			defaultValue = SqlAccessor.GetStringValue(row,"DefaultValue");

			loaded = true;
		}
		
		
		public void SetValues (SqlDataReader reader)
		{
			id = SqlAccessor.GetIntValue(reader, "Id");
			name = SqlAccessor.GetStringValue(reader, "Name");
			valueType = SqlAccessor.GetStringValue(reader, "ValueType");
			defaultValue = SqlAccessor.GetStringValue(reader, "DefaultValue");

			loaded = true;
		}

		
		public void Load()
		{
			string callingMethodName = "";
			

			try
			{
				// A non-positive id is rejected. That VaultException reaches the catch below,
				// which resets the object and rethrows.
				if (this.id <= 0) 
					throw new VaultException("The value of Id must be greater than 0.");

				
				messageCode = "";
				this.messageParams.Clear();

				callingMethodName = "Creating instances of objects";
				ArrayList parameters = new ArrayList();
				SqlAccessor sqlAccessor = new SqlAccessor(connectionStringKey);
				
				callingMethodName = "Adding parameters";
				parameters.Add(new SqlAccessor.Parameter("@Id", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, id, 50));
				
				callingMethodName = "Retrieving data";
				using (SqlDataReader reader = sqlAccessor.RunSPReturnDataReader(SP_GetAttributeForCustomAttributesSchema, ref parameters))
				{
					// Only the first row is read. When there is no row, message 1000 is set and
					// the id is put into messageParams under the token key.
					if (reader.Read())
					{
						SetValues(reader);

						messageNumber = 0;
						messageText = "";
					}
					else
					{
						messageText = "No records were found for id: " + this.id;
						messageNumber = 1000;
						messageCode = "Business.Administration.AttributeForCustomAttributes.Load.NoRecordsFound";

						messageParams.Add("#m#Id#m#", this.id);
					}
				}
			}
			catch (VaultException vex)
			{
				// After a Vault error, Initialize clears the fields as well as the flag. After any
				// other error only loaded is cleared, and the fields keep their values.
				loaded = false;
				Initialize();
				vex.Handle(vex, "");
				throw;
			}
			catch (Exception ex)
			{
				loaded = false;
				throw new VaultException(ex, "", callingMethodName);
			}
		}

		
		/// <summary>
		/// Returns the flags, id, name and valueType to their empty state; used by the constructor
		/// and after a failed Load.
		/// </summary>
		private void Initialize()
		{
			loaded = false;
			isDeleted = false;

			id = 0;
			name = string.Empty;
			valueType = string.Empty;
		}


		#region Save Methods

		public void Save()
		{
			Save(ref conn, ref trans);
		}

		
		public void Save(ref SqlConnection sqlConnection, ref SqlTransaction trans)
		{
			SqlAccessor sqlAccessor = new SqlAccessor();
			this.messageNumber = 0;
			this.messageText = "The CustomAttributeSchema was updated successfully.";
			this.messageCode = "Obvifen.PRIVAVEX.Vault.Core.Business.Administration.AttributeForCustomAttributes.Saving";


			ArrayList parameters = new ArrayList
				{
					new SqlAccessor.Parameter("@Name", SqlAccessor.DataTypes.String, SqlAccessor.ParamDirections.Input, this.name, 50),
					new SqlAccessor.Parameter("@ValueType", SqlAccessor.DataTypes.String, SqlAccessor.ParamDirections.Input, this.valueType, 50),
					new SqlAccessor.Parameter("@DefaultValue", SqlAccessor.DataTypes.String, SqlAccessor.ParamDirections.Input, this.defaultValue, 50)
				};

			if (this.Loaded && !this.isDeleted)
			{
				parameters.Add(new SqlAccessor.Parameter("@Id", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.id, 32 ));
				sqlAccessor.RunSP(SP_SAVEEXISTING, ref parameters, ref sqlConnection, ref trans);
			}
			else if (this.Loaded && this.isDeleted)
			{
				parameters.Clear();
				parameters.Add(new SqlAccessor.Parameter("@Id", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.id, 32 ));
				sqlAccessor.RunSP(SP_DELETE, ref parameters, ref sqlConnection, ref trans);
			}
			else if (!this.Loaded && !this.isDeleted)
			{
				parameters.Add(new SqlAccessor.Parameter("@Id", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Output, this.id, 32 ));
				sqlAccessor.RunSP(SP_SAVENEW, ref parameters, ref sqlConnection, ref trans);
				// @Id was added last, so the final parameter carries the id produced by the
				// insert.
				this.id = (int)((SqlAccessor.Parameter)parameters[parameters.Count - 1]).Value;
			}
		
			if (this.messageNumber == 0)
			{
				sqlAccessor.FinalizeTransaction(ref trans, true);
				// After a delete the object becomes unloaded and not deleted, so its next Save
				// would take the insert path.
				if (this.isDeleted)
				{
					this.isDeleted = false;
					this.loaded = false;
				}
				else
				{
					this.loaded = true;
				}
			}
			else
			{
				sqlAccessor.FinalizeTransaction(ref trans, false);
				this.loaded = false;
			}
		}
		
		#endregion


		public void MarkDeleted()
		{
			this.isDeleted = true;
		}

	}
}
