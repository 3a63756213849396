/*
 * Adds a SeqNo column to the generic association for the link between an Award and an attribute.
 * The overridden names give VaultAssociationBase the columns, parameters and stored procedures to
 * use, and RewardId and AttributeId read and write its firstId and secondId. SetValues and both
 * parameter builders call the base first and then handle SeqNo, so SeqNo is read after the base
 * fields and sent as the last parameter on insert and update alike.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	/// Links a reward to one of its attributes, with the place (SeqNo) the attribute takes among
	/// the reward's attributes. The reward id is the first id and the attribute id the second.
	/// </summary>
	public class RewardAttributeAssociation : VaultAssociationBase
	{
		/// <summary>
		/// One name serves as the reader column and, with "@" in front, as the procedure parameter.
		/// </summary>
		private const string SEQNOFIELD = "SeqNo";

		protected int seqNo = 0;

		protected override string FIRSTIDFIELD { get { return "AwardID"; } }
		protected override string SECONDIDFIELD { get { return "AttributeID"; } }
		protected override string ASSOCIATIONIDFIELD { get { return "AssociationID"; } }
		protected override string FIRSTIDPARAM { get { return "@AwardID"; } }
		protected override string SECONDIDPARAM { get { return "@AttributeID"; } }
		protected override string ASSOCIATIONIDPARAMETER { get { return "@AssociationID"; } }
		protected override string SP_SAVEEXISTINGNAME { get { return "SaveExistingAwardAttributeAssociation"; } }
		protected override string SP_SAVENEWNAME { get { return "SaveNewAwardAttributeAssociation"; } }
		protected override string SP_DELETENAME { get { return "DeleteAwardAttributeAssociation"; } }

		public RewardAttributeAssociation() : base()
		{
		}

		public virtual int RewardId { get { return this.firstId; } set { this.firstId = value; } }

		public virtual int AttributeId { get { return this.secondId; } set { this.secondId = value; } }

		/// <summary>
		/// Place of the attribute among the reward's attributes.
		/// </summary>
		public virtual int SeqNo { get { return this.seqNo; } set { this.seqNo = value; } }

		public override void SetValues(SqlDataReader reader)
		{
			// The base fields are read first; a failure reading SeqNo is wrapped with its own step
			// text.
			base.SetValues(reader);
			try
			{
				this.seqNo = SqlAccessor.GetIntValue(reader, SEQNOFIELD);
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", "Getting " + SEQNOFIELD + " from the reader", true, false);
			}
		}

		protected override void BuildSaveNewParameters(ref ArrayList parameters)
		{
			base.BuildSaveNewParameters(ref parameters);
			// The same parameter is added for insert and update, so the attribute keeps its place
			// whichever path saves it.
			parameters.Add(new SqlAccessor.Parameter("@" + SEQNOFIELD, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.seqNo, 4));
		}

		protected override void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			base.BuildSaveExistingParameters(ref parameters);
			parameters.Add(new SqlAccessor.Parameter("@" + SEQNOFIELD, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.seqNo, 4));
		}
	}
}
