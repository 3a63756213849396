/*
 * Represents one customization code and value for a shopping cart item and moves it to and from
 * the database through SqlAccessor stored procedures. Both Save overloads branch on Loaded, which
 * is true whenever the record ID is nonzero: they update when it is nonzero and insert when it is
 * zero, and an insert writes the returned ID back onto the object. Each save first runs the
 * validators, which record a failure in the message fields and return false instead of throwing,
 * so an invalid object is simply not written. Load(int) sets the ID, and Load() then fetches the
 * first row and maps it through SetValues. Unexpected errors are wrapped in VaultException tagged
 * with the current section text, while a VaultException is handled and rethrown as is.
 */
using System;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	/// <summary>
	/// One code/value pair tied to a cart item by ShoppingCartItemID;
	/// ShoppingCartItemCustomizationID is the record's own key and stays zero until a save-new or a
	/// load fills it.
	/// </summary>
	public class ShoppingCartItemCustomization : VaultObjectBase, iVaultDataObject
	{
		/// <summary>
		/// Zero means the record is not stored yet; Loaded, and through it both Save overloads,
		/// rely on that.
		/// </summary>
		protected int shoppingCartItemCustomizationID;
		public virtual int ShoppingCartItemCustomizationID
		{
			get { return shoppingCartItemCustomizationID; }
			set { shoppingCartItemCustomizationID = value; }
		}

        /// <summary>
        /// Parent cart item key; IsValidShoppingCartItemID rejects zero, so every save needs it
        /// set.
        /// </summary>
        protected int shoppingCartItemID;
		public virtual int ShoppingCartItemID
		{
			get { return shoppingCartItemID; }
			set { shoppingCartItemID = value; }
		}

        /// <summary>
        /// Must be non-blank and pass IsValidVarChar against 10; validation turns a null into an
        /// empty string.
        /// </summary>
        protected string customCode;
		public virtual string CustomCode
		{
			get { return customCode; }
			set { customCode = value; }
		}

        /// <summary>
        /// Must be non-blank and pass IsValidVarChar against 200; validation turns a null into an
        /// empty string.
        /// </summary>
        protected string customValue;
		public virtual string CustomValue
		{
			get { return customValue; }
			set { customValue = value; }
		}

		/// <summary>
		/// Any nonzero ID counts, whether it came from Load or was set by hand, so Save with a
		/// hand-set ID runs an update rather than an insert.
		/// </summary>
		public virtual bool Loaded
		{
			get
			{
				if (ShoppingCartItemCustomizationID != 0)
					return true;
				else 
					return false;
			}
		}

		protected virtual string SP_SAVEEXISTINGNAME
		{
			get { return "LoyaltyHQ.SaveExistingShoppingCartItemCustomization"; }
		}

		protected virtual void BuildSaveNewParameters(ref System.Collections.ArrayList parameters)
		{
			string section = "";
			try
			{
				section = "Building new parameters for save new in ShoppingCartItemCustomization.";
				parameters.Add(new SqlAccessor.Parameter("@ShoppingCartItemID", 
								SqlAccessor.DataTypes.INT, 
								SqlAccessor.ParamDirections.INPUT, 
								ShoppingCartItemID, 
								24 ) );
				// By this point IsValidCustomCode and IsValidCustomValue have already checked both
				// strings against their limits of 10 and 200.
				parameters.Add(new SqlAccessor.Parameter("@CustomCode", 
								SqlAccessor.DataTypes.VARCHAR, 
								SqlAccessor.ParamDirections.INPUT, 
								customCode, 
								50 ) );
				parameters.Add(new SqlAccessor.Parameter("@CustomValue", 
								SqlAccessor.DataTypes.VARCHAR, 
								SqlAccessor.ParamDirections.INPUT, 
								CustomValue, 
								255 ) );
}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}

		/// <summary>
		/// Same list as for a new record, but led by the record ID so the update procedure can find
		/// the row; the sizes 10 and 200 match the limits the validators pass to IsValidVarChar.
		/// </summary>
		protected virtual void BuildSaveExistingParameters(ref System.Collections.ArrayList parameters)
		{
			string section = "";
			try
			{
				section = "Building parameters for save existing in ShoppingCartItemCustomization.";
				parameters.Add(new SqlAccessor.Parameter("@ShoppingCartItemCustomizationID", 
								SqlAccessor.DataTypes.INT, 
								SqlAccessor.ParamDirections.INPUT, 
								ShoppingCartItemCustomizationID, 
								24 ) );
				parameters.Add(new SqlAccessor.Parameter("@ShoppingCartItemID", 
								SqlAccessor.DataTypes.INT, 
								SqlAccessor.ParamDirections.INPUT, 
								ShoppingCartItemID, 
								24 ) );
				parameters.Add(new SqlAccessor.Parameter("@CustomCode", 
								SqlAccessor.DataTypes.VARCHAR, 
								SqlAccessor.ParamDirections.INPUT, 
								customCode, 
								10 ) );
				parameters.Add(new SqlAccessor.Parameter("@CustomValue", 
								SqlAccessor.DataTypes.VARCHAR, 
								SqlAccessor.ParamDirections.INPUT, 
								CustomValue, 
								200 ) );
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}

		/// <summary>
		/// Updates the row on a connection the accessor manages itself. If IsValidForSaveExisting
		/// fails, nothing is written and no exception is thrown; the validator's message fields are
		/// left for the caller to read. On success messageNumber is 0 and the ID is put in
		/// messageParams.
		/// </summary>
		protected virtual void SaveExisting()
		{
			const string MessagePrefix = "Business.Commerce.ShoppingCartItemCustomization.SaveExisting.";
			string section = "";
			SqlAccessor sqlAccessor = null;
			System.Collections.ArrayList parameters = null;
			try
			{
				if(IsValidForSaveExisting())
				{
					section = "Creating instances of objects";
					// A fresh accessor is built on each call from ConnectionStringKey.
					sqlAccessor = new SqlAccessor(ConnectionStringKey);
					parameters = new System.Collections.ArrayList();

					BuildSaveExistingParameters(ref parameters);
					
					section = "Creating ShoppingCartItemCustomization Record";
					sqlAccessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters);
					
					// A messageNumber of 0 marks success; validators use 100 and the load and
					// remove methods use 1000 for not found.
					this.messageNumber = 0;
					this.messageText = "ShoppingCartItemCustomization Record: " + ShoppingCartItemCustomizationID.ToString() + " was updated successfully.";
					this.messageCode = MessagePrefix + "ShoppingCartItemCustomizationUpdateSuccessful";
					
					this.messageParams["#m#ShoppingCartItemCustomizationID#m#"] = ShoppingCartItemCustomizationID;
				}
			}
			catch(VaultException vex)
			{
				// A VaultException from validation or the accessor is passed to Handle and
				// rethrown unchanged rather than wrapped again; any other exception is wrapped
				// with the current section label so the failing step is named.
				vex.Handle(vex, "");
				throw vex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Same update, but run through the ref overload of RunSP on the caller's connection and
		/// transaction, so it commits or rolls back with the caller's other work. The collection's
		/// Persist passes both in as null and finalizes whatever comes back through the refs.
		/// </summary>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			const string MessagePrefix = "Business.Commerce.ShoppingCartItemCustomization.SaveExisting.";
			string section = "";
			SqlAccessor sqlAccessor = null;
			System.Collections.ArrayList parameters = null;
			try
			{
				if(IsValidForSaveExisting())
				{
					section = "Creating instances of objects";
					sqlAccessor = new SqlAccessor(ConnectionStringKey);
					parameters = new System.Collections.ArrayList();

					BuildSaveExistingParameters(ref parameters);
					
					section = "Creating ShoppingCartItemCustomization Record";
					sqlAccessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);
					
					this.messageNumber = 0;
					this.messageText = "ShoppingCartItemCustomization Record: " + ShoppingCartItemCustomizationID.ToString() + " was updated successfully.";
					this.messageCode = MessagePrefix + "ShoppingCartItemCustomizationUpdateSuccessful";
					
					this.messageParams["#m#ShoppingCartItemCustomizationID#m#"] = ShoppingCartItemCustomizationID;
				}
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}

		protected virtual string SP_SAVENEWNAME
		{
			get { return "LoyaltyHQ.SaveNewShoppingCartItemCustomization"; }
		}

		/// <summary>
		/// Inserts a row and stores the ID the procedure returns, which makes Loaded true, so a
		/// later Save on this object updates the row instead of inserting it again. Skipped without
		/// an exception when IsValidForSaveNew fails.
		/// </summary>
		protected virtual void SaveNew()
		{
			const string MessagePrefix = "Business.Commerce.ShoppingCartItemCustomization.SaveNew.";
			string section = "";
			SqlAccessor sqlAccessor = null;
			System.Collections.ArrayList parameters = null;
			try
			{
				if(IsValidForSaveNew())
				{
					section = "Creating instances of objects";
					sqlAccessor = new SqlAccessor(ConnectionStringKey);
					parameters = new System.Collections.ArrayList();
					
					BuildSaveNewParameters(ref parameters);

					section = "Creating ShoppingCartItemCustomization Record";
					// For example, if the procedure returns 57, the ID becomes 57 and the message
					// reads "ShoppingCartItemCustomization Record: 57 was inserted successfully."
					this.ShoppingCartItemCustomizationID = sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, "@ShoppingCartItemCustomizationID", ref parameters);
					
					this.messageNumber = 0;
					this.messageText = "ShoppingCartItemCustomization Record: " + ShoppingCartItemCustomizationID.ToString() + " was inserted successfully.";
					this.messageCode = MessagePrefix + "ShoppingCartItemCustomizationInsertSuccessful";
					
					this.messageParams["#m#ShoppingCartItemCustomizationID#m#"] = ShoppingCartItemCustomizationID;
				}
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Transactional insert: same steps as SaveNew(), with the returned ID read through the
		/// caller's connection and transaction.
		/// </summary>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			const string MessagePrefix = "Business.Commerce.ShoppingCartItemCustomization.SaveNew.";
			string section = "";
			SqlAccessor sqlAccessor = null;
			System.Collections.ArrayList parameters = null;
			try
			{
				if(IsValidForSaveNew())
				{
					section = "Creating instances of objects";
					sqlAccessor = new SqlAccessor(ConnectionStringKey);
					parameters = new System.Collections.ArrayList();
					
					BuildSaveNewParameters(ref parameters);

					section = "Creating ShoppingCartItemCustomization Record";
					this.ShoppingCartItemCustomizationID = sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, "@ShoppingCartItemCustomizationID", ref parameters, ref conn, ref trans);
					
					this.messageNumber = 0;
					this.messageText = "ShoppingCartItemCustomization Record: " + ShoppingCartItemCustomizationID.ToString() + " was inserted successfully.";
					this.messageCode = MessagePrefix + "ShoppingCartItemCustomizationInsertSuccessful";
					
					this.messageParams["#m#ShoppingCartItemCustomizationID#m#"] = ShoppingCartItemCustomizationID;
				}
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Chooses update or insert from Loaded; the collection's Persist sets the ID to 0 first to
		/// force the insert branch inside its transaction.
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string section = "";
			try
			{
				if(Loaded)
				{
					section = "Saving ShoppingCartItemCustomization: " + ShoppingCartItemCustomizationID;
					SaveExisting(ref conn, ref trans);
				}
				else
				{
					section = "Saving new ShoppingCartItemCustomization record";
					SaveNew(ref conn, ref trans);
				}
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}

		/// <summary>
		/// The ID is set first because the parameterless Load reads it. A VaultException here is
		/// handled and rethrown.
		/// </summary>
		public virtual void Load(int ShoppingCartItemCustomizationID)
		{
			string section = "";
			try
			{
				section = "Loading for ShoppingCartItemCustomization id: " + ShoppingCartItemCustomizationID.ToString();
				this.ShoppingCartItemCustomizationID = ShoppingCartItemCustomizationID;
				this.Load();
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}

		/// <summary>
		/// Run by Load with the record ID as its only parameter.
		/// </summary>
		protected virtual string SP_GETBYIDNAME
		{
			get { return "LoyaltyHQ.GetShoppingCartItemCustomizationsByShoppingCartItemID"; }
		}

		/// <summary>
		/// Clears all message fields first so that state from an earlier call does not survive.
		/// When no row comes back it sets the not-found message instead of throwing, and the
		/// properties keep their previous values apart from the ID the caller set.
		/// </summary>
		public virtual void Load()
		{
			const string MessagePrefix = "Business.Commerce.ShoppingCartItemCustomization.Load.";
			string section = "";
			SqlAccessor sqlAccessor = null;
			System.Collections.ArrayList parameters = null;
			SqlDataReader reader = null;
			this.messageNumber = 0;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();
			
			try
			{
				section = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new System.Collections.ArrayList();
				
				section = "Adding parameters";
				parameters.Add(new SqlAccessor.Parameter("@ShoppingCartItemCustomizationID",
					SqlAccessor.DataTypes.INT,
					SqlAccessor.ParamDirections.INPUT,
					ShoppingCartItemCustomizationID,
					4));
				
				section = "Retrieving data";
				reader = sqlAccessor.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
				// Only the first row is mapped; any further rows are ignored.
				if(reader.Read())
				{
					this.SetValues(reader);
				}
				else
				{
					messageText = "No records were found for ShoppingCartItemCustomization id: " + ShoppingCartItemCustomizationID.ToString();
					// 1000 marks not found here, distinct from the 100 the validators use.
					messageNumber = 1000;
					messageCode = MessagePrefix + "ShoppingCartItemCustomizationNotFound";
					messageParams.Add("#m#ShoppingCartItemCustomizationID#m#", ShoppingCartItemCustomizationID);
				}
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
				// The reader is still null when RunSPReturnDataReader throws, hence the check
				// before it is closed on both the success and the error path.
				if(reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}
		
		protected virtual string SP_DELETEBYIDNAME
		{
			get { return "LoyaltyHQ.DeleteShoppingCartItemCustomization"; }
		}

		/// <summary>
		/// Deletes the row for the current ID on a connection the accessor manages itself, with no
		/// validation, so an ID of 0 is sent as is. The count that RunSP returns decides the
		/// outcome: a positive count leaves the cleared message fields as success, and 0 or less
		/// sets the not-found message.
		/// </summary>
		public virtual void Remove()
		{
			const string MessagePrefix = "Business.Commerce.ShoppingCartItemCustomization.Load.";
			string section = "";
			SqlAccessor sqlAccessor = null;
			System.Collections.ArrayList parameters = null;
			int recs = 0;
			this.messageNumber = 0;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();
			
			try
			{
				section = "deleting of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new System.Collections.ArrayList();
				
				section = "Adding parameters";
				parameters.Add(new SqlAccessor.Parameter("@ShoppingCartItemCustomizationID",
					SqlAccessor.DataTypes.INT,
					SqlAccessor.ParamDirections.INPUT,
					ShoppingCartItemCustomizationID,
					4));
				section = "removing data";
				recs = sqlAccessor.RunSP(SP_DELETEBYIDNAME, ref parameters);
				// A positive count needs no message; the fields were already cleared above.
				if(recs > 0)
				{
				}
				else
				{
					messageText = "No records were found for ShoppingCartItemCustomization id: " + ShoppingCartItemCustomizationID.ToString();
					messageNumber = 1000;
					messageCode = MessagePrefix + "ShoppingCartItemCustomizationNotFound";
					messageParams.Add("#m#ShoppingCartItemCustomizationID#m#", ShoppingCartItemCustomizationID);
				}
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}
		
		/// <summary>
		/// Same delete as Remove(), on the caller's connection and transaction, so it is committed
		/// or undone with the caller's other work. The caller finalizes both.
		/// </summary>
		public virtual void Remove(ref SqlConnection conn, ref SqlTransaction trans)
		{
			const string MessagePrefix = "Business.Commerce.ShoppingCartItemCustomization.Load.";
			string section = "";
			SqlAccessor sqlAccessor = null;
			System.Collections.ArrayList parameters = null;
			int recs = 0;
			this.messageNumber = 0;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();
			
			try
			{
				section = "deleting of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new System.Collections.ArrayList();
				
				section = "Adding parameters";
				parameters.Add(new SqlAccessor.Parameter("@ShoppingCartItemCustomizationID",
					SqlAccessor.DataTypes.INT,
					SqlAccessor.ParamDirections.INPUT,
					ShoppingCartItemCustomizationID,
					4));
				section = "removing data within a transaction";
				recs = sqlAccessor.RunSP(SP_DELETEBYIDNAME, ref parameters, ref conn, ref trans);
				// Same outcome rule as Remove(): a count of 0 or less is reported as not found,
				// not thrown.
				if(recs <= 0)
				{
					messageText = "No records were found for ShoppingCartItemCustomization id: " + ShoppingCartItemCustomizationID.ToString();
					messageNumber = 1000;
					messageCode = MessagePrefix + "ShoppingCartItemCustomizationNotFound";
					messageParams.Add("#m#ShoppingCartItemCustomizationID#m#", ShoppingCartItemCustomizationID);
				}
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}
		
		/// <summary>
		/// Entry point for standalone saves: a nonzero ID updates and a zero ID inserts. Check
		/// messageNumber afterwards, because a failed validation returns without throwing.
		/// </summary>
		public virtual void Save()
		{
			string section = "";
			try
			{
				if(Loaded)
				{
					section = "Saving ShoppingCartItemCustomization: " + ShoppingCartItemCustomizationID;
					SaveExisting();
				}
				else
				{
					section = "Saving new ShoppingCartItemCustomization record";
					SaveNew();
				}
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}

		/// <summary>
		/// Copies one row's columns by name into the properties and resets the message fields. The
		/// reader must already be on a row, as Load and the collection's Fill ensure by calling
		/// Read first. The result carries the names ShoppingCartItemCustomizationID,
		/// ShoppingCartItemID, CustomCode and CustomValue.
		/// </summary>
		public virtual void SetValues(SqlDataReader reader)
		{
			string section = "";
			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				section = "Getting ShoppingCartItemCustomizationID from the reader";
				this.ShoppingCartItemCustomizationID = SqlAccessor.GetIntValue(reader, "ShoppingCartItemCustomizationID");
				section = "Getting ShoppingCartItemID from the reader";
				this.ShoppingCartItemID = SqlAccessor.GetIntValue(reader, "ShoppingCartItemID");
				section = "Getting CustomCode from the reader";
				this.CustomCode = SqlAccessor.GetStringValue(reader, "CustomCode");
				section = "Getting CustomValue from the reader";
				this.CustomValue = SqlAccessor.GetStringValue(reader, "CustomValue");
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}

		/// <summary>
		/// Same mapping from a DataRowView, for callers that fill from a DataView rather than a
		/// live reader.
		/// </summary>
		public virtual void SetValues(System.Data.DataRowView row)
		{
			string section = "";
			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				section = "Getting ShoppingCartItemCustomizationID from the reader";
				this.ShoppingCartItemCustomizationID = SqlAccessor.GetIntValue(row, "ShoppingCartItemCustomizationID");
				section = "Getting ShoppingCartItemID from the reader";
				this.ShoppingCartItemID = SqlAccessor.GetIntValue(row, "ShoppingCartItemID");
				section = "Getting CustomCode from the reader";
				this.CustomCode = SqlAccessor.GetStringValue(row, "CustomCode");
				section = "Getting CustomValue from the reader";
				this.CustomValue = SqlAccessor.GetStringValue(row, "CustomValue");
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}

		/// <summary>
		/// Runs the three field checks in order and stops at the first failure, so only that
		/// check's message is left. For example, with ShoppingCartItemID 0 it returns false with
		/// "The ShoppingCartItem id is required", and CustomCode is neither checked nor normalized
		/// from null.
		/// </summary>
		protected virtual bool IsValidForSave()
		{
			string section = "";
			try
			{
				section = "Checking name";
				if(!this.IsValidShoppingCartItemID())
					return false;

				section = "Checking ShoppingCartItemID";
				if(!this.IsValidCustomCode())
					return false;

				section = "Checking CustomCode";
				if(!this.IsValidCustomValue())
					return false;

				section = "Checking CustomValue";
				return true;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}

		/// <summary>
		/// An insert has no record ID yet, so only the field checks apply.
		/// </summary>
		protected virtual bool IsValidForSaveNew()
		{
			string section = "";
			try
			{
				section = "Validating ShoppingCartItemCustomization object for save";
				return this.IsValidForSave();
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}

		/// <summary>
		/// The ID check runs first, and the || stops there when it fails, so a zero ID reports the
		/// ID message and the field checks are skipped.
		/// </summary>
		protected virtual bool IsValidForSaveExisting()
		{
			string section = "";
			try
			{
				section = "Validating ShoppingCartItemCustomizationID and other fields for save existing";

				if(!this.IsValidShoppingCartItemCustomizationID() || !IsValidForSave())
					return false;

				return true;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}

		protected virtual bool IsValidShoppingCartItemCustomizationID()
		{
			const string MessagePrefix = "Business.Commerce.ShoppingCartItemCustomization.IsValidShoppingCartItemCustomizationID.";
			string section = "";
			try
			{
				section = "Checking ShoppingCartItemCustomizationID";
				// Only zero is rejected; a negative ID passes this check.
				if(ShoppingCartItemCustomizationID == 0)
				{
					this.messageNumber = 100;
					this.messageText = "The ShoppingCartItemCustomization id is required";
					this.messageCode = MessagePrefix + "ShoppingCartItemCustomizationIDNotSpecified";
					return false;
				}
				
				return true;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}

		protected virtual bool IsValidShoppingCartItemID()
		{
			const string MessagePrefix = "Business.Commerce.ShoppingCartItemCustomization.IsValidShoppingCartItemID.";
			string section = "";
			try
			{
				section = "Checking ShoppingCartItemID";
				if(ShoppingCartItemID == 0)
				{
					this.messageNumber = 100;
					this.messageText = "The ShoppingCartItem id is required";
					this.messageCode = MessagePrefix + "ShoppingCartItemIDNotSpecified";
					return false;
				}
				
				return true;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}

		/// <summary>
		/// Changes CustomCode as a side effect: a null becomes an empty string, so the property is
		/// no longer null once this check has run.
		/// </summary>
		protected virtual bool IsValidCustomCode()
		{
			const string MessagePrefix = "Business.Commerce.ShoppingCartItemCustomization.IsValidCode.";
			string section = "";
			try
			{
				section = "Checking CustomCode";
				if(CustomCode == null)
					CustomCode = "";
				// Whitespace counts as empty after Trim, so "   " fails with the not-specified
				// code; a non-blank value fails only if IsValidVarChar rejects it against 10.
				if(CustomCode.Trim() == string.Empty)
				{
					this.messageNumber = 100;
					this.messageText = "The CustomCode field cannot be empty";
					this.messageCode = "Business.Commerce.ShoppingCartItemCustomization.IsValidCustomCode.CustomCodeNotSpecified";
					return false;
				}
				else if (SqlAccessor.IsValidVarChar(this.CustomCode, 10) == false)
				{
					this.messageNumber = 100;
					this.messageText = "The CustomCode property exceeds the allowed length";
					this.messageCode = MessagePrefix + "CodeTooLong";
					return false;
				}
				return true;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}

		/// <summary>
		/// Same rules as IsValidCustomCode with a limit of 200, and it also turns a null
		/// CustomValue into an empty string.
		/// </summary>
		protected virtual bool IsValidCustomValue()
		{
			const string MessagePrefix = "Business.Commerce.ShoppingCartItemCustomization.IsValidCustomValue.";
			string section = "";
			try
			{
				section = "Checking CustomValue";
				if(CustomValue == null)
					CustomValue = "";
				// For example, CustomValue "  red  " is non-blank after Trim and passes here; it
				// is stored untrimmed, because only the comparison uses the trimmed text.
				if(CustomValue.Trim() == string.Empty)
				{
					this.messageNumber = 100;
					this.messageText = "The CustomValue field cannot be empty";
					this.messageCode = MessagePrefix + "ValueNotSpecified";
					return false;
				}
				else if (SqlAccessor.IsValidVarChar(this.CustomValue, 200) == false)
				{
					this.messageNumber = 100;
					this.messageText = "The CustomValue property exceeds the allowed length";
					this.messageCode = MessagePrefix + "ValueTooLong";
					return false;
				}
				return true;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}
	}
}
