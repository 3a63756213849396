/*
 * Holds an in-memory list of FulfillmentChannel items that can be loaded from a stored procedure,
 * saved back item by item, searched, and ordered by a multi-key comparer. Load clears the list,
 * reads rows through Fill, and sets Loaded only when at least one row arrived. Save walks the list
 * and stops at the first item that reports a message. Most methods reset the shared message fields
 * on entry, and a message number other than zero is how a failure is reported without throwing.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	public class FulfillmentChannels : VaultCollectionBase, iVaultDataCollection
	{
		/// <summary>
		/// Sort keys read by Compare. CodeAsc starts at 1 and the others follow in order, up to
		/// DescriptionDesc at 4.
		/// </summary>
		public enum SortOptions{CodeAsc = 1,CodeDesc, DescriptionAsc, DescriptionDesc}
		/// <summary>
		/// Set true only by a Load that finishes with one or more items. Load resets it first, so
		/// any failed or empty load leaves it false.
		/// </summary>
		protected bool loaded = false;

		#region Constructrs		

		public FulfillmentChannels() : base()
		{
				
		}

		#endregion

		#region Control/State Elements	
		protected virtual string SP_GETALLNAME{get{return "GetFulfillmentChannelList"	;}}
		public virtual bool Loaded	{get{return loaded;}}

		#endregion
	
		#region OO Elements
		/// <summary>
		/// The setter takes a FulfillmentChannel, but the getter casts whatever the base list
		/// holds, so anything stored there by other means will fail the cast here.
		/// </summary>
		public FulfillmentChannel this[int index]	
		{
			get	{return (FulfillmentChannel)this.List[index];}
			set	{ this.List[index] = value; }
		}
		#endregion 

		#region Methods		
		public virtual void Save()
		{
			string stepName = "";
			Obvifen.PRIVAVEX.DataAccess.SqlAccessor accessor = null;
			SqlConnection cnn = null;
			SqlTransaction trans = null;
			// Passed to FinalizeTransaction so it knows whether the work succeeded. It goes false
			// on an item message or on any exception.
			bool success = true;
			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				stepName = "Initializing objects.";
				accessor = new Obvifen.PRIVAVEX.DataAccess.SqlAccessor(base.ConnectionStringKey);
        
				stepName = "Saving FulfillmentChannels.";
				// cnn and trans start out null. The finally block below finalizes only what the
				// per-item saves have left set through these ref arguments.
				this.Save(ref cnn, ref trans);

				if(this.messageNumber != 0)
				{
					success = false;
				}
			}
				
			/** catch all **/
			catch(VaultException vex)
			{
				success = false;

				vex.Handle(vex);
				throw(vex);
			}
			catch(Exception ex)
			{
				success = false;
				throw new VaultException(ex, "", stepName);
			}
			finally
			{
				/** finalize/clean-up **/
				if(trans != null)
					accessor.FinalizeTransaction(ref trans, success);
				
				if(cnn != null)
					accessor.FinalizeConnection(ref cnn);
		
				accessor = null;
			}
		}

		/// <summary>
		/// Saves within a connection and transaction shared by the caller and every item. On the
		/// first item whose MessageNumber is not zero, it copies that item's message into this
		/// collection with number 1000 and returns. Items after that one are not saved.
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string stepName = "";
			
			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				stepName = "Saving FulfillmentChannel objects";
			
				foreach(FulfillmentChannel fulfillmentChannel in this.List)
				{
					// The item's Code is put into the step name, so an exception names the item
					// that was being saved.
					stepName = "Saving FulfillmentChannel: " + fulfillmentChannel.Code;					
					fulfillmentChannel.Save(ref conn, ref trans);

					/** if fulfillmentChannels not saved, then error, handle here **/
					if(fulfillmentChannel.MessageNumber != 0)
					{
						this.messageNumber = 1000;
						this.messageText = fulfillmentChannel.MessageText;
						this.messageCode = fulfillmentChannel.MessageCode;
						this.messageParams = fulfillmentChannel.MessageParams;
						
						return;
					}
				}
				
				/** 
				 * if everything OK, then set message for sucesss
				 **/
				this.messageNumber = 0;
			}
				
			/** catch all **/
			catch(VaultException vex)
			{
				vex.Handle(vex);
				throw(vex);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", stepName);
			}
		}
		
		/// <summary>
		/// Replaces the contents with every row the stored procedure returns. Outcomes: 1000 (from
		/// Fill) when a row fails to load, 1010 when no rows come back, and otherwise Loaded is
		/// true.
		/// </summary>
		public virtual void Load()
		{
			Obvifen.PRIVAVEX.DataAccess.SqlAccessor accessor = null;
			SqlDataReader reader = null;
			System.Collections.ArrayList paramList = null;
			string stepName = "";

			try
			{
				this.loaded = false;
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				// Clearing first means a second Load replaces the items instead of adding
				// duplicates to them.
				this.Clear();

				stepName = "Creating object instance";
				paramList = new System.Collections.ArrayList();
				string spName = this.SP_GETALLNAME;
				accessor = new Obvifen.PRIVAVEX.DataAccess.SqlAccessor(base.ConnectionStringKey);

				stepName = "Getting the data reader for the current filter.";
				// An empty parameter list is passed, so the procedure is called with no filter.
				reader = accessor.RunSPReturnDataReader(spName, ref paramList);
				
				/** fill the collection **/
				stepName = "Fill the collection from the reader.";
				this.Fill(reader);

				// Fill has already set the message. Returning here skips the empty check so that
				// message is not replaced, and Loaded stays false.
				if(this.messageNumber != 0)
					return;
				
				/** ensure that the collection has data **/
				stepName = "Checking the item count of the collection to determine if the collection is loaded.";
				if(this.List.Count == 0)
				{
					//None found
					this.messageNumber = 1010;
					this.messageText = "No FulfillmentChannels match the current selection.";
					this.messageCode = "Business.Commerce.Catalog.FulfillmentChannels.Load.FulfillmentChannelsNotFound";
				}
				else
					this.loaded = true;
			}

				/** catch all **/
			catch(VaultException vex)
			{
				vex.Handle(vex);
				throw(vex);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", stepName);
			}
			finally
			{
				/** finalize/clean-up **/
				if(reader != null)
					reader.Close();
				
				reader = null;
			}
		}
		
        /// <summary>
        /// Returns the index from the underlying list. Because it clears the message fields,
        /// calling it from Fill resets the messages after each row that loads cleanly.
        /// </summary>
        public virtual int Add(FulfillmentChannel fulfillmentChannel)
		{
			string stepName = "";
			
            try
			{	
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				stepName = "Adding a fulfillmentChannel item to the FulfillmentChannels collection.";
				return this.List.Add(fulfillmentChannel);
			}

				/** catch all **/
			catch(VaultException vex)
			{
				vex.Handle(vex);
				throw(vex);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", stepName);
			}
		}
		
		/// <summary>
		/// Linear scan that returns the first item with a matching id, or null when none matches or
		/// the list is empty.
		/// </summary>
		public virtual FulfillmentChannel FindById(int fulfillmentChannelId)
		{
			string stepName = "";
			
            try
			{	 
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				stepName = "Getting fulfillmentChannel by ID.";

				foreach(FulfillmentChannel fulfillmentChannel in this.InnerList)
					if(fulfillmentChannel.FulfillmentChannelId == fulfillmentChannelId)
						return fulfillmentChannel;

				return null;
			}

				/** catch all **/
			catch(Exception ex)
			{
				throw new VaultException(ex, "", stepName);
			}
		}

		/// <summary>
		/// The match uses string ==, which is ordinal and case-sensitive. For example, "ups" does
		/// not find "UPS", and a null code matches an item whose Code is null.
		/// </summary>
		public virtual FulfillmentChannel FindByCode(string code)
		{
			string stepName = "";
			
			try
			{	
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				stepName = "Getting FulfillmentChannel by Code.";

				foreach(FulfillmentChannel fulfillmentChannel in this.InnerList)
					if(fulfillmentChannel.Code == code)
						return fulfillmentChannel;

				return null;
			}

				/** catch all **/
			catch(Exception ex)
			{
				throw new VaultException(ex, "", stepName);
			}
		}
		#endregion 

		#region Support Methods	

		/// <summary>
		/// Builds one item per row through the current factory. On the first row whose item reports
		/// a message, it copies that message as 1000 and stops. Items added before that row stay in
		/// the list.
		/// </summary>
		protected virtual void Fill(SqlDataReader reader)
		{
			string stepName = "";
			FulfillmentChannel fulfillmentChannel = null;

			try
			{
				stepName = "Filling fulfillmentChannel objects.";
				while(reader.Read())
				{
					fulfillmentChannel = Factory.CurrentFactory.CreateFulfillmentChannel();
					
					/** set the values **/
					fulfillmentChannel.SetValues(reader);

					/** if the fulfillmentChannel wasn't load correctly, set an error message **/
					if(fulfillmentChannel.MessageNumber != 0)
					{
						this.messageNumber = 1000;
						this.messageText = fulfillmentChannel.MessageText;
						this.messageCode = fulfillmentChannel.MessageCode;
						this.messageParams = fulfillmentChannel.MessageParams;
						
						return;
					}

					/** if successful, add to the collection **/
					this.Add(fulfillmentChannel);
				}
			}

			/** catch all **/
			catch(VaultException vex)
			{
				vex.Handle(vex);
				throw(vex);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", stepName);
			}
			finally
			{
				fulfillmentChannel = null;
			}
		}

		/// <summary>
		/// Compares two particular instances of FulfillmentChannel
		/// according to the current sort options.
		/// </summary>
		public override int Compare(object x, object y)
		{
			string stepName = "";
			// Ties carry on to the next option. For example, with options CodeAsc then
			// DescriptionAsc, codes "A" and "A" compare to 0, so the descriptions decide the
			// order. With no options set, the result is 0 and every pair counts as equal.
			int compareResult = 0;
			
			try
			{
				stepName = "Looping through sort options";

				/** loop through all sort options to handle secondary sort **/
				foreach(SortOptions sortOption in this.sortOptions)
				{
					switch(sortOption)
					{
						case SortOptions.CodeAsc:
							// The reversed x and y on the Desc cases invert the order. A null Code
							// or Description on the left-hand item makes CompareTo throw, and that
							// exception is wrapped in the VaultException below.
							compareResult = ((FulfillmentChannel)x).Code.CompareTo(((FulfillmentChannel)y).Code);
							break;
						case SortOptions.CodeDesc:
							compareResult = ((FulfillmentChannel)y).Code.CompareTo(((FulfillmentChannel)x).Code);
							break;
						case SortOptions.DescriptionAsc:
							compareResult = ((FulfillmentChannel)x).Description.CompareTo(((FulfillmentChannel)y).Description);
							break;
						case SortOptions.DescriptionDesc:
							compareResult = ((FulfillmentChannel)y).Description.CompareTo(((FulfillmentChannel)x).Description);
							break;
					}

					/** short-circuit if not a match **/
					if(compareResult != 0)
						break;
				}

				/** return value **/
				return compareResult;
			}
			
			catch(Exception ex)
			{
				throw new VaultException(ex, "", stepName);
			}
		}
		#endregion
	}
}
