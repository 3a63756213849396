using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Administration
{
    /// <summary>
    /// A collection of administration bulletin objects.
    /// </summary>
    public class Bulletins : VaultCollectionBase, iVaultDataCollection
    {
        /// <summary>
        /// Parameter names the bulletin list procedures expect. The filter binds option values to
        /// these names in BuildFilterParameters.
        /// </summary>
        private const string VIEWDATEPARAM = "@ViewDate";
        private const string LASTVIEWDATEPARAM = "@LastViewDate";

        #region types
                
        /// <summary>
        /// An enumeration of possible filter settings for the collection.
        /// </summary>
        public new class FilterOptions : VaultCollectionBase.FilterOptions
        {
            /// <summary>
            /// Filtering by view date.
            /// </summary>
            public const int ViewDate = 1;

            /// <summary>
            /// Filtering by last view date.
            /// </summary>
            public const int LastViewDate = 2;

            /// <summary>
            /// Base option names plus the two date options below. It is shared by every Bulletins
            /// instance.
            /// </summary>
            private static Hashtable names;

            /// <summary>
            /// Static constructor to initialize the names hashtable.
            /// </summary>
            static FilterOptions()
            {
                // Adds to a clone, so the base class's table keeps only its own options.
                // Hashtable.Add throws on a duplicate key, so ViewDate and LastViewDate must not
                // reuse a value the base options already hold.
                names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
                names.Add(ViewDate, "ViewDate");
                names.Add(LastViewDate, "LastViewDate");
            }

            /// <summary>
            /// Read-only property. Returns the Hashtable object containing all the filter option names and values.
            /// </summary>
            public static Hashtable Names
            {
                get
                {
                    return names;
                }
            }

            /// <summary>
            /// Method to obtain the filter option name corresponding to the value provided.
            /// </summary>
            public static string GetName(int option)
            {
                // An unknown option yields an empty string rather than an exception.
                if (names.ContainsKey(option))
                {
                    return (string)names[option];
                }
                else
                {
                    return "";
                }

            }
        }

        /// <summary>
        /// An enumeration of possible sort options for the collection.
        /// </summary>
        public enum SortOptions
        {
            /// <summary>
            /// Ascending message sort.
            /// </summary>
            MessageAsc = 1,

            /// <summary>
            /// Descending message sort.
            /// </summary>
            MessageDesc = 2,

            /// <summary>
            /// Ascending create date sort.
            /// </summary>
            CreateDateAsc = 3,

            /// <summary>
            /// Descending create date sort.
            /// </summary>
            CreateDateDesc = 4,

            /// <summary>
            /// Ascending bulletin importance type code sort.
			/// </summary>
        	BulletinImportanceTypeCodeAsc = 5,

            /// <summary>
            /// Descending bulletin importance type code sort.
			/// </summary>
        	BulletinImportanceTypeCodeDesc = 6,

            /// <summary>
            /// Ascending start date sort.
			/// </summary>
        	StartDateAsc = 7,

            /// <summary>
            /// Descending start date sort.
			/// </summary>
        	StartDateDesc = 8,

            /// <summary>
            /// Ascending bulletin importance type rank sort.
			/// </summary>
        	BulletinImportanceTypeRankAsc = 9,

            /// <summary>
            /// Descending bulletin importance type rank sort.
			/// </summary>
        	BulletinImportanceTypeRankDesc = 10,
        }


        #endregion types

        #region fields

        /// <summary>
        /// Holds the filter being used for the collection.
        /// </summary>
        protected VaultFilter filter;

        /// <summary>
        /// Indicates if the collection has been fully loaded, as opposed to simply initialized and empty.
        /// </summary>
        protected bool loaded;
        
        #endregion fields        

        #region constructors

        /// <summary>
        /// Collection constructor, initializes a new empty collection.
        /// </summary>
        public Bulletins()
        {
            // Comes from the replaceable factory, so a substituted factory can supply its own
            // filter. It must be assigned before the two calls below, because both write into it.
            filter = Obvifen.PRIVAVEX.Vault.Core.Business.Administration.Factory.CurrentFactory
                .CreateBulletinsFilter();

            // Both steps are virtual, so a subclass can register extra options and procedures.
            // They run from this base constructor, so an override runs before any derived
            // constructor body.
            BuildFilterParameters();
            BuildFilterCombinations();
        }

        /// <summary>
        /// Constructor. Initializes a new instance of the collection, and will load the collection with all data.
        /// </summary>
        public Bulletins(bool loadItems)
        : this()
        {
            // With false, the collection stays empty and Loaded stays false.
            if (loadItems)
                Load();
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// Read-only property exposing the filter object being used for the collection.
        /// </summary>
        public virtual VaultFilter Filter
        {
            get
            {
                return filter;
            }
        }
        
        /// <summary>
        /// Read-only property. Indicates if the collection fully loaded, as opposed to simply initialized and empty.
        /// </summary>
        public virtual bool Loaded
        {
            get
            {
                return loaded;
            }
        }

		/// <summary>
		/// Read/write property to obtain or set the view date filter.
		/// </summary>
        [Obsolete("Use Filter property instead.")]
		public virtual DateTime ViewDateFilter
		{
			get
			{
				object x;

				// A missing entry reads as DateTime.MinValue. The setter treats MinValue as
				// removal, so MinValue always means "no view date filter".
				x = filter[FilterOptions.ViewDate];
				if (x == null)
					return DateTime.MinValue;
				else
					return (DateTime)x;
			}
			set
			{
				if (value == DateTime.MinValue)
				{
					filter.Remove(FilterOptions.ViewDate);
				}
				else
				{
					filter.Add(FilterOptions.ViewDate, value);
				}
			}
		}

		/// <summary>
		/// Read/write property to obtain or set the last view date filter.
		/// </summary>
        [Obsolete("Use Filter property instead.")]
		public virtual DateTime LastViewDateFilter
		{
			get
			{
				object x;

				x = filter[FilterOptions.LastViewDate];
				if (x == null)
					return DateTime.MinValue;
				else
					return (DateTime)x;
			}
			set
			{
				if (value == DateTime.MinValue)
				{
					filter.Remove(FilterOptions.LastViewDate);
				}
				else
				{
					filter.Add(FilterOptions.LastViewDate, value);
				}
			}
		}

        #endregion properties

        #region methods

		/// <summary>
		/// Initializes the filter with the parameters that may be passed to the stored procedures.
		/// </summary>
        protected virtual void BuildFilterParameters()
        {
            // DateTime parameters are passed with size 8.
            filter.Parameters.Add(FilterOptions.ViewDate, VIEWDATEPARAM, SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, 8);
            filter.Parameters.Add(FilterOptions.LastViewDate, LASTVIEWDATEPARAM, SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, 8);
        }

		/// <summary>
		/// Initializes the filter with all possible combinations of parameters that may be passed to the stored procedures.
		/// </summary>
        protected virtual void BuildFilterCombinations()
        {
            // Each combination maps the bitwise OR of the options set to a procedure. No options
            // (0) selects the full list.
            filter.Combinations.Add(SP_GETALLNAME, 0);
            // ViewDate | LastViewDate is 1 | 2 = 3, which selects the date range procedure.
            filter.Combinations.Add(SP_GETBYDATECRITERIANAME, FilterOptions.ViewDate | FilterOptions.LastViewDate);
        	// ViewDate alone (1) selects the single view date procedure.
        	filter.Combinations.Add(SP_GETBYVIEWDATENAME, FilterOptions.ViewDate );
        }

        /// <summary>
        /// The procedure names are virtual so subclasses can point the combinations at other
        /// procedures. They are read during construction, so overrides should return constants.
        /// </summary>
        protected virtual string SP_GETALLNAME { get { return "GetBulletinList"; }}

        protected virtual string SP_GETBYDATECRITERIANAME { get { return "GetBulletinListByDateCriteria"; } }

        protected virtual string SP_GETBYVIEWDATENAME { get { return "GetBulletinListByViewDate"; } }

		/// <summary>
		/// Loads the collection with all available data.
		/// </summary>
        [Obsolete("Clear filter and call Load() instead")]
		protected virtual void LoadAll()
		{
			string task = "";
			
			try
			{
				task = "Obsolete method called, delegating the call to Load()";
				// Clearing the filter makes Load pick the combination with no options. This also
				// changes the Filter that callers see.
				filter.Clear();
				this.Load();
			}
			catch (VaultException vaultEx)
			{
				vaultEx.Handle(vaultEx, "");
				throw vaultEx;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", task, true, false);
			}
		}

		/// <summary>
		/// Loads the collection for bulletins with a create date within the specified date ranges.
		/// </summary>
		/// <param name="viewDate">Start date of the search</param>
		/// <param name="lastViewDate">End date of the search</param>
        [Obsolete("Clear filter and call Load() instead")]
		protected virtual void LoadByDateCriteria(DateTime viewDate, DateTime lastViewDate)
		{
			string task = "";
			
			try
			{
				task = "Obsolete method called, delegating the call to Load()";
				// Options left from earlier calls would change which procedure is chosen, so they
				// are cleared before the new ones are set.
				filter.Clear();
				filter.Add(FilterOptions.ViewDate, viewDate);
				filter.Add(FilterOptions.LastViewDate, lastViewDate);
				this.Load();
			}
			catch (VaultException vaultEx)
			{
				vaultEx.Handle(vaultEx, "");
				throw vaultEx;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", task, true, false);
			}
		}

		/// <summary>
		/// Loads the collection for bulletins for the specified view date.
		/// </summary>
		/// <param name="viewDate">View date of the search</param>
		[Obsolete("Clear filter and call Load() instead")]
		protected virtual void LoadByViewDate(DateTime viewDate)
		{
			string task = "";

			try
			{
				task = "Obsolete method called, delegating the call to Load()";
				filter.Clear();
				filter.Add(FilterOptions.ViewDate, viewDate);
				this.Load();
			}
			catch (VaultException vaultEx)
			{
				vaultEx.Handle(vaultEx, "");
				throw vaultEx;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", task, true, false);
			}
		}

        /// <summary>
        /// Collection private method used by the Load methods.
        /// </summary>
        /// <param name="reader">Reader containig the data retrieved by the Load method.</param>
        protected virtual void Fill(SqlDataReader reader)
        {
            string task = "";
            Bulletin bulletin = null;

            try
            {
                task = "Filling bulletin objects.";
                // Each row becomes a bulletin built by the current factory, so a substituted
                // factory controls the item type.
                while (reader.Read())
                {
                    task = "Creating bulletin.";
                    bulletin = Factory.CurrentFactory.CreateBulletin();

                    task = "Setting values for new bulletin.";
                    bulletin.SetValues(reader);

		
					// A row carrying a message ends the fill. Its message is copied onto the
					// collection as number 1000. That row and any later rows are not added, and
					// rows read before it stay in the collection.
					if (bulletin.MessageNumber != 0)
					{
						this.messageNumber = 1000;
						this.messageText = bulletin.MessageText;
						this.messageCode = bulletin.MessageCode;
						this.messageParams = bulletin.MessageParams;

						return;
					}



                    task = "Adding bulletin to collection.";
                    this.Add(bulletin);
                }
            }
            catch (VaultException vaultEx)
            {
                vaultEx.Handle(vaultEx, "");
                throw vaultEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", task, true, false);
            }
            finally
            {
                bulletin = null;
            }

        }
        
        /// <summary>
        /// This method adds a Bulletin object to the collection
        /// </summary>
        /// <param name="bulletin">The bulletin object being added</param>
        /// <returns>List index</returns>
        public virtual int Add(Bulletin bulletin)
        {
            string task = "";
            try
            {
                task = "Adding Bulletin object to collection";
                // Returns the index the bulletin was stored at.
                return List.Add(bulletin);
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", task, true, false);
            }
        }

        /// <summary>
        /// This method loads the collection using the filter. If the filter has not been set up
        /// the collection will be loaded with all rows.
        /// </summary>
        public virtual void Load()
        {
            SqlAccessor conn = null;
            SqlDataReader reader = null;
            ArrayList parameters = null;
            string task = "";

            try
            {
                // State is reset before anything can fail. A load that ends early with a message,
                // or with an exception, leaves Loaded false and no items from an earlier load.
                loaded = false;
                
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                ((Hashtable)messageParams).Clear();

                Clear();

                task = "Creating object instance";
				
                parameters = new ArrayList();

                // The filter chooses the procedure from the options currently set and fills
                // parameters with their values.
                string procName = filter.GetProcedureParameters(ref parameters);

                // A message from the filter is reported as number 1000, and the database is not
                // queried.
                if (filter.MessageNumber != 0)
                {
					messageNumber = 1000;
					messageText = filter.MessageText;
					messageCode = filter.MessageCode;
					// This assigns the filter's own parameter object, not a copy.
					messageParams = filter.MessageParams;

                    return;
                }

                conn = new SqlAccessor(ConnectionStringKey);

                task = "Getting the data reader for the current filter.";
                // The returned reader stays open until the finally block below closes it.
                reader = (SqlDataReader)conn.RunSPReturnDataReader(procName, ref parameters);

                task = "Looping thru the DataReader object.";
                this.Fill(reader);
                
                // Fill stopped on a message row, so the collection is left not loaded.
                if (messageNumber != 0)
					return;

                task = "Checking the item count of the collection to determine if the collection is loaded.";
                // An empty result is not an error. It is reported as message 1010 and Loaded stays
                // false.
                if (List.Count == 0)
                {
					messageNumber = 1010;
					messageText = "No Bulletins matches the current selection.";
					messageCode = "Business.Administration.Bulletins.Load.BulletinsNotFound";
                }
                else
                {
                    loaded = true;
                }

            }
            catch (VaultException vaultEx)
            {
                vaultEx.Handle(vaultEx, "");
                throw vaultEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", task, true, false);
            }
            finally
            {
                // The reader is closed on every path, including after an exception.
                if (reader != null)
                {
                    reader.Close();
                }
                reader = null;
            }

        }
        
        /// <summary>
		/// Virtual Save method. Saves all new items, based off cached data.
        /// This method does not need to do anything more than throw a 
        /// <see cref="NotSupportedException">NotSupportedException</see>.
        /// </summary>
        public virtual void Save()
        {
            // The collection is read-only, so saving always throws.
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// Comparer method used by the Sort method.
        /// </summary>
        /// <param name="x">First Bulletin object to be compared.</param>
        /// <param name="y">Second Bulletin object to be compared.</param>
        /// <returns>
        /// 1  = x is greater than y
        /// 0  = x is equal to y
        /// -1 = x is less than y
        /// </returns>
        public override int Compare(object x, object y)
        {
            string task = "";
            int retVal = 0;

            try
            {
                task = "Looping through sort options";
                // Sort options apply in list order. The first nonzero comparison decides, and
                // later options only break ties. An empty list returns 0, so all items compare
                // equal. For example, with CreateDateDesc then MessageAsc, bulletins created at
                // the same time are ordered by message.
                foreach (SortOptions sortOption in sortOptions)
                {
                    // Each Desc case swaps x and y instead of negating. A value not handled here
                    // leaves retVal at 0, so that option is ignored.
                    switch (sortOption)
                    {
                        case SortOptions.MessageAsc:
                            retVal = ((Bulletin)x).Message.CompareTo(((Bulletin)y).Message);
                            break;
                        case SortOptions.MessageDesc:
                            retVal = ((Bulletin)y).Message.CompareTo(((Bulletin)x).Message);
                            break;
                        case SortOptions.CreateDateAsc:
                            retVal = ((Bulletin)x).CreatedDate.CompareTo(((Bulletin)y).CreatedDate);
                            break;
                        case SortOptions.CreateDateDesc:
                            retVal = ((Bulletin)y).CreatedDate.CompareTo(((Bulletin)x).CreatedDate);
                            break;
                        case SortOptions.BulletinImportanceTypeCodeAsc:
                            retVal = ((Bulletin)x).BulletinImportanceTypeCode.CompareTo(((Bulletin)y).BulletinImportanceTypeCode);
                            break;
                        case SortOptions.BulletinImportanceTypeCodeDesc:
                            retVal = ((Bulletin)y).BulletinImportanceTypeCode.CompareTo(((Bulletin)x).BulletinImportanceTypeCode);
                            break;
                        case SortOptions.StartDateAsc:
                            retVal = ((Bulletin)x).StartDate.CompareTo(((Bulletin)y).StartDate);
                            break;
                        case SortOptions.StartDateDesc:
                            retVal = ((Bulletin)y).StartDate.CompareTo(((Bulletin)x).StartDate);
                            break;
                        case SortOptions.BulletinImportanceTypeRankAsc:
                            retVal = ((Bulletin)x).BulletinImportanceTypeRank.CompareTo(((Bulletin)y).BulletinImportanceTypeRank);
                            break;
                        case SortOptions.BulletinImportanceTypeRankDesc:
                            retVal = ((Bulletin)y).BulletinImportanceTypeRank.CompareTo(((Bulletin)x).BulletinImportanceTypeRank);
                            break;
					}

                    if (retVal != 0)
                        break;
                }

                return retVal;
            }
            catch (Exception ex)
            {
                // Cast failures and comparison errors are wrapped with the current task text.
                throw new VaultException(ex, "", task, true, false);
            }         
        }
        
        #endregion methods
    }
}
