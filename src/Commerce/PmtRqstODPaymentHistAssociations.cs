using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	/// <summary>
	/// Class to contain a PmtRqstODPaymentHistAssociation collection.
	/// </summary>
	public class PmtRqstODPaymentHistAssociations : VaultCollectionBase
	{
		#region filter options constants...
		/// <summary>
		/// Contains the filter options.
		/// </summary>
		public new class FilterOptions : VaultCollectionBase.FilterOptions
		{
			/// <summary>
			/// This value must not match a key already in the base option names. Hashtable.Add
			/// throws on a duplicate key, and the static constructor would then fail with a
			/// TypeInitializationException.
			/// </summary>
			public const int OrderDetailPaymentDetailHistoryId = 1;
			private static Hashtable names;

			static FilterOptions()
			{
				// The base table is cloned so adding this option does not change the names seen by
				// other collections.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
				names.Add(PmtRqstODPaymentHistAssociations.FilterOptions.OrderDetailPaymentDetailHistoryId, "OrderDetailPaymentDetailHistoryId");
			}

			/// <summary>
			/// Hashtable containing human option names keyed by their corresponding constants.
			/// </summary>
			public static Hashtable Names
			{
				get{return names;}
			}

			/// <summary>
			/// Takes a constant integer and retrieves a human readable version of the name.
			/// </summary>
			/// <param name="option">An integer constant for a given option.</param>
			/// <returns>A human readable version of the name.</returns>
			public static string GetName(int option)
			{
				// An unknown option returns an empty string rather than throwing.
				if(names.ContainsKey(option))
					return (string)names[option];
				else
					return "";
			}
		}
		#endregion

		#region Constants...
		/// <summary>
		/// Must match the parameter name of GetPaymentHistoryRequestAssociationListById.
		/// </summary>
		protected const string IDPARAM = "@OrderDetailPaymentDetailHistoryID";
		#endregion

		#region fields...
		protected VaultFilter filter;
		protected bool loaded = false;
		#endregion

		public PmtRqstODPaymentHistAssociations() : base()
		{
			// The filter must exist before the two build calls, which use it. Those calls are
			// virtual, so an override in a subclass runs before that subclass's constructor body.
			this.filter = Factory.CurrentFactory.CreatePmtRqstODPaymentHistAssociationsFilter();

			this.BuildFilterParameters();
			this.BuildFilterCombinations();
		}

		#region Filters...
		protected virtual void BuildFilterParameters()
		{
			this.filter.Parameters.Add(FilterOptions.OrderDetailPaymentDetailHistoryId, IDPARAM, SqlAccessor.DataTypes.sqlInt, SqlAccessor.ParamDirections.Input, 4);
		}

		protected virtual void BuildFilterCombinations()
		{
			// Links the filter option to the procedure. Load runs whatever procedure name
			// GetProcedureParameters returns for the options set on the filter.
			this.filter.Combinations.Add(this.SP_GETBYREWARDIDNAME, FilterOptions.OrderDetailPaymentDetailHistoryId);
		}
		#endregion

		#region Collection type indexer override...
		/// <summary>
		/// A strongly typed indexer override to return a PmtRqstODPaymentHistAssociation from the collection.
		/// </summary>
		public new PmtRqstODPaymentHistAssociation this[int index]
		{
			// The cast throws InvalidCastException if an item of another type is in List.
			get{return (PmtRqstODPaymentHistAssociation) List[index];}
		}
		#endregion

		#region properties...
		/// <summary>
		/// Gets the filter used to load the collection.
		/// </summary>
		public virtual VaultFilter Filter
		{
			get{return this.filter;}
		}

		/// <summary>
		/// Returns a value indicating whether the collection has been loaded.
		/// </summary>
		public virtual bool Loaded
		{
			get{return this.loaded;}
		}
		#endregion

		#region Load methods...
		/// <summary>
		/// The name of the stored procedure to use when loading associations by order detail payment detail history ID.
		/// </summary>
		protected virtual string SP_GETBYREWARDIDNAME
		{
			get{return "GetPaymentHistoryRequestAssociationListById";}
		}

		/// <summary>
		/// Fills the collection using a SqlDataReader.
		/// </summary>
		/// <param name="reader">The SqlDataReader instance to use.</param>
		protected virtual void Fill(SqlDataReader reader)
		{
			string mark = "";
			PmtRqstODPaymentHistAssociation paymentHistoryAssociation = null;
			
			try
			{
				mark = "Filling PmtRqstODPaymentHistAssociation objects.";
				while(reader.Read())
				{
					mark = "Creating PmtRqstODPaymentHistAssociation.";
					paymentHistoryAssociation = Factory.CurrentFactory.CreatePmtRqstODPaymentHistAssociation();

					mark = "Setting values for new PmtRqstODPaymentHistAssociation.";
					paymentHistoryAssociation.SetValues(reader);
					// Stops at the first item that reports a message, reporting it as 1000 with
					// the item's text. Items added before that one stay in the collection.
					if(paymentHistoryAssociation.MessageNumber != 0)
					{
						this.messageNumber = 1000;
						this.messageText = paymentHistoryAssociation.MessageText;
						this.messageCode = paymentHistoryAssociation.MessageCode;
						this.messageParams = paymentHistoryAssociation.MessageParams;

						return;
					}

					mark = "Adding PmtRqstODPaymentHistAssociation to collection.";
					// Add clears the message state on every call, which is why the item's message
					// is checked before adding.
					this.Add(paymentHistoryAssociation);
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
				paymentHistoryAssociation = null;
			}
		}

		/// <summary>
		/// Returns the payment history association with the specified ID.
		/// </summary>
		/// <param name="associationId">The ID of the association.</param>
		/// <returns>The PmtRqstODPaymentHistAssociation object with the specified ID.</returns>
		/// <remarks>Returns null if the ID is not found.</remarks>
		public virtual PmtRqstODPaymentHistAssociation FindById(int associationId)
		{
			string mark = "Searching for PmtRqstODPaymentHistAssociation by associationId.";
			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				// Linear search that returns the first match. It returns null when nothing
				// matches, with the messages already cleared.
				foreach(PmtRqstODPaymentHistAssociation paymentHistoryAssociation in this)
				{
					if(paymentHistoryAssociation.AssociationId == associationId)
						return paymentHistoryAssociation;
				}

				return null;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}

		/// <summary>
		/// Retrieves a set of filtered records and fills the collection.
		/// </summary>
		public virtual void Load()
		{
			SqlAccessor accessor = null;
			SqlDataReader reader = null;
			ArrayList parameters = null;

			string mark = "";

			try
			{
				// loaded is reset first so an early return or an exception leaves Loaded false.
				this.loaded = false;
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				this.Clear();

				mark = "Creating object instance";
				parameters = new ArrayList();
				string proc = this.filter.GetProcedureParameters(ref parameters);

				// A filter problem is reported as 1000 with the filter's text, and no query is
				// run.
				if(this.filter.MessageNumber != 0)
				{
					this.messageNumber = 1000;
					this.messageText = this.filter.MessageText;
					this.messageCode = this.filter.MessageCode;
					this.messageParams = this.filter.MessageParams;

					return;
				}

				accessor = new SqlAccessor(this.ConnectionStringKey);
				mark = "Getting the data reader for the current filter.";
				reader = accessor.RunSPReturnDataReader(proc, ref parameters);
				
				mark = "Fill the collection from the reader.";
				this.Fill(reader);

				// Returns before the count check so Fill's message is not replaced by 1010. Loaded
				// stays false even if some items were added.
				if(this.messageNumber != 0)
					return;
				
				mark = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result gives message 1010 and leaves Loaded false.
				if(this.List.Count == 0)
				{
					this.messageNumber = 1010;
					this.messageText = "No PmtRqstODPaymentHistAssociation match the current selection.";
					this.messageCode = "Business.Travel.Catalog.Air.PmtRqstODPaymentHistAssociation.Load.PmtRqstODPaymentHistAssociationNotFound";
				}
				else
				{
					this.loaded = true;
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
				// The reader is closed on every path, including an early return from Fill and a
				// thrown exception.
				if(reader != null)
				{
					reader.Close();
				}
				reader = null;
			}
		}

		/// <summary>
		/// Adds an PmtRqstODPaymentHistAssociation object to the collection.
		/// </summary>
		/// <param name="paymentHistoryAssociation">The PmtRqstODPaymentHistAssociation object to add.</param>
		public virtual int Add(PmtRqstODPaymentHistAssociation paymentHistoryAssociation)
		{
			string mark = "";
			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				mark = "Adding PmtRqstODPaymentHistAssociation object to collection";

				return List.Add(paymentHistoryAssociation);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}
		#endregion

		#region No Implementation...
		/// <summary>
		/// Saving via a collection is not supported for these objects.  This method should not be called; an exception will be thrown.
		/// </summary>
		/// <exception cref="System.NotSupportedException"></exception>
		public virtual void Save()
		{
			// Message state is cleared, then the method always throws.
			this.messageNumber = 0;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();
			throw new System.NotSupportedException();
		}
		#endregion

		#region Sort method implementation...
		/// <summary>
		/// Compares two PmtRqstODPaymentHistAssociation objects.
		/// </summary>
		/// <param name="x">The first PmtRqstODPaymentHistAssociation object to compare.</param>
		/// <param name="y">The second PmtRqstODPaymentHistAssociation object to compare.</param>
		/// <returns>An integer value indicating the result of the comparison.</returns>
		public override int Compare(object x, object y)
		{
			string mark = "";
			int returnValue = 0;

			try
			{
				mark = "Looping through sort options";

				return returnValue;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}
		#endregion
	}
}
