using System;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Geography
{
	/// <summary>
	/// This is the base class used to create objects in the Vault database
	///   for Country information.
	/// </summary>
	/// <remarks>
	/// This class derives from the VaultDataObject class (ExpandIt structure),
	/// Every class that is derived from VaultDataObject has implemented the
	///   iVaultDataObject so this is also an implementation of the iVaultDataObject.
	/// </remarks>
	public class Country : VaultObjectBase, iVaultDataObject
	{
		#region Constructors

		/// <summary>
		/// Will create an empty instance of the Country object.
		/// </summary>
		public Country() : base()
		{
		}

		#endregion

		#region Private/Protected/Public Variables

		/// <summary>
		/// The two character country code reprsenting each country.
		/// </summary>
		private string code = "";

		/// <summary>
		/// The Name of the country the country code represents.
		/// </summary>
		private string name = "";
		#endregion	
		#region Properties

		/// <summary>
		/// Used to set and retrieve the Country Code Property.
		/// </summary>
		public virtual string Code
		{
			get { return this.code; }
			// Accepts any string, including null. Loaded treats an empty string as not loaded.
			set { this.code = value; }
		}

		/// <summary>
		/// Used to set and retrieve the Country Name Property.
		/// </summary>
		public virtual string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		#endregion
		#region Business Methods
		/// <summary>
		/// Used to determine if a country code has been assigned.
		/// </summary>
		/// <remarks>
		/// This does not check the database, do not use the Country Code to check if a
		///   country is legitimately in the table.
		/// </remarks>
		/// <returns>true/false if the country code is populated.</returns>
		public virtual bool Loaded
		{
			get
			{
				// Only checks that Code is non-empty, so a code set by hand counts as loaded.
				// Assigning null to Code makes this getter throw NullReferenceException.
				if (this.code.Length > 0)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// This method is not supported for this class.
		/// </summary>
		public virtual void Load()
		{
			// Countries are only populated through SetValues, as Countries.Fill does; there is no
			// single-country load.
			throw new NotSupportedException();
		}

		/// <summary>
		/// This method is not supported for this class.
		/// </summary>
		public virtual void Save()
		{
			// The class is read-only, and both save overloads throw.
			throw new NotSupportedException();
		}
		
		/// <summary>
		/// This method is not supported for this class.
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// This method will assign the class properties based on the passed in DataRowView
		///   object.
		/// </summary>
		/// <param name="row">The DataRowView object used to populate the values of the
		///   object.</param>
		public virtual void SetValues(DataRowView row)
		{
			// Local Variables
			string blockName = "";
			
			try 
			{
				// Assign a block name for troubleshooting purposes
				blockName = "Getting Code from the dataset";
				// Column names must match those the procedure returns. This overload and the
				// reader overload read the same two columns and must change together.
				this.code = SqlAccessor.GetStringValue(row, "Code");
				
				// Assign a block name for troubleshooting purposes
				blockName = "Getting Name from the dataset";
				this.name = SqlAccessor.GetStringValue(row, "Name");
			}
			catch(VaultException exc)
			{
				// Set the call stack and pass exception back to caller
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}
		
		/// <summary>
		/// This method will assign the class properties based on the passed in SqlDataReader
		///   object.
		/// </summary>
		/// <param name="reader">The SqlDataReader object used to populate the values of the
		///   object.</param>
		public virtual void SetValues(SqlDataReader reader)
		{
			// Local Variables
			string blockName = "";

			try 
			{
				// Assign a block name for troubleshooting purposes
				blockName = "Getting Code from the reader";
				// No message fields are touched here, so a Country's MessageNumber after this
				// call, which Countries.Fill checks, is whatever it was before.
				this.code = SqlAccessor.GetStringValue(reader, "Code");

				// Assign a block name for troubleshooting purposes
				blockName = "Getting Name from the reader";
				this.name = SqlAccessor.GetStringValue(reader, "Name");
			}
			catch(VaultException exc)
			{
				// Set the call stack and pass exception back to caller
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}
		#endregion		
   }
}
