/*
 * Holds one on-hand status row (ID, name, code, description and rank) and fills it from either a
 * live SqlDataReader or a DataRowView, reading the same column names from both. The statuses
 * collection creates an instance through the factory, calls one SetValues overload, then reads the
 * properties, and Loaded reports whether a nonzero ID was read.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Core.Business;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	public class RewardOnHandStatus : VaultObjectBase, iVaultDataObject
	{
		/// <summary>
		/// These are fixed status code strings; SetValues copies Code from the row as it is and
		/// never checks it against them.
		/// </summary>
		public const string DISCONTINUED = "DISCONT";
		public const string BACKORDER = "BACKORDER";
		public const string ONHAND = "ONHAND";
		public const string DROP = "DROPSHIP";
		/// <summary>
		/// Zero marks an object that has not been filled, and Loaded depends on this default.
		/// </summary>
		protected int onHandStatusID = 0;
		protected string name = "";
		protected string code = "";
		protected string descr = "";
		protected int rank = 0;
		/// <summary>
		/// Both SetValues overloads use these column names, so a renamed column changes here only
		/// once.
		/// </summary>
		private const string CODEFIELD = "Code";
		private const string DESCRFIELD = "Descr";
		private const string NAMEFIELD = "Name";
		private const string ONHANDSTATUSIDFIELD = "OnHandStatusID";
		private const string RANKFIELD = "Rank";

		#region Constructors

		public RewardOnHandStatus() : base() {}

		#endregion

		#region Properties

		public virtual int OnHandStatusID
		{
			get { return this.onHandStatusID; }
			set { this.onHandStatusID = value; }
		}

		public virtual int Rank
		{
			get { return this.rank; }
			set { this.rank = value; }
		}

		public virtual string Code
		{
			get { return this.code; }
			set { this.code = value; }
		}

		public virtual string Description
		{
			get {return this.descr; }
			set { this.descr = value; }
		}

		public virtual string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		public virtual bool Loaded
		{
			// A row read with OnHandStatusID 0 also reports false, the same as a fresh object.
			get { return (this.onHandStatusID != 0); }
		}
		#endregion

		#region Methods

		public virtual void SetValues (SqlDataReader reader)
		{
			// The state string names the step in progress, so the wrapped VaultException tells
			// which column failed; fields read before the failing step keep their new values.
			string state = "";
			try
			{
				state = "Getting OnHandStatusID from the reader";
				this.onHandStatusID = SqlAccessor.GetIntValue(reader, ONHANDSTATUSIDFIELD);

				state = "Getting Name from the reader";
				this.name = SqlAccessor.GetStringValue(reader, NAMEFIELD);

				state = "Getting Code from the reader";
				this.code = SqlAccessor.GetStringValue(reader, CODEFIELD);

				state = "Getting Descr from the reader";
				this.descr = SqlAccessor.GetStringValue(reader, DESCRFIELD);

				state = "Getting Rank from the reader";
				this.rank = SqlAccessor.GetIntValue(reader, RANKFIELD);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", state, true, false);
			}
		}

		public virtual void SetValues(DataRowView row)
		{
			// This overload mirrors the reader overload column for column, so a new field has to
			// be added to both.
			string state = "";
			try
			{
				state = "Getting OnHandStatusID from the DataSet";
				this.onHandStatusID= SqlAccessor.GetIntValue(row, ONHANDSTATUSIDFIELD);

				state = "Getting Name from the DataSet";
				this.name = SqlAccessor.GetStringValue(row, NAMEFIELD);

				state = "Getting Code from the DataSet";
				this.code = SqlAccessor.GetStringValue(row, CODEFIELD);

				state = "Getting Descr from the DataSet";
				this.descr = SqlAccessor.GetStringValue(row, DESCRFIELD);

				state = "Getting Rank from the DataSet";
				this.rank = SqlAccessor.GetIntValue(row, RANKFIELD);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", state, true, false);
			}
		}

		#endregion
	}
}
