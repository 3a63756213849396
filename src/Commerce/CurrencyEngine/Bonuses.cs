using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine
{
	/// <summary>
	/// Class to handle the properties of a bonus collection
	/// </summary>
    public class Bonuses : VaultCollectionBase, Toolkit.iVaultDataCollection
	{
        /// <summary>
        /// Indicates the sort options
        /// </summary>
        public new enum SortOptions
        {
            /// <summary>
            /// Code ascendant
            /// </summary>
            CodeAsc = 1,

            /// <summary>
            /// Code descendant
            /// </summary>
            CodeDesc = 2,

            /// <summary>
            /// Description ascendant
            /// </summary>
            DescriptionAsc = 3,

            /// <summary>
            /// Description descendant
            /// </summary>
            DescriptionDesc = 4,

            /// <summary>
            /// BonusPoints ascendant
            /// </summary>
            BonusPointsAsc = 5,

            /// <summary>
            /// BonusPoints descendant
            /// </summary>
            BonusPointsDesc = 6,

            /// <summary>
            /// PointTypeName ascendant
            /// </summary>
            PointTypeNameAsc = 7,

            /// <summary>
            /// PointTypeName descendant
            /// </summary>
            PointTypeNameDesc = 8
        }

        ///<summary>
        ///Filter options names dictionary
        ///</summary>
        public new class FilterOptions : VaultCollectionBase.FilterOptions
        {
            static private System.Collections.Hashtable names;
            
            static FilterOptions()
            {
                // The base names table is cloned so that entries added for this collection do not
                // change the table shared through the base class.
                names = (System.Collections.Hashtable)Obvifen.PRIVAVEX.Vault.Toolkit.VaultCollectionBase.FilterOptions.Names.Clone();
            }
            
            static public System.Collections.Hashtable Names
            {
                get { return names; }
            }
            
            static public string GetName(int option)
            {
                // An unknown option gives "" rather than throwing.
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


        protected VaultFilter filter;
        protected bool loaded;

        /// <summary>
        /// Default constructor for the Bonus collection class.
        /// </summary>
        public Bonuses()
        {
            // The filter must exist before the two Build calls, which add to it. They are virtual,
            // so a derived class override runs before that class's own constructor body.
            this.filter = Factory.CurrentFactory.CreateBonusesFilter();
            BuildFilterParameters();
            BuildFilterCombinations();
        }
        
        /// <summary>
        /// Buids the parameters to add to the filter
        /// </summary>
        virtual protected void BuildFilterParameters()
        {
            return;
        }

        /// <summary>
        /// Buids the combinations to add to the filter
        /// </summary>
        virtual protected void BuildFilterCombinations()
        {
            // This registers the all-bonuses procedure with the filter. Load runs whatever
            // procedure name the filter returns.
            this.filter.Combinations.Add(this.SP_GETALLNAME, 0);
        }

        /// <summary>
        /// Stored procedures
        /// </summary>
        virtual protected string SP_GETALLNAME { get { return "GetBonusListAll"; } }


        /// <summary>
        /// Filter property
        /// </summary>
        virtual public VaultFilter Filter
        {
            get { return this.filter; }
        }

        /// <summary>
        /// Loaded property
        /// </summary>
        virtual public bool Loaded
        {
            get { return loaded; }
        }

        /// <summary>
		/// Adds a new bonus object to the collection
		/// </summary>
		/// <param name="bonus">Bonus object to add</param>
		/// <returns>returns the index of the new item</returns>
		virtual public int Add(Bonus bonus)
		{
			string procedureName = "";

			try
			{
				procedureName = "Adding Bonus object to collection";
				return base.List.Add(bonus);
			}
			catch(System.Exception exception)
			{
                throw new VaultException(exception, "", procedureName, true,false);
			}
		}

        virtual public void Load()
        {
            SqlAccessor sa = null;
            SqlDataReader dr = null;
            ArrayList parameters = null;
            string procedureName = "";

            try
            {
                //Setting the loaded flag for the collection to false and 
                //clearing message variables
                this.loaded = false;
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                //Clearing the contents of the collection
                base.Clear();

                procedureName = "Creating object instance";
                
                parameters = new ArrayList();

                string procedureCall = this.filter.GetProcedureParameters(ref parameters);

                // A filter error is reported as message 1000 with the filter's text, and no
                // database call is made.
                if (this.filter.MessageNumber != 0)
                {
                    this.messageNumber = 1000;
                    this.messageText = this.filter.MessageText;
                    this.messageCode = this.filter.MessageCode;
                    this.messageParams = this.filter.MessageParams;
                    return;
                }

                //Creating SqlAccessor object
                sa = new SqlAccessor(this.ConnectionStringKey);

                //Getting data
                procedureName = "Getting the data reader for the current filter.";
                dr = sa.RunSPReturnDataReader(procedureCall, ref parameters);


                //Loop through the data reader
                procedureName = "Looping thru the DataReader object.";
                this.Fill(dr);

                // Fill stopped on a bonus that reported an error. Bonuses read before it remain in
                // the list, but loaded stays false.
                if (this.messageNumber != 0)
                {
                    return;
                }


                //Checking the item count of the collection
                //Determining if the collection is loaded
                procedureName = "Checking the item count of the collection to determine if the collection is loaded.";
                // An empty result is message 1010, not an exception, and loaded stays false.
                if (base.List.Count == 0)
                {
                    this.messageNumber = 1010;
                    this.messageText = "No bonus matches the current selection.";
                    this.messageCode = "Business.Commerce.CurrencyEngine.Bonuses.Load.BonusesNotFound";
                }
                else
                {
                    loaded = true;
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", procedureName, true, false);
            }
            finally
            {
                // The reader is closed on every path, including a filter-free early return after
                // it was opened.
                if (dr != null)
                {
                    dr.Close();
                }
                dr = null;
            }
        }


		/// <summary>
		/// Saving is not supported
		/// </summary>
        virtual public void Save()
		{
			// The collection is read-only. Each Bonus is saved on its own.
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Fills the collection based on a datareader object
		/// </summary>
		/// <param name="reader">SqlDataReader</param>
		virtual protected void Fill(SqlDataReader reader)
		{
			string procedureName = "";
			Bonus bonus = null;

			try
			{
				procedureName = "Filling bonus objects.";
				while(reader.Read())
				{
					procedureName = "Creating Bonus.";
					// The factory creates the object, so a derived Bonus type can be filled here
					// instead of Bonus itself.
					bonus = Factory.CurrentFactory.CreateBonus();

					procedureName = "Setting values for new Bonus.";
					bonus.SetValues(reader);
					if(bonus.MessageNumber != 0)
					{
						this.messageNumber = 1000;
                        this.messageText = bonus.MessageText;
                        this.messageCode = bonus.MessageCode;
                        this.messageParams = bonus.MessageParams;
						return;
					}

					procedureName = "Adding bonus to collecton.";
					Add(bonus);
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex);
				throw ex;
			}
			catch (System.Exception ex)
			{
				throw new VaultException(ex, "", procedureName, true, false);
			}
			finally
			{
				bonus = null;
			}
		}

		/// <summary>
		/// OBSOLETE - Clears the filter and loads all the Bonus items.
		/// </summary>
        [System.Obsolete("Clear filter and call Load() instead")]
        virtual protected void LoadAll()
		{
			string procedureName = "";
			try
			{
                procedureName = "Obsolete method called, delegating the call to Load()";
                // The filter is cleared first so Load runs without any previously set filter
                // values.
                this.filter.Clear();
                this.Load();
			}
			catch (VaultException ex)
			{
				ex.Handle(ex);
				throw ex;
			}
			catch (System.Exception ex)
			{
                throw new VaultException(ex, "", procedureName, true, false);
			}
		}


		/// <summary>
		/// Compares two objects based on the current list of SortOptions
		/// of the collection
		/// </summary>
		/// <param name="x">Object to compare</param>
		/// <param name="y">Object to compare</param>
		/// <returns>For ascendant: (-1) less than, (0) euqal to (1) greater than. For descendant: (1) less than, (0) equal to (-1) greater than</returns>
		public override int Compare(object x, object y){
			string procedureName = "";
			try
			{
				int result = 0;
				procedureName = "Looping through sort options";
				// Options act as tie-breakers in list order. With CodeAsc then BonusPointsDesc,
				// two bonuses both coded "A" with 5 and 10 points compare on points next, and the
				// 10-point bonus sorts first.
				foreach(SortOptions option in this.sortOptions)
				{
					switch(option)
					{
                        case SortOptions.PointTypeNameAsc:
                            result = ((Bonus)x).PointTypeName.CompareTo(((Bonus)y).PointTypeName);
                            break;
                        // Descending options swap the operands instead of negating the result.
                        case SortOptions.PointTypeNameDesc:
                            result = ((Bonus)y).PointTypeName.CompareTo(((Bonus)x).PointTypeName);
                            break;
						case SortOptions.CodeAsc:
							result = ((Bonus)x).Code.CompareTo(((Bonus)y).Code);
							break;
						case SortOptions.CodeDesc:
							result = ((Bonus)y).Code.CompareTo(((Bonus)x).Code);
							break;
						case SortOptions.DescriptionAsc:
							result = ((Bonus)x).Description.CompareTo(((Bonus)y).Description);
							break;
						case SortOptions.DescriptionDesc:
							result = ((Bonus)y).Description.CompareTo(((Bonus)x).Description);
							break;
						case SortOptions.BonusPointsAsc:
							result = ((Bonus)x).BonusPoints.CompareTo(((Bonus)y).BonusPoints);
							break;
						case SortOptions.BonusPointsDesc:
							result = ((Bonus)y).BonusPoints.CompareTo(((Bonus)x).BonusPoints);
							break;
					}

					// The first non-zero result decides. If all options tie, or sortOptions is
					// empty, the result is 0 and the two are treated as equal.
					if(result != 0)
					{
						break;
					}
				}
				return result;
			}
			catch(System.Exception ex)
			{
				throw new VaultException(ex, "", procedureName, true, false);
			}
		} 

	}
}
