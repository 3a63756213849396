/*
 * Holds one reward point range, with its ID, lower and upper point bounds and the text shown for
 * it, filled from a SqlDataReader or a DataRowView with the same column names. Loaded reports true
 * once a nonzero ID has been read.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Core.Business;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	public class RewardPointRange : VaultObjectBase, iVaultDataObject
	{
		protected int pointRangeId = 0;
		protected int minPoints = 0;
		/// <summary>
		/// Until a row is read the range runs from 0 up to int.MaxValue, and a read replaces both
		/// bounds with the row's values.
		/// </summary>
		protected int maxPoints = int.MaxValue;
		protected string displayText = "";

		#region Constructors

		public RewardPointRange() : base() {}

		#endregion

		#region Properties

		public virtual int PointRangeId
		{
			get { return this.pointRangeId; }
			set { this.pointRangeId = value; }
		}

		public virtual int MinPoints
		{
			get { return this.minPoints; }
			set { this.minPoints = value; }
		}

		public virtual int MaxPoints
		{
			get { return this.maxPoints; }
			set { this.maxPoints = value; }
		}

		public virtual string DisplayText
		{
			get { return this.displayText; }
			set { this.displayText = value; }
		}

		public virtual bool Loaded
		{
			// This depends only on PointRangeId; the bounds and the text play no part.
			get { return (this.pointRangeId != 0); }
		}
		#endregion

		#region Methods

		public virtual void SetValues(SqlDataReader reader)
		{
			string state = "";
			try
			{
				// A single state string covers all four reads, so the wrapped error does not say
				// which column broke; fields read before a failure keep their new values.
				state = "Getting points from the reader";
				this.pointRangeId = SqlAccessor.GetIntValue(reader, "PointRangeId");
				this.minPoints = SqlAccessor.GetIntValue(reader, "MinPoints");
				this.maxPoints = SqlAccessor.GetIntValue(reader, "MaxPoints");
				this.displayText = SqlAccessor.GetStringValue(reader, "DisplayText");
			}
			catch (VaultException ex)
			{
				// A VaultException from the accessor is passed to Handle and thrown again, while
				// any other error is wrapped with the state.
				ex.Handle(ex);
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", state, true, false);
			}
		}

		public virtual void SetValues(DataRowView row)
		{
			string state = "";
			try
			{
				state = "Getting points from the DataSet";
				// This overload reads the same columns in the same order as the reader overload,
				// so both change together.
				this.pointRangeId = SqlAccessor.GetIntValue(row, "PointRangeId");
				this.minPoints = SqlAccessor.GetIntValue(row, "MinPoints");
				this.maxPoints = SqlAccessor.GetIntValue(row, "MaxPoints");
				this.displayText = SqlAccessor.GetStringValue(row, "DisplayText");
			}
			catch (VaultException ex)
			{
				ex.Handle(ex);
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", state, true, false);
			}
		}
		#endregion
	}
}
