using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;



namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog {
	/// <summary>
	/// Defines a collection of RewardCustomAttribute objects.
	/// </summary>
	public  class RewardCustomAttributes : VaultCollectionBase, iVaultDataCollection {
    #region Constants
    /// String defines AwardID parameter for the catalog stored procedures
    private const string AWARDIDPARAMETER = "@AwardID";
    private const string ATTRIBUTETYPEIDPARAMETER = "@CustomAttributeTypeID";
    private const string NAMEPARAMETER = "@Name";
    private const string CODEPARAMETER = "@Code";
    private const string DESCRIPTIONPARAMETER = "@Description";
    private const string SEQNOPARAMETER = "@SequenceNo";
    #endregion

    #region Sort Options Enum
    /// <summary>
    /// Valid options for sorting the collection of attributes
    /// </summary>
    public enum SortOptions {
			/// <summary>
			/// Name ascending order
			/// </summary>
			NameAsc = 1,
			/// <summary>
			/// Name descending order
			/// </summary>
			NameDesc = 2,
			/// <summary>
			/// Description ascending order
			/// </summary>
			DescriptionAsc = 3, 
			/// <summary>
			/// Description descending order
			/// </summary>
			DescriptionDesc = 4, 
			/// <summary>
			/// Sequence number ascending order
			/// </summary>
			SeqNoAsc = 5, 
			/// <summary>
			/// Sequence number descending order
			/// </summary>
			SeqNoDesc = 6, 
			/// <summary>
			/// Attribute Type Sequence number ascending order
			/// </summary>
			AttributeTypeSeqNoAsc = 7, 
			/// <summary>
			/// Attribute Type Sequence number descending order
			/// </summary>
			AttributeTypeSeqNoDesc = 8,
		} 
    #endregion
    #region Class Data Members

    /// <summary>
    /// Gets the stored procedure name for retrieving data
    /// </summary>
    protected virtual string SP_GETBYREWARDNAME { get { return "LoyaltyHQ.GetCustomAttributeListByAward";} }


    /// <summary>
    /// Identifies the attribute type to filter on.
    /// </summary>
    protected int attributeTypeId = 0;
    /// <summary>
    /// Identifies the Award or Reward to filter on
    /// </summary>
    protected int rewardId = 0;

    /// <summary>
    /// True to reverse the filter and select everything but the rewardid
    /// </summary>
    protected bool notRewardIdFilter = false;

    /// <summary>
    /// True to load children objects as well as the reward attributes.
    /// </summary>
    protected bool loadChildren = false;
		
    /// <summary>
    /// True if a load is performed and data was retrieved
    /// </summary>
    protected bool loaded = false;

    /// <summary>
    /// Will be true if the collection contains any 1FS Customizations.
    /// </summary>
    protected bool has1FSCustomAttributes = false;

    #endregion
		
    /// <summary>
    /// Contructor
    /// </summary>
    public RewardCustomAttributes() {
      // Compare loops over sortOptions, so it must never be null.
      sortOptions = new ArrayList();
    }


    /// <summary>
    /// Just returns a rewardattribute object from the collection.
    /// </summary>
    public RewardCustomAttribute this[int index]
    {
      get { return (RewardCustomAttribute)List[index]; }
    }

    /// <summary>
    /// Gets a value indicating whether the collection has any 1FS Custom Attribute types
    /// </summary>
    public bool Has1FSCustomAttributes
    {
      get { return has1FSCustomAttributes; }
    }

    /// <summary>
    /// Identifies an attribute type as a filter.
    /// </summary>
    public virtual int RewardAttributeTypeIdFilter {
      get { return attributeTypeId; }
      set { attributeTypeId = value; }
   }

    /// <summary>
		/// Identifies a reward id as a filter
		/// </summary>
		public virtual int RewardIdFilter {
			get {return rewardId;}
			set {rewardId = value;}
		}


		public virtual string CompareCode 
    {
			get { 
				string str = "";

				// This sorts the collection itself, and the order stays changed after the getter
				// returns. Items must derive from RewardAttribute and have AttributeType set,
				// which Load(true) does.
				AddSort(SortOptions.AttributeTypeSeqNoAsc);
				Sort();
				ClearSort();

				foreach (RewardAttribute rwdAtt in this) 
        {
					if (rwdAtt.Selected) {
						// Codes of selected items are joined with "|" and no leading separator.
						// Selected codes X and Y give "X|Y", and none selected gives "".
						if (str.Length == 0)
							str += rwdAtt.Code;
						else
							str = str + "|" + rwdAtt.Code;
					}
				}
				return str; 
			}
    }		

		#region Properties


		/// <summary>
		/// Gets whether the collection has been loaded or not
		/// </summary>
		public virtual bool Loaded
		{
			get { return loaded; }
		}


		/// <summary>
		/// Set true to pull back everything other than the rewardid specified.
		/// </summary>
		public virtual bool NotRewardIdFilter
		{
			get { return notRewardIdFilter; }
			set { notRewardIdFilter = value; }
		}
		#endregion

		/// <summary>
		/// Add a RewardAttribute object to the collection
		/// </summary>
		/// <param name="rewardAttribute">a RewardAttribute object</param>
		public virtual void Add(RewardCustomAttribute rewardAttribute) {
				InnerList.Add(rewardAttribute);
		}
		
		

    /// <summary>
    /// Loads the object and does not load children
    /// </summary>
    public virtual void Load() {
      LoadByReward();
    }
		
    
    /// <summary>
    /// Loads the object
    /// </summary>
    /// <param name="loadChildObjects"></param>
    public virtual void Load(bool loadChildObjects) {
      string tempMethodStep = "";

			try {
                tempMethodStep = "Calling Load";
                // This must be set before Load runs, because Fill reads loadChildren to decide
                // whether to load attribute types and properties.
                this.loadChildren = loadChildObjects;
                this.Load();
				if (loadChildObjects) {
					//go thru reward attribute objects marked to load children to import reward attribute types
					if (this.messageNumber == 0) {
						foreach (RewardCustomAttribute rwdAttrib in List) {
							rwdAttrib.AttributeType = Commerce.Catalog.Factory.CurrentFactory.CreateRewardAttributeType();
							rwdAttrib.AttributeType.AttributeTypeId = rwdAttrib.CustomAttributeTypeId;
							rwdAttrib.AttributeType.Load();
							rwdAttrib.Properties = GetRewardCustomAttributeProperties(rwdAttrib.RewardCustomAttributeId);
						}
					}
				}
				// This runs even without child objects. In that case Properties may be null, which
				// SetCustomAttributeType checks for.
				this.SetCustomAttributeType();
			} catch(Exception ex) {
				throw new VaultException(ex, "", tempMethodStep, true, false);
			}


    }


    #region Fill method


    /// <summary>
    /// Fills the collection with reward attributes
    /// </summary>
    /// <param name="reader"> The reader which holds the records</param>
    protected virtual void Fill(SqlDataReader reader) {
      string tempMethodStep = "";
      RewardCustomAttribute rewardAttribute = null;
      RewardAttributeTypes attributeTypes = null;
      try {
        if (loadChildren) {
					tempMethodStep = "Filling associated reward attribute types";
					// The full type list is loaded once and passed to every row, so a row does not
					// load its own types.
					attributeTypes = Commerce.Catalog.Factory.CurrentFactory.CreateRewardAttributeTypes ();
					attributeTypes.Load();
				}

				tempMethodStep = "Filling reward attribute objects.";
        while (reader.Read()) {
	  			rewardAttribute = Commerce.Catalog.Factory.CurrentFactory.CreateRewardCustomAttribute ();
					rewardAttribute.SetValues (reader);
					//if filtering on a reward id, set the reward column - not set when returning all records
					if ((rewardId > 0) && !notRewardIdFilter && rewardAttribute.RewardAssociation != null)
						rewardAttribute.RewardAssociation.SetValues (reader);

					if (loadChildren) {
						// The step text names the attribute, so a wrapped exception shows which
						// row failed.
						tempMethodStep = "Filling reward attribute type associated with reward attribute: " + rewardAttribute.RewardCustomAttributeId.ToString();
						rewardAttribute.FillAssociations(ref attributeTypes);
						rewardAttribute.Properties = GetRewardCustomAttributeProperties(rewardAttribute.RewardCustomAttributeId);
					}
					this.InnerList.Add(rewardAttribute);            
				}
			} catch (VaultException ex) {
				ex.Handle(ex, "");
				throw ex;
			} catch (Exception ex) {
				throw new VaultException(ex, "", tempMethodStep, true, false);
			}		
			finally
			{
				if (rewardAttribute != null)
					rewardAttribute = null;
				if (attributeTypes != null)
					attributeTypes = null;
			}
    } // method


    #endregion




    #region LoadBy methods
    /// <summary>
    /// Loads reward attributes based on the rewardid set.
    /// </summary>
    protected virtual void LoadByReward()
    {
      string tempMethodStep = ""; //to keep track of method steps
			SqlDataReader dataReader = null;
			SqlAccessor objAccessor = null;
			ArrayList parameters = null;

			try {
                // Clearing items and message state first keeps repeated loads from adding to old
                // results or messages.
                this.Clear(); 
                this.messageNumber = 0; this.messageText = ""; this.messageCode = "";
                this.messageParams.Clear();

                tempMethodStep = "Creating instances of objects";
                objAccessor = new SqlAccessor(ConnectionStringKey);
                parameters = new ArrayList();
                tempMethodStep = "Retrieving data";
                // The size of 4 is the byte width of the int reward id.
                parameters.Add(new SqlAccessor.Parameter(AWARDIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.rewardId, 4));

                dataReader = (SqlDataReader)objAccessor.RunSPReturnDataReader(SP_GETBYREWARDNAME, ref parameters); 
                Fill(dataReader);

                // An empty result is not thrown. Callers must check Loaded or messageNumber 1010.
                if (this.Count == 0) 
                {
                    this.loaded = false; this.messageNumber = 1010; 
                    this.messageText = "No reward attribute records were found for reward id: " + this.rewardId.ToString();
                    this.messageCode = "Business.Commerce.Catalog.RewardAttributes.LoadByReward.RewardAttributesNotFound";
                    this.messageParams.Add("#m#RewardId#m#", this.rewardId);
                } 
                else
                    this.loaded = true; //data was retrieved
			} catch (VaultException ex) {
				ex.Handle(ex, "");
				throw ex;
			} catch (Exception ex) {
				throw new VaultException(ex, "", tempMethodStep, true, false);
			}
			finally {
				parameters = null;
				objAccessor = null;
				if (dataReader != null) {
					// The reader is closed here on both success and failure, so the connection it
					// holds is released.
					dataReader.Close();
					dataReader = null;
				}
			}

    }

    #endregion LoadBy methods

    /// <summary>
    /// Get the reward customer attributes by type
    /// </summary>
    /// <param name="CustomizationAttributeType">Type of Attribute</param>
    /// <returns>Reward Custom Attributes</returns>
    public RewardCustomAttributes GetRewardCustomerAttributesByType(string CustomizationAttributeType)
    {
      RewardCustomAttributes custAttribute = Factory.CurrentFactory.CreateRewardCustomAttributes();
      
      foreach (RewardCustomAttribute rwdAttrib in List)
      {
        // The match is exact and case-sensitive, and AttributeType must be set. The new collection
        // holds the same item instances.
        if (rwdAttrib.AttributeType.Code == CustomizationAttributeType)
        {
          custAttribute.List.Add(rwdAttrib);          
        }
      }
      return custAttribute;
    }

		public override int Compare(object x, object y) 
		{

			string tempMethodStep = "";
			int compare = 0;

			try {

			tempMethodStep = "Looping through sort options";
				// Sort options are applied in the order they were added. A later option decides
				// only when all earlier ones tie, and if all tie the result is 0.
				foreach (SortOptions i in this.sortOptions) 
				{

					switch (i) {
						case SortOptions.NameAsc:
							compare = ((RewardAttribute)x).Name.CompareTo(((RewardAttribute)y).Name);
							break;
						case SortOptions.NameDesc:
							compare = ((RewardAttribute)y).Name.CompareTo(((RewardAttribute)x).Name);
							break;
						case SortOptions.DescriptionAsc:
							compare = ((RewardAttribute)x).Description.CompareTo(((RewardAttribute)y).Description);
							break;
						case SortOptions.DescriptionDesc:
							compare = ((RewardAttribute)y).Description.CompareTo(((RewardAttribute)x).Description);
							break;
						case SortOptions.SeqNoAsc:
							compare = ((RewardAttribute)x).RewardAssociation.SeqNo.CompareTo(((RewardAttribute)y).RewardAssociation.SeqNo);
							break;
						case SortOptions.SeqNoDesc:
							compare = ((RewardAttribute)y).RewardAssociation.SeqNo.CompareTo(((RewardAttribute)x).RewardAssociation.SeqNo);
							break;
						case SortOptions.AttributeTypeSeqNoAsc:
							compare = ((RewardAttribute)x).AttributeType.SeqNo.CompareTo(((RewardAttribute)y).AttributeType.SeqNo);
							break;
						case SortOptions.AttributeTypeSeqNoDesc:
							compare = ((RewardAttribute)y).AttributeType.SeqNo.CompareTo(((RewardAttribute)x).AttributeType.SeqNo);
							break;

					}
					if (compare != 0)
						break;
				}
				return compare;
			} catch(Exception ex) {
				throw new VaultException(ex, "", tempMethodStep, true, false);
			}

		}


		#region Private Helper methods
		private class DuplicateKeyComparer : IComparer<int> {
			public int Compare(int x, int y) {
				int c = x.CompareTo(y);
				return c == 0 ? -1 : c;
			}
		}

		private RewardCustomAttributeProperties GetRewardCustomAttributeProperties(int customAttributeId) {
			RewardCustomAttributeProperties rwdProp = 
				Commerce.Catalog.Factory.CurrentFactory.CreateRewardCustomAttributeProperties();
			// There is one properties query per attribute, so loading children costs a round trip
			// for each row.
			rwdProp.Filter.Add (1, customAttributeId);
			rwdProp.Load ();
			return rwdProp;
		}

		private RewardCustomAttribute GetAttributeObjectByProperties (RewardCustomAttribute attribute) {
			if (attribute.AttributeType.Code == "") {
				foreach (RewardCustomAttributeProperty prop in attribute.Properties) {
					if (prop.Name == "FORPOINTCONVERSION" && prop.Value.ToUpper () == "TRUE") {
					}
				}
			}
			return attribute;
		}

		/// <summary>
		/// Set the object type for those attributes that are special cases
		/// </summary>
		private void SetCustomAttributeType () {
			if (List.Count > 0) {
				//make sure we have validated customizations for some translations and 
				//validate proper type for those that trigger it
				int attCount;
				RewardCustomAttribute attrib;
				for	(attCount = 0;attCount < List.Count;attCount++) {

					attrib = (RewardCustomAttribute)List[attCount];
					if (attrib.CustomAttributeTypeCode.ToUpper () == "CUSTOMIZATION") {

						// The display wrapper is built from the original attrib, so if a
						// point-conversion property is also found below, that wrapper replaces
						// this one while has1FSCustomAttributes stays true.
						List[attCount] = new RewardCustomAttributeDisplay (attrib);
						has1FSCustomAttributes = true;

					}

					if (attrib.Properties != null) {
						foreach (RewardCustomAttributeProperty prop in attrib.Properties) {
							if(prop.Name.ToUpper() == "POINTSPERCURRENCYUNIT") {
								List[attCount] = new RewardCustomAttributePointConversion(attrib);
								break;
							}
						}
					}
				}

				//go thru and move the validated customizations to the end
				//we could sort below...but that might add to the sorting load on them...this is
				//very simple!
				int neg = int.MinValue;
				SortedList <int, RewardCustomAttribute> attribsSorted = new SortedList<int,RewardCustomAttribute>(new DuplicateKeyComparer());
				foreach (RewardCustomAttribute atrb in List) {
					if (atrb is RewardCustomAttributeDisplay) {
						RewardCustomAttributeDisplay dAtrib = (RewardCustomAttributeDisplay)atrb;
						attribsSorted.Add (dAtrib.DisplaySeq, dAtrib);
					} else {
						attribsSorted.Add (neg++, atrb);
					}
				}

				// Each item is removed and re-appended in key order, so the list is rebuilt as
				// the rest in their order, then displays by DisplaySeq. Example: [A, D(seq 2), B]
				// gives keys MinValue, 2, MinValue+1 and ends as [A, B, D].
				foreach (KeyValuePair<int, RewardCustomAttribute> kp in attribsSorted) {
					if (kp.Value is RewardCustomAttributeDisplay) {
						RewardCustomAttributeDisplay vAtrib = 
							(RewardCustomAttributeDisplay)kp.Value;
						List.Remove (kp.Value);
						// Inactive display items are removed and never re-added, so they drop out
						// of the collection.
						if (vAtrib.ActiveFl)
							List.Add (kp.Value);
					} else {
						List.Remove (kp.Value);
						List.Add (kp.Value);
					}
				}

			}
		}
		#endregion Private Helper methods
	}
}
