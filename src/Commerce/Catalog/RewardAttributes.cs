using System;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	/// Represents a collection of Reward Attribute objects.
	/// </summary>
	public class RewardAttributes : VaultCollectionBase, iVaultDataCollection
	{
		#region SortOptions Enum
		/// <summary>
		/// The values start at 1, so a zero SortOptions value matches no case in Compare and leaves
		/// the result unchanged.
		/// </summary>
		public enum SortOptions
		{
			NameAsc = 1,
			NameDesc,
			DescriptionAsc,
			DescriptionDesc,
			SeqNoAsc,
			SeqNoDesc,
			AttributeTypeSeqNoAsc,
			AttributeTypeSeqNoDesc
		}
		#endregion
		//Parameter Constants used for stored procs in the database
		#region Constants
		private const string AWARDIDPARAMETER = "@AwardID";
		private const string ATTRIBUTETYPEIDPARAMETER = "@AttributeTypeID";
		private const string NAMEPARAMETER = "@Name";
		private const string CODEPARAMETER = "@Code";
		private const string DESCRIPTIONPARAMETER = "@Descr";
		private const string SEQNOPARAMETER = "@SeqNo";
		#endregion

		#region SP Properties
		/// <summary>
		/// gets stored procedure mark not int award
		/// </summary>
		protected virtual string SP_GETBYNOTINREWARDNAME
		{
			// These procedure names are virtual so a derived class can point the same load logic
			// at its own procedures.
			get
			{
				return "GetAwardAttributeListByNotInAward";
			}
		}
		protected virtual string SP_GETBYREWARDNAME
		{
			get
			{
				return "GetAwardAttributeListByAward";
			}
		}
		protected virtual string SP_GETBYTYPEANDREWARDNAME
		{
			get
			{
				return "GetAwardAttributeListByAttributeTypeAndAward";
			}
		}
		protected virtual string SP_GETBYTYPENAME
		{
			get
			{
				return "GetAwardAttributeListByAttributeType";
			}
		}
		protected virtual string SP_GETBYTYPEANDNOTINREWARDNAME
		{
			get
			{
				return "GetAwardAttributeListByAttributeTypeNotInAward";
			}
		}
		#endregion

		//these fields are protected in order to provide the flexability for a derived Product Class
		#region Fields
		//Represents the type of RewardAttribute that should be returned by the procs.
		protected int attributeTypeId = 0;
		//Represents the owning Reward Id that should be returned by the procs.
		protected int rewardId = 0;
		//Represents the NOTOwning Reward Id that should be returned by the procs.
		protected bool notRewardIdFilter = false;
		//Represents whether the collection will/or not load the asocciated objects.
		protected bool loadChildren = false;
		//Represents whether the collection was loaded or not.
		protected bool loaded = false;
		#endregion

		/// <summary>
		/// Constructor initializes the collection.
		/// </summary>
		public RewardAttributes() //default constructor
		{
			// The list of sort options starts empty, so Compare returns 0 until AddSort is called.
			sortOptions = new ArrayList();
		}

		#region Properties

		/// <summary>
		///  Gets the Reward Attribute at the specified index.
		/// </summary>
		public RewardAttribute this[int index]
		{
			get
			{
				return (RewardAttribute)List[index];
			}
		}
		/// <summary>
		/// Optional Property to specify the AttributeTypeID to filter on
		/// </summary>
		public virtual int RewardAttributeTypeIdFilter
		{
			get
			{
				return attributeTypeId;
			}
			set
			{
				attributeTypeId = value;
			}
		}

		/// <summary>
		/// Optional Property to specify the RewardID to filter on
		/// </summary>
		public virtual int RewardIdFilter
		{
			get
			{
				return rewardId;
			}
			set
			{
				rewardId = value;
			}
		}

		/// <summary>
		/// Forms a string containing the items in the collection
		/// </summary>
		public virtual string CompareCode
		{
			get
			{
				string output = "";
				// CompareCode sorts the collection in place, so reading this property reorders the
				// items for later index access; the order is by AttributeType.SeqNo, which needs
				// AttributeType set on every item, as after Load(true).
				AddSort(SortOptions.AttributeTypeSeqNoAsc);
				Sort();
				// The sort option is cleared straight after sorting so that later Sort calls do
				// not inherit AttributeTypeSeqNoAsc as a leading key.
				ClearSort();
				foreach (RewardAttribute att in this)
				{
					if (att.Selected)
					{
						// Codes are joined with "|" only between selected items, so selected codes
						// "A" and "B" give "A|B", one selected code gives "A", and none gives an
						// empty string.
						if (output.Length == 0)
						{
							output += att.Code;
						}
						else
						{
							output += "|" + att.Code;
						}
					}
				}
				return output;
			}
		}

		/// <summary>
		/// An attribute to expose whether this object was already loaded.
		/// </summary>
		public virtual bool Loaded
		{
			get
			{
				return loaded;
			}
		}

		/// <summary>
		/// Optional Property to specify whether to load the attributes not owned by the RewardID filter
		/// </summary>
		public virtual bool NotRewardIdFilter
		{
			get
			{
				return notRewardIdFilter;
			}
			set
			{
				notRewardIdFilter = value;
			}
		}
		#endregion

		#region Methods

		#region Public

		/// <summary>
		/// Indicates whether the Reward Attributes Collection contains the Reward Attribute specified in the code parameter.
		/// </summary>
		/// <returns>True if the collection contains the code, false otherwise</returns>
		public virtual bool ExistsInCollection(string rewardAttributeCode)
		{
			string strOperation = "";
			try
			{
				strOperation = "Determining whether a Reward Attribute exists by code.";
				// Both ExistsInCollection overloads check for the first match only, so duplicate
				// codes or ids still give true.
				if (this.FindByCode(rewardAttributeCode) == null) return false;
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
		}

		/// <summary>
		/// Indicates whether the Reward Attribute Collection contains the Reward Attribute specified in the rewardAttributeID parameter.
		/// </summary>
		/// <returns>True if the collection contains the RewardAttributeId, false otherwise</returns>
		public virtual bool ExistsInCollection(int rewardAttributeId)
		{
			string strOperation = "";
			try
			{
				strOperation = "Determining whether a Reward Attribute exists by ID.";
				if (this.FindById(rewardAttributeId) == null) return false;
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
		}

		/// <summary>
		/// Returns the specified Reward Attributethat has the specifed Code.
		/// </summary>
		/// <returns>A RewardAttribute object if found, null otherwise</returns>
		public virtual  RewardAttribute FindByCode(string rewardAttributeCode)
		{
			string strOperation = "";
			try
			{
				strOperation = "Getting Reward Attribute by Code.";
				// The search is linear and exact: string equality is case-sensitive, and a null
				// code matches only an item whose Code is null.
				foreach(RewardAttribute rewardAtt in InnerList)
					if (rewardAtt.Code == rewardAttributeCode)
						return rewardAtt;

				return null;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
		}

		/// <summary>
		/// Returns the specified Reward Attribute, that has the specified Id.
		/// </summary>
		/// <returns>A RewardAttribute object if found, null otherwise</returns>
		public virtual RewardAttribute FindById(int rewardAttributeId)
		{
			string strOperation = "";
			try
			{
				strOperation = "Getting Reward Attribute by Id";
				foreach(RewardAttribute rewardAtt in InnerList)
					if (rewardAtt.AttributeId == rewardAttributeId)
						return rewardAtt;
				return null;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
		}

		/// <summary>
		/// Adds a Reward Attribute to the Collection.
		/// </summary>
		public virtual int Add(RewardAttribute attribute)
		{
			string strOperation= "";
			try
			{
				strOperation = "Adding RewardAttribute to the list";
				return List.Add(attribute);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
		}

		/// <summary>
		/// Load object from parent data
		/// </summary>
		/// <param name="loadChildObjects">A bollean that determines if associated
		/// objects are also loaded into the collection.</param>
		public virtual void Load(bool loadChildObjects)
		{
			string strOperation= "";
			try
			{
				strOperation = "Calling Load";
				loadChildren = loadChildObjects;
				Load();

				if (loadChildObjects)
				{
					// Attribute types are loaded per item only when the main load left
					// messageNumber at zero, so a filter error or an empty result skips this loop.
					if (this.messageNumber == 0)
					{
						foreach (RewardAttribute r in this.List)
						{
							// Each item gets a newly created attribute type loaded by its own
							// AttributeTypeId, which replaces any type Fill set from the shared
							// list and costs one extra load per item.
							r.AttributeType = Factory.CurrentFactory.CreateRewardAttributeType();
							r.AttributeType.AttributeTypeId = r.AttributeTypeId;
							r.AttributeType.Load();
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
		}

		/// <summary>
		/// Load object from parent data
		/// </summary>
		public virtual void Load()
		{
			string strOperation= "";
			try
			{
				// The filters are checked in a fixed order: a reward id above zero wins, and the
				// attribute type id then picks the narrower procedure. NotRewardIdFilter is only
				// looked at when a reward id is set.
				if (rewardId > 0)
				{
					if (attributeTypeId > 0)
					{
						if (notRewardIdFilter)
						{
							strOperation = "Loading RewardAttributes based upon the notRewardIdFilter and RewardIdFilter";
							this.LoadByTypeNotHavingReward();
						}
						else
						{
							strOperation = "Loading RewardAttributes based upon the RewardIdFilter";
							this.LoadByTypeAndReward();
						}
					}
					else
					{
						if (notRewardIdFilter)
						{
							strOperation = "Loading RewardAttributes based upon the notRewardIdFilter and RewardIdFilter";
							this.LoadByNotHavingReward();
						}
						else
						{
							strOperation = "Loading RewardAttributes based upon the RewardIdFilter";
							this.LoadByReward();
						}
					}
				}
				else
				{
					if (attributeTypeId > 0)
					{
						strOperation = "Loading RewardAttributes based upon the RewardAttributeTypeIDFilter";
						this.LoadByType();
					}
					else
					{
						// With neither filter set, nothing is loaded and no exception is thrown;
						// callers must check messageNumber, since the collection keeps whatever it
						// held before.
						messageNumber = 100;
						messageText = "Please select a filter before calling the Load method.";
						messageCode = "Business.Commerce.Catalog.RewardAttributes.Load.FilterNotSpecified";
						return;
					}
				}
			}
			catch(VaultException ve)
			{
				// A VaultException is rethrown after Handle instead of being wrapped again; any
				// other exception is wrapped with the current strOperation so the error says which
				// step failed.
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
		}

		/// <summary>
		/// Determines whether the two lists contain the same items as far as whether 
		/// any of the items are selected or not.
		/// </summary>
		/// <param name="other">The RewardAttributes list to compare to.</param>
		/// <returns>True if both collections have the same items selected, false otherwise.</returns>
		public virtual bool SameSelected(RewardAttributes other)
		{
			string strOperation= "";
			try
			{
				strOperation = "Running RewardAttributes.SameSelected";

				// Lists of different lengths are never equal; when the counts match, an empty pair
				// of lists returns true.
				if (this.Count != other.Count) return false;

				// AddSort is called here without ClearSort, so NameAsc is added to any options
				// already present on either list, and both lists stay sorted by name after the
				// call returns.
				other.AddSort(SortOptions.NameAsc);
				other.Sort();
				this.AddSort(SortOptions.NameAsc);
				this.Sort();
				// After sorting by name, items are compared position by position, so two lists
				// match only if they hold the same AttributeIds in the same name order and each
				// pair agrees on Selected.
				for(int i = 0; i < InnerList.Count; i++)
				{
					if (this[i].AttributeId != other[i].AttributeId) return false;
					if (this[i].Selected && !other[i].Selected) return false;
					if (!this[i].Selected && other[i].Selected) return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
		}
		#endregion

		#region Protected

		/// <summary>
		/// Fills the collection with RewardAttribute objects.
		/// </summary>
		protected virtual void Fill(SqlDataReader reader)
		{
			string strOperation = "";
			RewardAttribute attribute = null;
			RewardAttributeTypes types = null;
			try
			{
				// The full attribute type list is loaded once before reading rows so each
				// attribute can take its type from it instead of loading one at a time.
				if (loadChildren)
				{
					strOperation = "Filling associated reward attribute types";
					types = Factory.CurrentFactory.CreateRewardAttributeTypes();
					types.Load();
				}

				strOperation = "Filling reward attribute objects.";
				while (reader.Read())
				{
					attribute = Factory.CurrentFactory.CreateRewardAttribute();
					attribute.SetValues(reader);
					//the reward association is only filled when loading by the owning reward
					if (rewardId > 0 && !notRewardIdFilter)
						attribute.RewardAssociation.SetValues(reader);
					if (loadChildren)
					{
						strOperation = "Filling reward attribute type associated with reward attribute: " + attribute.AttributeId.ToString();
						attribute.FillAssociations(ref types);
					}
					// Items go into InnerList directly, not through List.Add, so any
					// collection-change handlers on the base class do not run during Fill.
					InnerList.Add(attribute);
				}
			}
			catch(VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
			finally
			{
				attribute = null;
				types = null;
			}
		}

		/// <summary>
		/// Loads the Collection with attributes not owned by the product.
		/// </summary>
		protected virtual void LoadByNotHavingReward()
		{
			string strOperation= "";
			SqlDataReader reader = null;
			SqlAccessor sql = null;
			ArrayList parameters = null;
			try
			{
				// Each load method clears the items and the message state before querying, so a
				// reload never mixes results from a previous filter or keeps an old message.
				Clear();

				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				strOperation = "Creating instances of objects";

				sql = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();

				strOperation = "Retrieving data";

				parameters.Add(new SqlAccessor.Parameter(AWARDIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.rewardId, 4));
				reader = sql.RunSPReturnDataReader(SP_GETBYNOTINREWARDNAME, ref parameters);
				Fill(reader);

				// An empty result is reported through messageNumber 1010 and Loaded false rather
				// than through an exception.
				if (base.Count == 0)
				{
					loaded = false;
					messageNumber = 1010;
					messageText = "No reward attribute records were found not having reward id: " + rewardId.ToString();
					messageCode = "Business.Commerce.Catalog.RewardAttributes.LoadByNotHavingReward.RewardAttributesNotFound";
					messageParams.Add("#m#RewardId#m#", rewardId);
				}
				else
					loaded = true;
			}
			catch(VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
			finally
			{
				parameters = null;
				sql = null;

				// The reader is closed in finally so the connection it holds is released even when
				// Fill throws.
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>
		/// Loads the Collection with attributes owned by the specified reward
		/// </summary>
		protected virtual void LoadByReward()
		{
			string strOperation= "";
			SqlDataReader reader = null;
			SqlAccessor sql = null;
			ArrayList parameters = null;
			try
			{
				Clear();
				
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				strOperation = "Creating instances of objects";

				sql = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();

				strOperation = "Retrieving data";

				parameters.Add(new SqlAccessor.Parameter(AWARDIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.rewardId, 4));
				reader = sql.RunSPReturnDataReader(SP_GETBYREWARDNAME, ref parameters);
				Fill(reader);

				if (base.Count == 0)
				{
					loaded = false;
					messageNumber = 1010;
					messageText = "No reward attribute records were found for reward id: " + rewardId.ToString();
					messageCode = "Business.Commerce.Catalog.RewardAttributes.LoadByReward.RewardAttributesNotFound";
					messageParams.Add("#m#RewardId#m#", rewardId);
				}
				else
					loaded = true;
			}
			catch(VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
			finally
			{
				parameters = null;
				sql = null;

				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>
		/// Loads the Collection with attributes owned by the specified reward and asociated to the specified attribute type
		/// </summary>
		protected virtual void LoadByTypeAndReward()
		{
			string strOperation= "";
			SqlDataReader reader = null;
			SqlAccessor sql = null;
			ArrayList parameters = null;
			try
			{
				Clear();
				
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				strOperation = "Creating instances of objects";

				sql = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();

				strOperation = "Retrieving data";

				parameters.Add(new SqlAccessor.Parameter(ATTRIBUTETYPEIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.attributeTypeId, 4));
				parameters.Add(new SqlAccessor.Parameter(AWARDIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.rewardId, 4));
				reader = sql.RunSPReturnDataReader(SP_GETBYTYPEANDREWARDNAME, ref parameters);
				Fill(reader);

				if (base.Count == 0)
				{
					loaded = false;
					messageNumber = 1010;
					messageText = "No reward attribute records were found for reward id: " + rewardId.ToString() + " and having an award attribute type id: " + attributeTypeId.ToString();
					messageCode = "Business.Commerce.Catalog.RewardAttributes.LoadByTypeAndReward.RewardAttributesNotFound";
					messageParams.Add("#m#RewardId#m#", rewardId);
					messageParams.Add("#m#AttributeTypeId#m#", attributeTypeId);
				}
				else
					loaded = true;
			}
			catch(VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
			finally
			{
				parameters = null;
				sql = null;

				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>
		/// Loads the Collection with attributes matching the specified type.
		/// </summary>
		protected virtual void LoadByType()
		{
			string strOperation= "";
			SqlDataReader reader = null;
			SqlAccessor sql = null;
			ArrayList parameters = null;
			try
			{
				Clear();
				
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				strOperation = "Creating instances of objects";

				sql = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();

				strOperation = "Retrieving data";

				parameters.Add(new SqlAccessor.Parameter(ATTRIBUTETYPEIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.attributeTypeId, 4));
				reader = sql.RunSPReturnDataReader(SP_GETBYTYPENAME, ref parameters);
				Fill(reader);

				if (base.Count == 0)
				{
					loaded = false;
					messageNumber = 1010;
					messageText = "No reward attribute records were found for reward attribute type id: " + attributeTypeId.ToString();
					messageCode = "Business.Commerce.Catalog.RewardAttributes.LoadByType.RewardAttributesNotFound";
					messageParams.Add("#m#AttributeTypeId#m#", attributeTypeId);
				}
				else
					loaded = true;
			}
			catch(VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
			finally
			{
				parameters = null;
				sql = null;

				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>
		/// Loads the Collection with attributes that are of the specified attribute type and NOT owned by the product.
		/// </summary>
		protected virtual void LoadByTypeNotHavingReward()
		{
			string strOperation= "";
			SqlDataReader reader = null;
			SqlAccessor sql = null;
			ArrayList parameters = null;
			try
			{
				Clear();
				
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				strOperation = "Creating instances of objects";

				sql = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();

				strOperation = "Retrieving data";

				parameters.Add(new SqlAccessor.Parameter(ATTRIBUTETYPEIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.attributeTypeId, 4));
				parameters.Add(new SqlAccessor.Parameter(AWARDIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.rewardId, 4));
				reader = sql.RunSPReturnDataReader(SP_GETBYTYPEANDNOTINREWARDNAME, ref parameters);
				Fill(reader);

				if (base.Count == 0)
				{
					loaded = false;
					messageNumber = 1010;
					messageText = "No reward attribute records were found for reward attribute type id: " + attributeTypeId.ToString() + " and not for reward id: " + rewardId.ToString();
					messageCode = "Business.Commerce.Catalog.RewardAttributes.LoadByTypeNotHavingReward.RewardAttributesNotFound";
					messageParams.Add("#m#AttributeTypeId#m#", attributeTypeId);
					messageParams.Add("#m#RewardId#m#", rewardId);
				}
				else
					loaded = true;
			}
			catch(VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
			finally
			{
				parameters = null;
				sql = null;

				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		#endregion

		#endregion

		#region Interface Implementations
		/// <summary>
		/// Compare - used to implement the IComparer interface
		/// </summary>
		/// <param name="x">First Object</param>
		/// <param name="y">Second Object</param>
		public override int Compare(object x, object y)
		{
			string strOperation = "";
			int ret = 0;

			try
			{
				strOperation = "Looping through sort options";
				// The sort options are applied in the order they were added. The first option that
				// gives a non-zero result decides the order, and later options only break ties.
				foreach(SortOptions sort in sortOptions)
				{
					switch(sort)
					{
						// The Name and Description comparisons use string.CompareTo, which depends
						// on the current culture, and they throw if the left-hand value is null.
						case SortOptions.NameAsc:
							ret = ((RewardAttribute)x).Name.CompareTo(((RewardAttribute)y).Name);
							break;
						case SortOptions.NameDesc:
							ret = ((RewardAttribute)y).Name.CompareTo(((RewardAttribute)x).Name);
							break;
						case SortOptions.DescriptionAsc:
							ret = ((RewardAttribute)x).Description.CompareTo(((RewardAttribute)y).Description);
							break;
						case SortOptions.DescriptionDesc:
							ret = ((RewardAttribute)y).Description.CompareTo(((RewardAttribute)x).Description);
							break;
						case SortOptions.SeqNoAsc:
							// The SeqNo options read RewardAssociation and the AttributeTypeSeqNo
							// options read AttributeType, so those members must be filled on every
							// item being sorted.
							ret = ((RewardAttribute)x).RewardAssociation.SeqNo.CompareTo(((RewardAttribute)y).RewardAssociation.SeqNo);
							break;
						case SortOptions.SeqNoDesc:
							ret = ((RewardAttribute)y).RewardAssociation.SeqNo.CompareTo(((RewardAttribute)x).RewardAssociation.SeqNo);
							break;
						case SortOptions.AttributeTypeSeqNoAsc:
							ret = ((RewardAttribute)x).AttributeType.SeqNo.CompareTo(((RewardAttribute)y).AttributeType.SeqNo);
							break;
						case SortOptions.AttributeTypeSeqNoDesc:
							ret = ((RewardAttribute)y).AttributeType.SeqNo.CompareTo(((RewardAttribute)x).AttributeType.SeqNo);
							break;
					}
					if (ret != 0)
						break;
				}
				// With no sort options, or when every option ties, the method returns 0 and the
				// items are treated as equal.
				return ret;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", strOperation, true, false);
			}
		}

		#endregion
	}
}
