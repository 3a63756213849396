using System;
using System.Data.SqlClient;
using System.Collections;
using System.Xml;
using System.Web;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.Vault.Toolkit.Enumerations;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
    /// <summary>
	/// A collection of Reward objects
	/// </summary>
	public class Rewards : VaultCollectionBase
	{
		#region Constants
		// parameter names for stored procedures
		private const string ACCOUNTIDPARAM = "@AccountID";			
		private const string CATEGORYIDPARAM = "@CategoryID";		
		private const string MINPOINTLEVELPARAM = "@MinPoints";	
		private const string MAXPOINTLEVELPARAM = "@MaxPoints";	
		private const string KEYWORDSPARAM = "@Keywords";	
		private const string OHSFLAGPARAM = "@OnHandStatusFl";
		private const string CUSTOMERWEBREWARDSPARAM = "@IncludeCustomerWebRewards";
		private const string SERVICECENTERREWARDSPARAM = "@IncludeServiceCenterRewards";
		private const string USERNAMEPARAM = "@UserName";
		private const string OHSCODEPARAM = "@OnHandStatusCode";	
		private const string SEGMENTVALUEIDPARAM = "@SegmentValueID";
		private const string PRODUCTCDPARAM = "@ProductCd ";	//intentional trailing space
		private const string SEGMENTVALUECODEPARAM = "@SegmentValueCode ";	//intentional trailing space
		private const string PROGRAMURNPARAM = "@ProgramUrn ";	//intentional trailing space
		private const string ROLEIDPARAM = "@RoleID";
		private const string REWARDTYPEPARAM = "@RewardType";



		#endregion

		#region Enumerations
		/// <summary>
		/// Options that the business user may set to dictate how the collection is sorted
		/// </summary>
		public enum SortOptions
		{
			/// <summary>
			/// Sort by points, low to high
			/// </summary>
			PointsAsc = 1,
			/// <summary>
			/// Sort by points, high to low
			/// </summary>
			PointsDesc = 2,
			/// <summary>
			/// Sort by Name, A-Z
			/// </summary>
			NameAsc = 3,
			/// <summary>
			/// Sort by Name, Z-A
			/// </summary>
			NameDesc = 4,
			/// <summary>
			/// Sort by Product Code, A-Z
			/// </summary>
			ProductCodeAsc = 5,
			/// <summary>
			/// Sort by Product Code, Z-A
			/// </summary>
			ProductCodeDesc = 6
		}

		/// <summary>
		/// Filter setting for Rewards, use the constant members of this class as Keys 
		/// in the Filter property, e.g., Filter[Rewards.FilterOptions.AccountId].
		/// </summary>
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
			/// <summary>AccountId</summary>
			public const int AccountId = 1;
			/// <summary>CategoryId</summary>
			public const int CategoryId = 2;
			/// <summary>MinPointLevel</summary>
			public const int MinPointLevel = 4;
			/// <summary>MaxPointLevel</summary>
			public const int MaxPointLevel = 8;
			/// <summary>Keywords</summary>
			public const int Keywords = 16;
			/// <summary>IncludeOutOfStock</summary>
			public const int IncludeOutOfStock = 32;
			/// <summary>ForCustomerWeb</summary>
			public const int ForCustomerWeb = 64;
			/// <summary>ForServiceCenter</summary>
			public const int ForServiceCenter = 128;
			/// <summary>Segment Value Id</summary>
			public const int SegmentValueId = 256;
			/// <summary>User Name</summary>
			public const int UserName = 512;
			/// <summary>Role Id</summary>
			public const int RoleId = 1024;
			/// <summary>OnHandStatusCode</summary>
			public const int OnHandStatusCode = 2048;
			/// <summary>Product Code</summary>
			public const int ProductCode = 4096;
			/// <summary>Segment Value Code</summary>
			public const int SegmentValueCode = 8192;
			/// <summary>Program Urn</summary>
			public const int ProgramUrn = 16384;
			/// <summary>RewardType</summary>
			public const int RewardType = 32768;
			/// <summary>Combination of options used when loading by account</summary>
			public const int LoadByAccount = 255;
			/// <summary>Combination of options used when loading by segment value code</summary>
			public const int LoadBySegmentValueCode = 24830;

			private static Hashtable names;

			static FilterOptions()
			{
				// The base table is cloned so the entries added below leave the base class's table
				// unchanged. Hashtable.Add throws on a key already present, so an option value
				// that collides with one in the base table makes the type initializer fail and the
				// class unusable.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();

				names.Add(FilterOptions.AccountId, "AccountId");
				names.Add(FilterOptions.CategoryId, "CategoryId");
				names.Add(FilterOptions.MinPointLevel, "MinPointLevel");
				names.Add(FilterOptions.MaxPointLevel, "MaxPointLevel");
				names.Add(FilterOptions.Keywords, "Keywords");
				names.Add(FilterOptions.IncludeOutOfStock, "IncludeOutOfStock");
				names.Add(FilterOptions.ForCustomerWeb, "ForCustomerWeb");
				names.Add(FilterOptions.ForServiceCenter, "ForServiceCenter");
				names.Add(FilterOptions.SegmentValueId, "SegmentValueId");
				names.Add(FilterOptions.UserName, "UserName");
				names.Add(FilterOptions.RoleId, "RoleId");
				names.Add(FilterOptions.OnHandStatusCode, "OnHandStatusCode");
				names.Add(FilterOptions.ProgramUrn, "ProgramUrn");
			}

			/// <summary>
			/// Get the list of options and associated names
			/// </summary>
			public static Hashtable Names
			{
				get 
				{ 
					return names; 
				}
			}

			/// <summary>
			/// Get the name of an option
			/// </summary>
			/// <param name="option">The value to translate into a string for display purposes.</param>
			/// <returns>The string represenation of an option</returns>
			public static string GetName(int option)
			{
				// Options never entered in the table, among them ProductCode, SegmentValueCode and
				// RewardType, give an empty string.
				if(names.ContainsKey(option))
				{
					return (string)names[option];
				}
				else
				{
					return "";
				}
			}
		}
		#endregion

		#region Filter Comination Attributes


		/// <summary>
		/// * Determines which stored procedure name is SQL procedure will invoke
		/// </summary>
		protected virtual string SP_GETALLNAME
		{
			get{ return "GetAwardListAll";	}
		}

		/// <summary>
		/// * Determines which stored procedure name is SQL procedure will invoke
		/// </summary>
		protected virtual string SP_GETBYACCOUNTNAME
		{
			get{ return "GetAwardListByAccount";}
		}

		/// <summary>
		/// * Determines which stored procedure name is SQL procedure will invoke
		/// </summary>
		protected virtual string SP_GETBYACCOUNTANDUSERNAME
		{
			get{ return "GetAwardListByAccountAndUserName";}
		}

		/// <summary>
		/// * Determines which stored procedure name is SQL procedure will invoke
		/// </summary>
		protected virtual string SP_GETBYREWARDCATEGORY
		{
			get{ return "GetAwardListByAwardCategory";}
		}

		/// <summary>
		/// * Determines which stored procedure name is SQL procedure will invoke
		/// </summary>
		protected virtual string SP_GETBYONHANDSTATUS
		{
			get{ return "GetAwardListByOnHandStatus"; }
		}

		/// <summary>
		/// * Determines which stored procedure name is SQL procedure will invoke
		/// </summary>
		protected virtual string SP_GETBYSEGMENTVALUE
		{
			get{ return "GetAwardListBySegmentValue"; }
		}

		/// <summary>
		/// * Determines which stored procedure name is SQL procedure will invoke
		/// </summary>
		protected virtual string SP_GETBYROLE
		{
			get{ return "GetAwardListByRole"; }
		}

		/// <summary>
		/// * Determines which stored procedure name is SQL procedure will invoke
		/// </summary>
		protected virtual string SP_GETBYSEGMENTVALUEANDUSERNAME
		{
			get{ return "GetAwardListBySegmentValueAndUserName"; }
		}

		/// <summary>
		/// * Determines which stored procedure name is SQL procedure will invoke
		/// </summary>
		protected virtual string SP_GETBYPRODUCTCD
		{
			get{ return "GetAwardListByProductCd"; }
		}

		/// <summary>
		/// * Determines which stored procedure name is SQL procedure will invoke
		/// </summary>
		protected virtual string SP_GETBYSEGMENTVALUECODE
		{
			get{ return "GetAwardListBySegmentValueCode"; }
		}

		/// <summary>
		/// * Determines which stored procedure name is SQL procedure will invoke
		/// </summary>
		protected virtual string SP_GETBYSEGMENTVALUEANDPRODUCTCODE
		{
			get{ return "GetAwardListBySegmentValueAndProductCd"; }
		}

        /// <summary>
        /// * Determines which stored procedure name is SQL procedure will invoke
        /// </summary>
        protected virtual string SP_GETBYSEGMENTVALUEANDREWARDTYPE
        {
            get { return "GetAwardListBySegmentValueAndRewardType"; }
        }

		#endregion
		#region Private Members - additional

		/// <summary>
		/// Stays null until a menu load finds a row.
		/// </summary>
		private XmlDocument Menu = null;
        #endregion
        #region Public Properties
        /// <summary>
		/// Gets the VaultFilter object for the collection.  The VaultFilter object governs which properties will be used to retrieve data from 
		/// the database.  Set the VaultFilter, then call one of the Load() methods
		/// </summary>
		public virtual VaultFilter Filter 
		{
			get
			{
				return filter;
			}
		}

		/// <summary>
		/// Shortcut convenience property, gets and sets Account filter in the Filter object.  
		/// Get returns 0 if the filter is not included.
		/// Set of 0 excludes the filter from the Filter object.
		/// </summary>
		public virtual int AccountIdFilter
		{
			get
			{
				// The filter indexer gives null for an absent option. A stored value of another
				// type makes the int cast throw.
				object retVal = filter[(int)FilterOptions.AccountId];

				if(retVal == null)
					return 0;
				else
					return (int)retVal;
			}
			set
			{
				// Setting 0 removes the option, so 0 cannot be used as an account filter value.
				// The category, segment and role setters follow the same rule.
				if(value == 0)
				{
					filter.Remove(FilterOptions.AccountId);
				}
				else
				{
					filter.Add(FilterOptions.AccountId, value);
				}
			}
		}

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		public virtual string FulfillmentChannelCodeFilter
		{
			get
			{
				// A blank value means no channel restriction. Only LoadExtendedCriteria applies
				// it; a null value makes that matching throw.
				return fulfillmentChannelCode;
			}
			set
			{
				fulfillmentChannelCode = value;
			}
		}


        /// <summary>
        /// Shortcut convenience property, gets and sets RewardCategory filter in the Filter object.  
        /// Get returns 0 if the filter is not included.
        /// Set of 0 excludes the filter from the Filter object.
        /// </summary>
        public virtual int CategoryIdFilter
        {
            get
            {
                object retVal = filter[(int)FilterOptions.CategoryId];

                if (retVal == null)
                    return 0;
                else
                    return (int)retVal;
            }
            set
            {
                if (value == 0)
                {
                    filter.Remove(FilterOptions.CategoryId);
                }
                else
                {
                    filter.Add(FilterOptions.CategoryId, value);
                }
            }
        }

		/// <summary>
		/// Shortcut convenience property, gets and sets SegmentValue filter in the Filter object.  
		/// Get returns 0 if the filter is not included.
		/// Set of 0 excludes the filter from the Filter object.
		/// </summary>
		public virtual int SegmentValueIdFilter
		{
			get
			{
				object retVal = filter[(int)FilterOptions.SegmentValueId];

				if(retVal == null)
					return 0;
				else
					return (int)retVal;
			}
			set
			{
				if(value == 0)
				{
					filter.Remove(FilterOptions.SegmentValueId);
				}
				else
				{
					filter.Add(FilterOptions.SegmentValueId, value);
				}
			}
		}

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		public virtual int RewardTypeIdFilter
		{
			get
			{
				// 0 means any type. Only LoadExtendedCriteria applies it.
				return rewardTypeId;
			}
			set
			{
				rewardTypeId = value;
			}
		}

		/// <summary>
		/// Shortcut convenience property, gets and sets Role filter in the Filter object.  
		/// Get returns 0 if the filter is not included.
		/// Set of 0 excludes the filter from the Filter object.
		/// </summary>
		public virtual int RoleIdFilter
		{
			get
			{
				object retVal = filter[(int)FilterOptions.RoleId];

				if(retVal == null)
					return 0;
				else
					return (int)retVal;
			}
			set
			{
				if(value == 0)
				{
					filter.Remove(FilterOptions.RoleId);
				}
				else
				{
					filter.Add(FilterOptions.RoleId, value);
				}
			}
		}

		/// <summary>
		/// Shortcut convenience property, gets and sets Keywords filter in the Filter object.
		/// Get returns empty string if the field is not included in the filter.
		/// Set of empty string excludes the field from the Filter object.
		/// </summary>
		public virtual string Keywords
		{
			get
			{
				object retVal = filter[(int)FilterOptions.Keywords];

				if(retVal == null)
					return "";
				else
					return (string)retVal;
			}
			set
			{
				// Only the empty string removes the option; any other value, null included, is
				// stored.
				if(value == String.Empty)
				{
					filter.Remove(FilterOptions.Keywords);
				}
				else
				{
					filter.Add(FilterOptions.Keywords, value);
				}
			}
		}


		/// <summary>
		/// Shortcut convenience property, gets and sets the UserName filter in the Filter object.
		/// Get returns empty string if the field is not included in the filter.
		/// Set of empty string excludes the field from the Filter object.
		/// </summary>
		public virtual string UserNameFilter
		{
			get
			{
				object retVal = filter[(int)FilterOptions.UserName];

				if(retVal == null)
					return "";
				else
					return (string)retVal;
			}
			set
			{
				if(value == String.Empty)
				{
					filter.Remove(FilterOptions.UserName);
				}
				else
				{
					filter.Add(FilterOptions.UserName, value);
				}
			}
		}

		/// <summary>
		/// Shortcut convenience property, gets and sets MinPointLevel filter in the Filter object.  
		/// Get returns 0 if the filter is not included.
		/// Set of 0 excludes the filter from the Filter object.
		/// </summary>
		public virtual int MinPointLevelFilter
		{
			get
			{
				object retVal = filter[(int)FilterOptions.MinPointLevel];

				if(retVal == null)
					return 0;
				else
					return (int)retVal;
			}
			set
			{
				if(value == 0)
				{
					filter.Remove(FilterOptions.MinPointLevel);
				}
				else
				{
					filter.Add(FilterOptions.MinPointLevel, value);
				}
			}
		}

		/// <summary>
		/// Shortcut convenience property, gets and sets MaxPointLevel filter in the Filter object.  
		/// Get returns -1 if the filter is not included.
		/// Set of 0 excludes the filter from the Filter object.
		/// </summary>
		public virtual int MaxPointLevelFilter
		{
			get
			{
				object retVal = filter[(int)FilterOptions.MaxPointLevel];

				// Returns -1 when absent, while the setter treats 0 as remove and the matching
				// code treats absent as 0.
				if(retVal == null)
					return -1;
				else
					return (int)retVal;
			}
			set
			{
				if(value == 0)
				{
					filter.Remove(FilterOptions.MaxPointLevel);
				}
				else
				{
					filter.Add(FilterOptions.MaxPointLevel, value);
				}
			}
		}

		/// <summary>
		/// Shortcut convenience property, gets and sets IncludeOutOfStock filter in the Filter object.  
		/// Get returns false if the filter is not included.
		/// </summary>
		public virtual bool IncludeOutOfStockFilter
		{
			get
			{
				object retVal = filter[(int)FilterOptions.IncludeOutOfStock];

				if(retVal == null)
					return false;
				else
					return (bool)retVal;
			}
			set
			{
				// The option is stored for false as well as for true. This setter never removes
				// it, so once set it stays in the filter and in its option mask.
				filter.Add(FilterOptions.IncludeOutOfStock, value);
			}
		}

		/// <summary>
		/// Shortcut convenience property, gets and sets ForCustomerWeb filter in the Filter object.  
		/// Get returns false if the filter is not included.
		/// </summary>
		public virtual bool ForCustomerWebFilter
		{
			get
			{
				object retVal = filter[(int)FilterOptions.ForCustomerWeb];

				if(retVal == null)
					return false;
				else
					return (bool)retVal;
			}
			set
			{
				// As with IncludeOutOfStock, false is stored and never removes the option.
				filter.Add(FilterOptions.ForCustomerWeb, value);
			}
		}

		/// <summary>
		/// Shortcut convenience property, gets and sets ForServiceCenter filter in the Filter object.  
		/// Get returns false if the filter is not included.
		/// </summary>
		public virtual bool ForServiceCenterFilter
		{
			get
			{
				object retVal = filter[(int)FilterOptions.ForServiceCenter];

				if(retVal == null)
					return false;
				else
					return (bool)retVal;
			}
			set
			{
				// As with IncludeOutOfStock, false is stored and never removes the option.
				filter.Add(FilterOptions.ForServiceCenter, value);
			}
		}

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		public virtual string ShippingMethodCodeFilter
		{
			get
			{
				// A blank value means no restriction. Only LoadExtendedCriteria applies it.
				return shippingMethodCode;
			}
			set
			{
				shippingMethodCode = value;
			}
		}

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		public virtual string RushShippingMethodCodeFilter
		{
			get
			{
				return rushShippingMethodCode;
			}
			set
			{
				rushShippingMethodCode = value;
			}
		}


		/// <summary>
		/// Shortcut convenience property, gets and sets the OnHandStatusCode filter in the Filter object.
		/// Get returns empty string if the field is not included in the filter.
		/// Set of empty string excludes the field from the Filter object.
		/// </summary>
		public virtual string OnHandStatusCodeFilter
		{
			get
			{
				object retVal = filter[(int)FilterOptions.OnHandStatusCode];

				if(retVal == null)
					return "";
				else
					return (string)retVal;
			}
			set
			{
				if(value == String.Empty)
				{
					filter.Remove(FilterOptions.OnHandStatusCode);
				}
				else
				{
					filter.Add(FilterOptions.OnHandStatusCode, value);
				}
			}
		}

		/// <summary>
		/// Shortcut convenience property, gets and sets ProductCode filter in the Filter object.
		/// Get returns empty string if the field is not included in the filter.
		/// Set of empty string excludes the field from the Filter object.
		/// </summary>
		public virtual string ProductCodeFilter
		{
			get
			{
				object retVal = filter[(int)FilterOptions.ProductCode];

				if(retVal == null)
					return "";
				else
					return (string)retVal;
			}
			set
			{
				if(value == String.Empty)
				{
					filter.Remove(FilterOptions.ProductCode);
				}
				else
				{
					filter.Add(FilterOptions.ProductCode, value);
				}
			}
		}

		/// <summary>
		/// Shortcut convenience property, gets and sets SegmentValue filter in the Filter object.
		/// Get returns empty string if the field is not included in the filter.
		/// Set of empty string excludes the field from the Filter object.
		/// </summary>
		public virtual string SegmentValueFilter
		{
			get
			{
				object retVal = filter[(int)FilterOptions.SegmentValueCode];

				if(retVal == null)
					return "";
				else
					return (string)retVal;
			}
			set
			{
				if(value == String.Empty)
				{
					filter.Remove(FilterOptions.SegmentValueCode);
				}
				else
				{
					filter.Add(FilterOptions.SegmentValueCode, value);
				}
			}
		}


		/// <summary>
		/// Gets if the collection is loaded and there are items in it.
		/// </summary>
		public virtual bool Loaded
		{
			get
			{
				// True only after a load that returned at least one reward.
				return loaded;
			}
		}

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		public virtual DateTime StartDateFilter
		{
			get
			{
				// MinValue means no filter. Only LoadExtendedCriteria applies it, as an equality
				// on the day.
				return startDateFilter;
			}
			set
			{
				startDateFilter = value;
			}
		}

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		public virtual DateTime EndDateFilter
		{
			get
			{
				return endDateFilter;
			}
			set
			{
				endDateFilter = value;
			}
		}

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		public virtual BooleanStates CustomerWebDisplay
		{
			get
			{
				// Empty means no restriction. Only LoadExtendedCriteria applies this and the other
				// BooleanStates filters.
				return customerWebDisplay;
			}
			set
			{
				customerWebDisplay = value;
			}
		}

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		public virtual BooleanStates CustomerWebRedeemable
		{
			get
			{
				return customerWebRedeemable;
			}
			set
			{
				customerWebRedeemable = value;
			}
		}

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		public virtual BooleanStates ContactCenterDisplay
		{
			get
			{
				return serviceCenterDisplay;
			}
			set
			{
				serviceCenterDisplay = value;
			}
		}

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		public virtual BooleanStates ContactCenterRedeemable
		{
			get
			{
				return serviceCenterRedeemable;
			}
			set
			{
				serviceCenterRedeemable = value;
			}
		}

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		public virtual BooleanStates IvrDisplay
		{
			get
			{
				return ivrDisplay;
			}
			set
			{
				ivrDisplay = value;
			}
		}

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		public virtual BooleanStates IvrRedeemable
		{
			get
			{
				return ivrRedeemable;
			}
			set
			{
				ivrRedeemable = value;
			}
		}

        #endregion
        #region Public Methods

        /// <summary>
		/// Indexer, returns the Reward item at the specified index.
		/// </summary>
		public Reward this[int index]
		{
			get
			{
				// The index must lie from 0 to Count - 1; otherwise the list throws
				// ArgumentOutOfRangeException.
				return (Reward) List[index];
			}
		}

		#endregion
	


		#region Private Methods

        /// <summary>
        /// Loads the Rewards menu (for product category filtering)
        /// </summary>
        private void LoadRewardsMenu()
        {
            LoadRewardsMenu("Parent", "Anonymous");
        }

        /// <summary>
        /// Determine if the menu has already been loaded without reloading it
        /// </summary>
        /// <returns>The menu XML document</returns>
        public XmlDocument GetRewardsMenu()
        {
            // The menu is cached per instance. Once loaded, later calls return it whatever segment
            // is asked for. Load rebuilds it regardless of this flag.
            if (!this.MenuLoaded)
            {
                LoadRewardsMenu();
            }
            return this.Menu;
        }

        /// <summary>
        /// Determine if the menu has already been loaded without reloading it
        /// </summary>
        /// <param name="productSegment">The segment of the program to find the menu for</param>
        /// <returns>The menu XML document</returns>
        public XmlDocument GetRewardsMenu(string productSegment)
        {
            // When the menu is already loaded, productSegment is ignored and the cached menu is
            // returned.
            if (!this.MenuLoaded)
            {
                LoadRewardsMenu("Parent", productSegment);
            }
            return this.Menu;
        }

        /// <summary>
        /// Determine if the menu has already been loaded without reloading it for the specified node
        /// </summary>
        /// <param name="parentNode">The node under which to return a menu</param>
        /// <param name="productSegment">The segment of the program to find the menu for</param>
        /// <returns>The menu XML document element</returns>
        public XmlDocument GetRewardsMenu(string parentNode, string productSegment)
        {
            if (!this.MenuLoaded)
            {
                LoadRewardsMenu(parentNode, productSegment);
            }

            XmlDocument menu = new XmlDocument();
            // parentNode is placed inside a double-quoted XPath literal, so it must not contain a
            // double quote. If no Item has that CategoryID, SelectSingleNode returns null and
            // OuterXml throws NullReferenceException. The node is copied into a new document, so
            // callers can change it without touching the cached menu.
            menu.LoadXml(this.Menu.SelectSingleNode("//Item[@CategoryID = \"" + parentNode + "\"]").OuterXml);
            return (menu);
        }

        /// <summary>
		/// * Loads the Rewards menu (for product category filtering)
		/// </summary>
		private void LoadRewardsMenu(string parentNode, string segmentValueCode)
		{
			SqlAccessor da = null;
			ArrayList parms = null;

			try
			{
				da = new SqlAccessor(this.ConnectionStringKey);

				ArrayList sqlparams = new ArrayList();
				sqlparams.Add(new SqlAccessor.Parameter("@CategoryName", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, parentNode, 255));
				parms = sqlparams;
				parms.Add(new SqlAccessor.Parameter("@SegmentValueCode", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, segmentValueCode, 255));
				// This needs a current HTTP context whose session holds "CurrentProgramUrn". If
				// the key is absent, ToString on null throws NullReferenceException, which this
				// method does not catch.
				string programUrn = HttpContext.Current.Session.Contents["CurrentProgramUrn"].ToString();
				parms.Add(new SqlAccessor.Parameter("@ProgramUrn", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, programUrn, 255));

				// The using block disposes the reader even when LoadXml throws.
				using ( SqlDataReader reader = da.RunSPReturnDataReader("loyaltyhq.GetMenuStructure", ref parms ) )
				{
					if(reader.Read())
					{
						this.Menu = new XmlDocument();
						// LoadXml throws XmlException when the column is not well-formed XML; this
						// method does not catch it.
						this.Menu.LoadXml( SqlAccessor.GetStringValue(reader, "Menu"));
					}
				}

				// MenuLoaded is set even when the procedure returned no row. Menu then keeps its
				// earlier value, which is null on the first call, and the GetRewardsMenu overloads
				// return it without retrying.
				this.MenuLoaded = true;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
		}

        #endregion


		#region Public Methods

		/// <summary>
		/// Add a reward to the collection
		/// </summary>
		/// <param name="reward">The reward to add.</param>
		/// <returns>The index of the added reward in the collection</returns>
		public virtual int Add(Reward reward)
		{
			string errorContext = "";

			try
			{
				errorContext = "Adding Reward to collection";
				// Any error from the list is wrapped in a VaultException.
				return List.Add(reward);
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		/// <summary>
		/// Does the passed rewardId already exist in the collection
		/// </summary>
		/// <param name="rewardId">The RewardId to test for</param>
		/// <returns>Whether or not the RewardId exists in the collection</returns>
		public virtual bool ExistsInCollection(int rewardId)
		{
			string errorContext = "";

			try
			{
				errorContext = "Adding Reward to collection";

				// A linear scan by RewardId. LoadExtendedCriteria calls this once per row for each
				// sub-collection it uses.
				foreach(Reward r in this.InnerList)
					if(r.RewardId == rewardId)
						return true;
								
				return false;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}


		/// <summary>
		/// Loads the collection from the database using the values defined in the current Filter.  
		/// All conditions are matched using AND conditions.
		/// </summary>
		public virtual void Load()
		{
			string errorContext = "";
			SqlAccessor sa = null;
			ArrayList parms = null;
			SqlDataReader reader = null;

			try
			{
				//reset the collection
				this.loaded = false;
				// The reset comes first so that an early return or an exception below never leaves
				// rows or messages from a previous load.
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();
				this.Clear();

				errorContext = "Creating object instance";
				
				//create the resultset from the filtered combination
				parms = new ArrayList();
				// The filter picks the procedure from the options that are set and fills parms
				// with their parameters. A problem there is reported through Filter.MessageNumber,
				// not by an exception.
				string sp_name = filter.GetProcedureParameters(ref parms);

				if (Filter.MessageNumber != 0)
				{
					// 1000 marks a failure to build the procedure call. The collection stays empty
					// and loaded stays false.
					this.messageNumber = 1000;		// error retrieving procedure parameters
					this.messageText = Filter.MessageText;
					this.messageCode = Filter.MessageCode;
					this.messageParams = Filter.MessageParams;

					return;
				}

				string segmentValueCode = null;
				foreach (SqlAccessor.Parameter param in parms)
				{
					// Parameter names from the filter can carry a trailing space, as
					// "@SegmentValueCode " does, so the name is trimmed before comparing. Without
					// Trim the segment code is never found, and null goes to the menu query.
					if (param.Name.Trim() == "@SegmentValueCode")
					{
						segmentValueCode = param.Value.ToString();
						break;
					}
				}
			
				// The menu is rebuilt on every Load, before any reward is read. It uses the
				// segment code from the chosen procedure's parameters, or null when there is none.
				// The menu reads the program from the session, so Load needs an HTTP request with
				// session state, and a failure here stops the load before the reward query runs.
				this.LoadRewardsMenu("Parent", segmentValueCode);
				sa = new SqlAccessor(this.ConnectionStringKey);	
		
				errorContext = "Getting the data reader for the current filter.";

				reader = sa.RunSPReturnDataReader(sp_name, ref parms);

				//read the values into the collection
				errorContext = "Fill the collection from the reader.";
				this.Fill(reader);

				// Fill stops at the first row whose values cannot be set and reports 1000. Rows
				// read before it stay in the collection, but loaded stays false.
				if (this.messageNumber != 0)
				{
					return;
				}

				errorContext = "Checking the item count of the collection to determine if the collection is loaded.";
				if(this.List.Count == 0)
				{
					// 1010 is a message, not an exception: an empty result returns normally with
					// loaded false.
					this.messageNumber = 1010;
					this.messageText = "No rewards match the current selection.";
					this.messageCode = "Business.Commerce.Catalog.Rewards.Load.RewardsNotFound";
				}
				else
				{
					this.loaded = true;
				}
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
			finally
			{
				//remove our local references to these Connection objects
				if (reader != null)
				{
					// Closing in finally releases the reader on every path, including the early
					// return after Fill.
					reader.Close();
				}

				reader = null;
			}
		}

		/// <summary>
		/// Loads the collection from the database using the values defined in the current Filter.
		/// Perform an additive search, taking all possible criteria and performing
		/// the appropriate combined searches using client-side filtering. Use this
		/// method when more than 1 of the specific loader parameters is defined in the filter.
		/// </summary>
		public virtual void LoadExtendedCriteria()
		{
			string errorContext = "";
			SqlAccessor sa = null;
			ArrayList parms = null;
			SqlDataReader reader = null;
			Reward reward = null;

			// search for segment values
			bool useSegmentValues = false;
			Rewards segmentValueRewards = null;

			// search for category values
			bool useCategories = false;
			Rewards categoryRewards = null;

			// search for role values
			bool useRoles = false;
			Rewards roleRewards = null;

			// search for on hand status values
			bool useOnHandStatus = false;
			Rewards onHandStatusRewards = null;


			try 
			{
				// Each of SegmentValueId, CategoryId, RoleId and OnHandStatusCode that is set
				// loads its own collection through Load with that one option, and each of those
				// loads rebuilds its own menu. A sub-collection that finds nothing does not throw.
				// It stays empty and then rejects every reward. AccountId, UserName, ProductCode
				// and the stock and channel flags in the filter play no part in this method.
				sa = new SqlAccessor(this.ConnectionStringKey);
				
				parms = new ArrayList();

				// gather the additional criteria we need for each set of rewards
				if(filter.IsSet((int)FilterOptions.SegmentValueId))
				{
					useSegmentValues = true;
				
					segmentValueRewards = Factory.CurrentFactory.CreateRewards();
					segmentValueRewards.Filter.Add(FilterOptions.SegmentValueId, filter[(int)FilterOptions.SegmentValueId]);

					segmentValueRewards.Load();
				}

				if(filter.IsSet((int)FilterOptions.CategoryId))
				{
					useCategories = true;
					
					categoryRewards = Factory.CurrentFactory.CreateRewards();
					categoryRewards.Filter.Add(FilterOptions.CategoryId, filter[(int)FilterOptions.CategoryId]);

					categoryRewards.Load();
				}

				if(filter.IsSet((int)FilterOptions.RoleId))
				{
					useRoles = true;

					roleRewards = Factory.CurrentFactory.CreateRewards();
					roleRewards.Filter.Add(FilterOptions.RoleId, filter[(int)FilterOptions.RoleId]);

					roleRewards.Load();
				}

				if(filter.IsSet((int)FilterOptions.OnHandStatusCode))
				{
					useOnHandStatus = true;

					onHandStatusRewards = Factory.CurrentFactory.CreateRewards();
					onHandStatusRewards.Filter.Add(FilterOptions.OnHandStatusCode, filter[(int)FilterOptions.OnHandStatusCode]);

					onHandStatusRewards.Load();
				}

				// now load up the base set of rewards
                reader = sa.RunSPReturnDataReader(SP_GETALLNAME, ref parms);

				// The base set comes from the all-rewards procedure with no parameters. A row is
				// kept only if it passes the in-memory criteria and appears in every
				// sub-collection loaded above, so the result is the intersection of all set
				// criteria.
				while(reader.Read())
				{
					reward = Factory.CurrentFactory.CreateReward();
					reward.SetValues(reader);

					if(!this.MatchesCriteria(reward))
					{
						continue;
					}		
					
					// if we've decided to use segment value and the current reward does not match the collection,
					// skip it
					if(useSegmentValues && !segmentValueRewards.ExistsInCollection(reward.RewardId))
					{
						continue;
					}

					// if we've decided to use categories and the current reward does not match the collection,
					// skip it
					if(useCategories && !categoryRewards.ExistsInCollection(reward.RewardId))
					{
						continue;
					}

					// if we've decided to use roles and the current reward does not match the collection,
					// skip it
					if(useRoles && !roleRewards.ExistsInCollection(reward.RewardId))
					{
						continue;
					}

					// if we've decided to use on hand status and the current reward does not match the collection,
					// skip it
					if(useOnHandStatus && !onHandStatusRewards.ExistsInCollection(reward.RewardId))
					{
						continue;
					}

					// see if we already have the reward (avoid duplicates)
					if(!this.ExistsInCollection(reward.RewardId))
						this.Add(reward);		
					else
						reward = null;
				}


				// The collection is not cleared before this load. Rewards from an earlier load
				// remain, and only RewardIds not yet present are added.
				if(this.Count > 0)
				{
					this.loaded = true;
					this.messageNumber = 0;
				}
				else
				{
					this.messageNumber = 1010;
					this.messageText = "No rewards match the current selection.";
					this.messageCode = "Business.Commerce.Catalog.Rewards.LoadExtendedCriteria.RewardsNotFound";

					this.loaded = false;
				}
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
			finally
			{
				reward = null;
				parms = null;
				sa = null;

				if(reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

        /// <summary>
        /// Gets the list of Reward Categories for the specified account
        /// </summary>
        /// <param name="accountId">The ID of the account to load Reward Categories for</param>
        /// <returns>The loaded collection</returns>
        public virtual RewardCategories GetCategoryList(int accountId)
        {
            string errorContext = "";
            RewardCategories rewardCategories = null;

            try
            {
                
                // The result depends only on accountId; the rewards held in this collection are
                // not consulted.
                errorContext = "Loading Reward Categories";
                rewardCategories = Factory.CurrentFactory.CreateRewardCategories(accountId);
                return rewardCategories;
            }
            catch (VaultException ve)
            {
                ve.Handle(ve, "");
                throw ve;
            }
            catch (Exception exc)
            {
                throw new VaultException(exc, "", errorContext, true);
            }

        }

		/// <summary>
		/// Unimplemented NotSupported method
		/// </summary>
		public virtual void Save()
		{
			// Always throws; this collection cannot be saved.
			throw new NotSupportedException();
		}

        /// <summary>
        /// Finds a reward based on it's RewardId
        /// </summary>
        /// <param name="rewardId">The RewardId</param>
        /// <returns>A Reward object</returns>
        public virtual Reward FindById(int rewardId)
        {
            string errorContext = "";
            try
            {
                // Returns the first reward with that id, or null when there is none.
                foreach (Reward reward in this.InnerList)
                    if (reward.RewardId == rewardId)
                        return reward;

                return null;
            }
            catch (Exception exc)
            {
                throw new VaultException(exc, "", errorContext, true);
            }
        }

		#endregion
		#region Protected Methods

		/// <summary>
		/// Fills the object from the data reader. 
		/// </summary>
		/// <param name="reader">A reader pointing to the correct row returned from a stored procedure</param>
		protected virtual void Fill(SqlDataReader reader)
		{
			string errorContext = "";
			Reward reward = null;

			try
			{
				while(reader.Read())
				{
					errorContext = "Creating Reward.";
					reward = Factory.CurrentFactory.CreateReward();

					errorContext = "Setting values for new Reward.";
					reward.SetValues(reader);

					// On a row error the method returns at once. The remaining rows are left
					// unread, and rows already added stay.
					if (reward.MessageNumber != 0)
					{
						this.messageNumber = 1000;		// error setting values
						this.messageText = reward.MessageText;
						this.messageCode = reward.MessageCode;
						this.messageParams = reward.MessageParams;
						return;
					}

					// Role association columns are read from the same row only when RoleId is set;
					// with other filters they are never read.
					if(this.filter.IsSet((int)FilterOptions.RoleId))
					{
						reward.RoleAssociation.SetValues(reader);

						if (reward.RoleAssociation.MessageNumber != 0)
						{
							this.messageNumber = 1000;		// error setting values
							this.messageText = reward.RoleAssociation.MessageText;
							this.messageCode = reward.RoleAssociation.MessageCode;
							this.messageParams = reward.RoleAssociation.MessageParams;
							return;
						}		
					}

					errorContext = "Adding Reward to collection.";
					this.Add(reward);
				}

			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
			finally
			{
				// garbage cleanup
				reward = null;
			}
		}
	
		#endregion
		#region Obsolete Filter Methods

		/// <summary>
		/// Loads the collection from the database using the passed parameters.  
		/// All conditions are matched using AND conditions.
		/// </summary>
		/// <param name="accountId">The optionally filtered account ID to load for</param>
		/// <param name="categoryId">The optionally filtered reward category to load for</param>
		/// <param name="minPointLevel">The minimum point level of the reward to load for</param>
		/// <param name="maxPointLevel">The maximum point level of the reward to load for</param>
		/// <param name="keywords">The keyword to search the reward name and description for</param>
		/// <param name="includeOutOfStock">Whether or not to include rewards that are not available to be redeemed by the end user</param>
		/// <param name="forCustomerWeb">Whether or not to include rewards that are available to be redeemed by the end user via the customer web</param>
		/// <param name="forServiceCenter">Whether or not to include rewards that are available to be redeemed by the end user via the service center</param>
		[Obsolete("Instead set appropriate Filters and call Load()")]
		protected virtual void LoadByAccount(int accountId, int categoryId, int minPointLevel, int maxPointLevel, string keywords, bool includeOutOfStock,
			bool forCustomerWeb, bool forServiceCenter)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Obsolete method called, delegating the call to Load()";

				// Clearing first stops options from earlier calls from changing the chosen
				// procedure. The eight options set below together form the LoadByAccount mask 255.
				this.filter.Clear();
				this.filter.Add(FilterOptions.AccountId, accountId);

				// A negative category or maximum is stored as a null entry, not removed.
				if(categoryId < 0)
					this.filter.Add(FilterOptions.CategoryId, null);
				else
					this.filter.Add(FilterOptions.CategoryId, categoryId);

				this.filter.Add(FilterOptions.MinPointLevel, minPointLevel);
				
				if(maxPointLevel < 0)
					this.filter.Add(FilterOptions.MaxPointLevel, null);
				else
					this.filter.Add(FilterOptions.MaxPointLevel, maxPointLevel);

				this.filter.Add(FilterOptions.Keywords, keywords);
				this.filter.Add(FilterOptions.IncludeOutOfStock, !includeOutOfStock);
				this.filter.Add(FilterOptions.ForCustomerWeb, forCustomerWeb);
				this.filter.Add(FilterOptions.ForServiceCenter, forServiceCenter);

				this.Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}


		/// <summary>
		/// Loads the collection from the database using the passed parameters.  
		/// All conditions are matched using AND conditions.
		/// </summary>
		/// <param name="accountId">The optionally filtered account ID to load for</param>
		/// <param name="userName">The username to load rewards for</param>
		/// <param name="categoryId">The optionally filtered reward category to load for</param>
		/// <param name="minPointLevel">The minimum point level of the reward to load for</param>
		/// <param name="maxPointLevel">The maximum point level of the reward to load for</param>
		/// <param name="keywords">The keyword to search the reward name and description for</param>
		/// <param name="includeOutOfStock">Whether or not to include rewards that are not available to be redeemed by the end user</param>
		/// <param name="forCustomerWeb">Whether or not to include rewards that are available to be redeemed by the end user via the customer web</param>
		/// <param name="forServiceCenter">Whether or not to include rewards that are available to be redeemed by the end user via the service center</param>
		[Obsolete("Instead set appropriate Filters and call Load()")]
		protected virtual void LoadByAccountAndUserName(int accountId, string userName, int categoryId, int minPointLevel, int maxPointLevel, string keywords, 
			bool includeOutOfStock, bool forCustomerWeb, bool forServiceCenter)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Obsolete method called, delegating the call to Load()";

				// As in LoadByAccount, plus UserName, which gives the mask 767.
				this.filter.Clear();
				this.filter.Add(FilterOptions.AccountId, accountId);
				this.filter.Add(FilterOptions.UserName, userName);

				if(categoryId < 0)
					this.filter.Add(FilterOptions.CategoryId, null);
				else
					this.filter.Add(FilterOptions.CategoryId, categoryId);

				this.filter.Add(FilterOptions.MinPointLevel, minPointLevel);
				
				if(maxPointLevel < 0)
					this.filter.Add(FilterOptions.MaxPointLevel, null);
				else
					this.filter.Add(FilterOptions.MaxPointLevel, maxPointLevel);

				this.filter.Add(FilterOptions.Keywords, keywords);
				this.filter.Add(FilterOptions.IncludeOutOfStock, !includeOutOfStock);
				this.filter.Add(FilterOptions.ForCustomerWeb, forCustomerWeb);
				this.filter.Add(FilterOptions.ForServiceCenter, forServiceCenter);

				this.Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}


		/// <summary>
		/// Loads the collection for the specified reward category.
		/// </summary>
		[Obsolete("Instead set appropriate Filters and call Load()")]
		protected virtual void LoadByCategory(int categoryId)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Obsolete method called, delegating the call to Load()";

				// Clearing first makes this single option the whole filter.
				this.filter.Clear();
				this.filter.Add(FilterOptions.CategoryId, categoryId);
				
				this.Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		/// <summary>
		/// Loads the collection for the specified on hand status.
		/// </summary>
		[Obsolete("Instead set appropriate Filters and call Load()")]
		protected virtual void LoadByOnHandStatus(string onHandStatusCode)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Obsolete method called, delegating the call to Load()";

				this.filter.Clear();
				this.filter.Add(FilterOptions.OnHandStatusCode, onHandStatusCode);

				this.Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		/// <summary>
		/// Loads the collection for the specified segment value.
		/// </summary>
		[Obsolete("Instead set appropriate Filters and call Load()")]
		protected virtual void LoadBySegmentValue(int segmentValueId)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Obsolete method called, delegating the call to Load()";

				this.filter.Clear();
				this.filter.Add(FilterOptions.SegmentValueId, segmentValueId);
				
				this.Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		/// <summary>
		/// Loads the collection for the specified segment value and user name.
		/// </summary>
		[Obsolete("Instead set appropriate Filters and call Load()")]
		protected virtual void LoadBySegmentValueAndUserName(int segmentValueId, string userName)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Obsolete method called, delegating the call to Load()";

				this.filter.Clear();
				this.filter.Add(FilterOptions.SegmentValueId, segmentValueId);
				this.filter.Add(FilterOptions.UserName, userName);
				
				this.Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		/// <summary>
		/// Loads the collection for the specified role.
		/// </summary>
		[Obsolete("Instead set appropriate Filters and call Load()")]
		protected virtual void LoadByRole(int roleId)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Obsolete method called, delegating the call to Load()";

				this.filter.Clear();
				this.filter.Add(FilterOptions.RoleId, roleId);
				
				this.Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

        [Obsolete("Instead set appropriate Filters and call Load()")]
		protected virtual void LoadAll()
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Obsolete method called, delegating the call to Load()";
				
				// An empty filter is mask 0, which is registered for the all-rewards procedure.
				this.filter.Clear();
				this.Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		#endregion

		#region Public Load Methods
		/// <summary>
		/// Loads up Reward Categories associated to this reward.
		/// </summary>
		public virtual void LoadCategories(string segmentValueCode, string programUrn)
		{
			string errorContext = "";

			try
			{
				errorContext = "Loading Categories for Reward";
				// All categories for the segment and program are fetched in one call and then
				// shared out in memory, instead of one query per reward.
				RewardCategories myCategories = Factory.CurrentFactory.CreateRewardCategories();
				myCategories.LoadBySegmentValueCode(segmentValueCode, programUrn);

				RewardCategories newCategory;
				foreach(Reward myReward in this.InnerList)
				{
					newCategory = Factory.CurrentFactory.CreateRewardCategories();
					foreach(RewardCategory category in myCategories)
					{
						if(category.RewardAssociation.RewardId == myReward.RewardId)
						{
							newCategory.Add(category);
						}
					}
					// Every reward gets a new collection, so a reward with no matching category
					// gets an empty one, not null. The work is one comparison per reward and
					// category pair.
					myReward.Categories = newCategory;
				}
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}


		#endregion

		#region Private Methods specifically for use with the rewards collection
		/// <summary>
		/// determine if the current reward matches all filter criteria
		/// </summary>
		protected virtual bool MatchesCriteria(Reward reward)
		{
			string errorContext = "";

			try
			{
				errorContext = "Applying criteria-matching rules.";

				// The checks are joined with &&, so evaluation stops at the first one that fails.
				// Later checks, and any exception they would raise, are skipped for that reward.
				// Load never calls this method; only LoadExtendedCriteria applies these
				// object-level criteria.
				if ( this.MatchesCriteriaKeywords(reward) &&
					this.MatchesCriteriaRewardType(reward) &&
					this.MatchesCriteriaFulfillmentChannel(reward) &&
					this.MatchesCriteriaStartDate(reward) &&
					this.MatchesCriteriaEndDate(reward) &&
					this.MatchesCriteriaMinPointLevel(reward) &&
					this.MatchesCriteriaMaxPointLevel(reward) &&
					this.MatchesCriteriaShippingMethod(reward) &&
					this.MatchesCriteriaRushShippingMethod(reward) &&
					this.MatchesCriteriaCustomerWebDisplay(reward) &&
					this.MatchesCriteriaCustomerWebDisplay(reward) &&
					this.MatchesCriteriaCustomerWebRedeem(reward) &&
					this.MatchesCriteriaContactCenterDisplay(reward) &&
					this.MatchesCriteriaContactCenterRedeem(reward) &&
					this.MatchesCriteriaIvrDisplay(reward) &&
					this.MatchesCriteriaIvrRedeem(reward))
						return true;

				return false;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		protected virtual bool MatchesCriteriaRewardType(Reward reward)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Applying reward type matching criteria.";

				// 0 means any reward type.
				if(rewardTypeId == 0 || reward.RewardTypeId == rewardTypeId)
					return true;

				return false;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		protected virtual bool MatchesCriteriaStartDate(Reward reward)
		{
			string errorContext = "";
			
			try
			{
				// The start date matches on the same calendar day; it is not a lower bound.
				// MinValue, the field default, means no filter. The reward's start is cut to
				// midnight first, so a reward starting at 14:30 on the filter day matches, but a
				// filter value that holds a time of day matches nothing.
				errorContext = "Applying start date matching criteria.";
			
				// NOTE: startDateFilter er endDateFilter do not contain date/time info, 
				// so convert the reward times to date only
				if(!this.startDateFilter.Equals(DateTime.MinValue) && 
					!(reward.StartDate.Subtract(reward.StartDate.TimeOfDay) == this.startDateFilter))
					return false;

				return true;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		protected virtual bool MatchesCriteriaEndDate(Reward reward)
		{
			string errorContext = "";
			
			try
			{
				// Same rule as the start date: the day must be equal, and MaxValue, the field
				// default, means no filter. Any other filter value with a nonzero time of day
				// matches no reward.
				errorContext = "Applying end date matching criteria.";

				// NOTE: startDateFilter er endDateFilter do not contain date/time info, 
				// so convert the reward times to date only
				if(!this.endDateFilter.Equals(DateTime.MaxValue) && 
					!(reward.EndDate.Subtract(reward.EndDate.TimeOfDay) == this.endDateFilter))
					return false;

				return true;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		protected virtual bool MatchesCriteriaKeywords(Reward reward)
		{
			string errorContext = "";
			string keywords = "";

			try
			{
				int descMatches = 0, nameMatches = 0;

				if(this.filter.IsSet((int)FilterOptions.Keywords))
					keywords = (string)this.filter[(int)FilterOptions.Keywords];

				errorContext = "Applying keyword matching criteria.";

				// An unset or blank keyword filter accepts every reward. A null Name or
				// Description on the reward throws below, and the error comes back as a
				// VaultException.
				if(keywords.Trim().Equals(""))
					return true;

				// Words are split on single spaces only. Two spaces in a row give an empty entry,
				// and IndexOf with an empty string returns 0, so that entry always counts as a
				// hit. Matching is by substring: "CAP" matches "CAPTAIN".
				string[] words = keywords.ToUpper().Split(' ');

				foreach(string word in words)
				{
					if(reward.Name.ToUpper().IndexOf(word) > -1)
						nameMatches++;
				}
				
				// Either every word must be found in the name, or every word in the description; a
				// split across the two fails. For keywords "red mug", a reward named "Red Cup" and
				// described as "A mug" scores 1 of 2 in each and is rejected.
				if(nameMatches == words.Length)
					return true;

				foreach(string word in words)
				{
					if(reward.Description.ToUpper().IndexOf(word) > -1)
						descMatches++;
				}

				if(descMatches == words.Length)
					return true;

				return false;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}


		protected virtual bool MatchesCriteriaFulfillmentChannel(Reward reward)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Applying fulfillment channel matching criteria.";

				// A blank code means any channel. Otherwise the codes are compared without regard
				// to case. A null code on either side throws, and the error comes back as a
				// VaultException.
				if(this.fulfillmentChannelCode.Trim().Equals("") || 
					reward.FulfillmentChannelCode.ToUpper() == this.fulfillmentChannelCode.ToUpper())
					return true;

				return false;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		protected virtual bool MatchesCriteriaMinPointLevel(Reward reward)
		{
			string errorContext = "";
			int minPointLevel = 0;
			
			try
			{
				errorContext = "Retrieving min point level from fiter";
				if (this.filter.IsSet((int)FilterOptions.MinPointLevel))
					minPointLevel = (int)this.filter[(int)FilterOptions.MinPointLevel];
				
				errorContext = "Applying minimum point level matching criteria.";

				// With no minimum set the lower bound is 0, so a reward with negative Points fails
				// even without a filter.
				if(reward.Points >= minPointLevel)
					return true;

				return false;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		protected virtual bool MatchesCriteriaMaxPointLevel(Reward reward)
		{
			string errorContext = "";
			int maxPointLevel = 0;
			
			try
			{
				errorContext = "Retrieving max point level from fiter";
				if (this.filter.IsSet((int)FilterOptions.MaxPointLevel))
                    maxPointLevel = (int)this.filter[(int)FilterOptions.MaxPointLevel];
				
				errorContext = "Applying maximum point level matching criteria.";

				// 0 means no upper bound, and 0 is also used when the option is absent. With a
				// maximum of 500, a 500-point reward is kept and a 501-point one is dropped.
				if(maxPointLevel == 0 || reward.Points <= maxPointLevel)
					return true;

				return false;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		protected virtual bool MatchesCriteriaShippingMethod(Reward reward)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Applying shipping method matching criteria.";

				// A blank code means any shipping method. Otherwise both codes are trimmed and
				// compared with case respected, unlike the fulfillment channel check.
				if(this.shippingMethodCode.Trim().Equals("") || 
					reward.ShippingMethodCode.Trim() == this.shippingMethodCode.Trim())
					return true;

				return false;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		protected virtual bool MatchesCriteriaRushShippingMethod(Reward reward)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Applying rush shipping method matching criteria.";

				// Same rule as the shipping method check, applied to the rush shipping code.
				if(this.rushShippingMethodCode.Trim().Equals("") || 
					reward.RushShippingMethodCode.Trim() == this.rushShippingMethodCode.Trim())
					return true;

				return false;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		protected virtual bool MatchesCriteriaCustomerWebDisplay(Reward reward)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Applying customer web display matching criteria.";

				// Empty means no restriction. True keeps only rewards with the flag set, and False
				// keeps only rewards without it. The other channel checks below use the same
				// three-state rule.
				if(!this.customerWebDisplay.Equals(BooleanStates.Empty) && 
					(!reward.CustomerWebDisplayFlag && this.customerWebDisplay.Equals(BooleanStates.True) || 
					reward.CustomerWebDisplayFlag && this.customerWebDisplay.Equals(BooleanStates.False)))
					return false;

				return true;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		protected virtual bool MatchesCriteriaCustomerWebRedeem(Reward reward)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Applying customer web redeem matching criteria.";

				if(!this.customerWebRedeemable.Equals(BooleanStates.Empty) && 
					(!reward.CustomerWebRedeemFlag && this.customerWebRedeemable.Equals(BooleanStates.True) || 
					reward.CustomerWebRedeemFlag && this.customerWebRedeemable.Equals(BooleanStates.False)))
					return false;

				return true;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		protected virtual bool MatchesCriteriaContactCenterDisplay(Reward reward)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Applying contact center display matching criteria.";

				if(!this.serviceCenterDisplay.Equals(BooleanStates.Empty) && 
					(!reward.ServiceCenterDisplayFlag && this.serviceCenterDisplay.Equals(BooleanStates.True) || 
					reward.ServiceCenterDisplayFlag && this.serviceCenterDisplay.Equals(BooleanStates.False)))
					return false;

				return true;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}
		
		protected virtual bool MatchesCriteriaContactCenterRedeem(Reward reward)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Applying contact center redeem matching criteria.";

				if(!this.serviceCenterRedeemable.Equals(BooleanStates.Empty) && 
					(!reward.ServiceCenterRedeemFlag && this.serviceCenterRedeemable.Equals(BooleanStates.True) || 
					reward.ServiceCenterRedeemFlag && this.serviceCenterRedeemable.Equals(BooleanStates.False)))
					return false;

				return true;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		protected virtual bool MatchesCriteriaIvrDisplay(Reward reward)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Applying IVR display matching criteria.";

				if(!this.ivrDisplay.Equals(BooleanStates.Empty) && 
					(!reward.IVRDisplayFlag && this.ivrDisplay.Equals(BooleanStates.True) || 
					reward.IVRDisplayFlag && this.ivrDisplay.Equals(BooleanStates.False)))
					return false;

				return true;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		protected virtual bool MatchesCriteriaIvrRedeem(Reward reward)
		{
			string errorContext = "";
			
			try
			{
				errorContext = "Applying IVR redeemable matching criteria.";

				if(!this.ivrRedeemable.Equals(BooleanStates.Empty) && 
					(!reward.IVRRedeemFlag && this.ivrRedeemable.Equals(BooleanStates.True) || 
					reward.IVRRedeemFlag && this.ivrRedeemable.Equals(BooleanStates.False)))
					return false;

				return true;
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}

		#endregion

		#region Sorting Implementation

		public override int Compare(object x, object y)
		{
			string errorContext = "";
			int returnValue = 0;

			try
			{
				errorContext = "Looping through sort options";

				// Sort options are applied in order, and each later option only breaks ties left
				// by the earlier ones. With PointsAsc then NameAsc, two 500-point rewards "Apron"
				// and "Bowl" put Apron first. With no options, every pair compares equal.
				foreach(SortOptions sortOption in this.sortOptions)
				{
					switch(sortOption)
					{
						case SortOptions.NameAsc: 
							// String.CompareTo uses the current culture. A null Name or
							// SampleProductCode on x throws, and the error comes back as a
							// VaultException.
							returnValue = ((Reward)x).Name.CompareTo(((Reward)y).Name);
							break;
						case SortOptions.NameDesc: 
							returnValue = ((Reward)y).Name.CompareTo(((Reward)x).Name);
							break;
						case SortOptions.PointsAsc: 
							returnValue = ((Reward)x).Points.CompareTo(((Reward)y).Points);
							break;
						case SortOptions.PointsDesc: 
							returnValue = ((Reward)y).Points.CompareTo(((Reward)x).Points);
							break;
						case SortOptions.ProductCodeAsc: 
							returnValue = ((Reward)x).SampleProductCode.CompareTo(((Reward)y).SampleProductCode);
							break;
						case SortOptions.ProductCodeDesc: 
							returnValue = ((Reward)y).SampleProductCode.CompareTo(((Reward)x).SampleProductCode);
							break;
					}

					if(returnValue != 0)
					{
						break;
					}
				}

				return returnValue;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", errorContext, true);
			}
		}
		#endregion

		#region instance variables
		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		protected int rewardTypeId = 0;

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		protected string fulfillmentChannelCode = "";

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		protected string shippingMethodCode = "";

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		protected string rushShippingMethodCode = "";

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		protected DateTime startDateFilter = DateTime.MinValue;

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		protected DateTime endDateFilter = DateTime.MaxValue;

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		protected BooleanStates customerWebDisplay = BooleanStates.Empty;

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		protected BooleanStates customerWebRedeemable = BooleanStates.Empty;

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		protected BooleanStates serviceCenterDisplay = BooleanStates.Empty;

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		protected BooleanStates serviceCenterRedeemable = BooleanStates.Empty;

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		protected BooleanStates ivrDisplay = BooleanStates.Empty;

		/// <summary>
		/// Non-persistent value filter for the loading of the Reward, cannot be turned into
		/// a CustomVaultFilter so maintained at the object level
		/// </summary>
		protected BooleanStates ivrRedeemable = BooleanStates.Empty;

		#endregion

		#region filter
		/// <summary>
		/// Holds filter criteria for the Rewards Collection
		/// </summary>
		protected VaultFilter filter;

		/// <summary>
		/// Flag to indicate whether the collection is loaded
		/// </summary>
		protected bool loaded;

		///<summary>
		/// Checks to see if the Catalog is already loaded.
		///</summary>
		private bool MenuLoaded = false;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor with no arguments.
		/// </summary>
		public Rewards()
		{
			// The filter must exist before the two Build calls, which both write into it. Both
			// calls are virtual and run from this constructor, so an override in a derived class
			// runs before the derived constructor body and cannot rely on anything that body sets.
			this.filter = Factory.CurrentFactory.CreateRewardsFilter();

			this.BuildFilterParameters();
			this.BuildFilterCombinations();
		}
		#endregion
		#region Filter initialization
		/// <summary>
		/// * Builds the parameter list for stored procedures.
		/// * Sets up a ParameterField for each filter value. Filter value corresponds to a parameter in one or
		/// * more stored procedures. The same media is used for filter values and parameter fields.
		/// </summary>
		protected virtual void BuildFilterParameters()
		{
			// Each option is tied to a stored procedure parameter with a SQL type and size: 4 for
			// int, 1 for bit, and the maximum length for NVarChar. The product, segment-code and
			// program names keep a trailing space, which Load trims when it looks up the segment
			// code.
			filter.Parameters.Add((int)FilterOptions.AccountId, ACCOUNTIDPARAM,
				SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);

			filter.Parameters.Add((int)FilterOptions.CategoryId, CATEGORYIDPARAM,
				SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);

			filter.Parameters.Add((int)FilterOptions.MinPointLevel, MINPOINTLEVELPARAM,
				SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);

			filter.Parameters.Add((int)FilterOptions.MaxPointLevel, MAXPOINTLEVELPARAM,
				SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);

			filter.Parameters.Add((int)FilterOptions.Keywords, KEYWORDSPARAM,
				SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, 255);

			// IncludeOutOfStock is sent as @OnHandStatusFl.
			filter.Parameters.Add((int)FilterOptions.IncludeOutOfStock, OHSFLAGPARAM,
				SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, 1);

			filter.Parameters.Add((int)FilterOptions.ForCustomerWeb, CUSTOMERWEBREWARDSPARAM,
				SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, 1);

			filter.Parameters.Add((int)FilterOptions.ForServiceCenter, SERVICECENTERREWARDSPARAM,
				SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, 1);

			filter.Parameters.Add((int)FilterOptions.UserName, USERNAMEPARAM,
				SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, 24);

			filter.Parameters.Add((int)FilterOptions.OnHandStatusCode, OHSCODEPARAM,
				SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, 24);

			filter.Parameters.Add((int)FilterOptions.RoleId, ROLEIDPARAM,
				SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);

			filter.Parameters.Add((int)FilterOptions.SegmentValueId, SEGMENTVALUEIDPARAM,
				SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);

			filter.Parameters.Add((int)FilterOptions.ProductCode, PRODUCTCDPARAM,
				SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, 40);

			filter.Parameters.Add((int)FilterOptions.SegmentValueCode, SEGMENTVALUECODEPARAM,
				SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, 24);

			filter.Parameters.Add((int)FilterOptions.ProgramUrn, PROGRAMURNPARAM,
				SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, 255);

			filter.Parameters.Add((int)FilterOptions.RewardType, REWARDTYPEPARAM,
				SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, 255);
		}

		/// <summary>
		/// * 	Builds a list of which parameters in the filter object
		/// * are used together to form sets of criteria. 
		/// * In essence, defines which SQL stored procedures are called based
		/// * upon the definition of filter criteria.
		/// </summary>
		protected virtual void BuildFilterCombinations()
		{
			// Each procedure name is paired with the bit mask of the filter options it takes, and
			// mask 0 stands for no option set. The names come from the virtual SP_ properties, so
			// overriding those properties changes what is registered here.
			filter.Combinations.Add(SP_GETALLNAME, 0);
			// LoadByAccount is 255, the sum of the eight options from AccountId (1) to
			// ForServiceCenter (128). The next entry adds UserName (512), giving 767. Changing the
			// value of any option constant changes which procedure a given filter maps to.
			filter.Combinations.Add(SP_GETBYACCOUNTNAME, FilterOptions.LoadByAccount);
			filter.Combinations.Add(SP_GETBYACCOUNTANDUSERNAME,
				FilterOptions.LoadByAccount | FilterOptions.UserName);
			filter.Combinations.Add(SP_GETBYREWARDCATEGORY, FilterOptions.CategoryId);
			filter.Combinations.Add(SP_GETBYONHANDSTATUS, FilterOptions.OnHandStatusCode);
			filter.Combinations.Add(SP_GETBYSEGMENTVALUE, FilterOptions.SegmentValueId);
			filter.Combinations.Add(SP_GETBYROLE, FilterOptions.RoleId);
			// 256 + 512 = 768; the later pairs give 256 + 4096 = 4352 and 256 + 32768 = 33024.
			filter.Combinations.Add(SP_GETBYSEGMENTVALUEANDUSERNAME,
				FilterOptions.SegmentValueId | FilterOptions.UserName);
			filter.Combinations.Add(SP_GETBYPRODUCTCD, FilterOptions.ProductCode);
			// LoadBySegmentValueCode is 24830 = 16384 (ProgramUrn) + 8192 (SegmentValueCode) +
			// 254. The 254 covers CategoryId through ForServiceCenter, so this is the account set
			// without AccountId (1), plus segment code and program.
			filter.Combinations.Add(SP_GETBYSEGMENTVALUECODE, FilterOptions.LoadBySegmentValueCode);
			filter.Combinations.Add(SP_GETBYSEGMENTVALUEANDPRODUCTCODE,
				FilterOptions.SegmentValueId | FilterOptions.ProductCode);
            filter.Combinations.Add(SP_GETBYSEGMENTVALUEANDREWARDTYPE,
                FilterOptions.SegmentValueId | FilterOptions.RewardType);
		}
		#endregion
	}
}
