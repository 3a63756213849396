/*
 * Holds one attribute type, read by id through GetAwardAttributeType or filled from a row another
 * loader reads. The two-argument constructor sets the id and, when asked, loads at once, so the
 * message fields must be checked after construction. Load resets the message fields, reads one row
 * and hands it to SetValues. SetValues reads only the id, code and SeqNo columns and leaves the
 * message fields alone, so the list loader can call it for each row.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	/// The type of a reward attribute or custom attribute (size, colour, customization ...), with
	/// the place (SeqNo) its attributes take when a reward's attributes are listed.
	/// </summary>
	public class RewardAttributeType : VaultObjectBase, iVaultDataObject
	{
		/// <summary>
		/// Each constant names a column and, with "@" in front, the matching parameter.
		/// </summary>
		private const string ATTRIBUTETYPEIDFIELD = "AttributeTypeID";
		private const string CODEFIELD = "Code";
		private const string SEQNOFIELD = "SeqNo";

		protected int attributeTypeId = 0;
		protected string code = "";
		protected int seqNo = 0;

		/// <summary>
		/// Virtual so a subclass can read types through another procedure.
		/// </summary>
		protected virtual string SP_GETBYIDNAME { get { return "GetAwardAttributeType"; } }

		public RewardAttributeType() : base()
		{
		}

		/// <param name="attributeTypeId">The type's id.</param>
		/// <param name="load">Load the type from the database.</param>
		public RewardAttributeType(int attributeTypeId, bool load) : this()
		{
			this.attributeTypeId = attributeTypeId;
			if (load)
			{
				this.Load();
			}
		}

		public virtual int AttributeTypeId { get { return attributeTypeId; } set { attributeTypeId = value; } }

		public virtual string Code { get { return code; } set { code = value; } }

		public virtual int SeqNo { get { return seqNo; } set { seqNo = value; } }

		/// <summary>
		/// Loads the type by AttributeTypeId; message 1000 when there is none.
		/// </summary>
		public virtual void Load()
		{
			string blockName = "";
			SqlDataReader reader = null;
			// Reset before the try, so the fields are already cleared when a later step throws.
			this.messageNumber = SUCCESS;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();
			try
			{
				blockName = "Adding parameters";
				ArrayList parameters = new ArrayList();
				parameters.Add(new SqlAccessor.Parameter("@" + ATTRIBUTETYPEIDFIELD, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, attributeTypeId, 4));
				blockName = "Retrieving data";
				reader = new SqlAccessor(this.ConnectionStringKey).RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
				// Only the first row is read; with no row message 1000 is set and the other fields
				// keep their earlier values.
				if (reader.Read())
				{
					this.SetValues(reader);
				}
				else
				{
					this.messageNumber = 1000;
					this.messageText = "No records were found.";
					this.messageCode = "Business.Commerce.Catalog.RewardAttributeType.Load.RewardAttributeTypeNotFound";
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

		public virtual void SetValues(SqlDataReader reader)
		{
			string blockName = "";
			try
			{
				// blockName changes before each column, so a wrapped exception tells which column
				// could not be read.
				blockName = "Getting AttributeTypeID from the reader";
				this.attributeTypeId = SqlAccessor.GetIntValue(reader, ATTRIBUTETYPEIDFIELD);
				blockName = "Getting Code from the reader";
				this.code = SqlAccessor.GetStringValue(reader, CODEFIELD);
				blockName = "Getting SeqNo from the reader";
				this.seqNo = SqlAccessor.GetIntValue(reader, SEQNOFIELD);
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}
	}
}
