using System;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
    public class Sources : VaultCollectionBase, iVaultDataCollection
    {

        public Sources() { }

        #region SP_
        protected virtual string SP_GETALLNAME
        {
            get { return "GetSourceListAll"; }
        }
        #endregion stored proc names

        #region Methods
        /// <summary>
        /// add a Source to the collection. returns the index of the item added.
        /// </summary>
        /// <param name="source">The source to add.</param>
        /// <returns>The index of the item added.</returns>
        public virtual int Add(Source source)
        {
            string methodName = "";
            try
            {
                methodName = "Adding source object to collection";
                return List.Add(source);
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }

        /// <summary>
        /// Retrieves the source with the given Id.
        /// </summary>
        /// <param name="sourceId">The source Id to retrieve.</param>
        /// <returns>Returns an instance of Source that matches the source Id passed in.  Returns
        /// null if the source is not found.</returns>
        public virtual Source FindById(int sourceId)
        {
            string methodName = "";
            try
            {
                methodName = "Getting source by Id";
                foreach (Source source in InnerList)
                    if (source.SourceId == sourceId)
                        return source;
                return null;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }

        /// <summary>
        /// Loads all of the sources.  Clears out the previous collection first.
        /// </summary>
        public virtual void Load()
        {
            string methodName = "";            
            try
            {
                LoadAll();
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }            
        }

        /// <summary>
        /// Sort options for the collection of sources.
        /// </summary>
        public enum SortOptions : int
        {
            /// <summary>
            /// Sets the collection to be sorted by name in an ascending order.
            /// </summary>
            NameAsc = 1,

            /// <summary>
            ///  Sets the collection to be sorted by name in a descending order.
            /// </summary>
            NameDesc = 2,

            /// <summary>
            /// Sets the collection to be sorted by code in an ascending order.
            /// </summary>
            CodeAsc = 3,

            /// <summary>
            /// Sets the collection to be sorted by code in a descending order.
            /// </summary>
            CodeDesc = 4,

            /// <summary>
            ///  Sets the collection to be sorted by description in an ascending order.
            /// </summary>
            DescriptionAsc = 5,

            /// <summary>
            /// Sets the collection to be sorted by Description in a descending order.
            /// </summary>
            DescriptionDesc = 6
        }

        /// <summary>
        /// Loads all of the sources.  Clears out the previous collection first.
        /// </summary>
        protected virtual void LoadAll()
        {
            string methodName = "";
            SqlDataReader reader = null;
            SqlAccessor sqlAccessor = null;
            System.Collections.ArrayList parameter = null;
            try
            {
                this.Clear();
                messageNumber = 0;

                methodName = "Getting sources";
                sqlAccessor = new SqlAccessor(ConnectionStringKey);
                parameter = new System.Collections.ArrayList();

                methodName = "Retrieving all sources.";
                reader = sqlAccessor.RunSPReturnDataReader(SP_GETALLNAME, ref parameter);

                InnerList.Clear();
                while (reader.Read())
                {

                    Source source = Factory.CurrentFactory.CreateSource();
                    source.SetValues(reader);
                    Add(source);

                }

                if (this.Count == 0)
                {
                    messageNumber = 1010;
                    messageText = "No previous source items exist.";
                    messageCode = "Business.Commerce.Sources.LoadAll.SourceItemNotFound";
                }
            }
            catch (VaultException vaultEx)
            {
                vaultEx.Handle(vaultEx);
                throw vaultEx;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
            finally
            {
                sqlAccessor = null;
                parameter = null;
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
            }
        }

        /// <summary>
        /// Compares two sources using the sort options in order.
        /// </summary>
        /// <param name="x">The first Source to compare.</param>
        /// <param name="y">The second Source to compare.</param>
        /// <returns>An integer giving the relative order of the two sources.</returns>
        public override int Compare(object x, object y)
        {
            string methodName = "";
            int returnValue = 0;
            try
            {
                methodName = "Looping through sort options";
                foreach (SortOptions sortOption in sortOptions)
                {
                    switch (sortOption)
                    {
                        case SortOptions.NameAsc:
                            returnValue = ((Source)x).Name.CompareTo(((Source)y).Name);
                            break;
                        case SortOptions.NameDesc:
                            returnValue = ((Source)y).Name.CompareTo(((Source)x).Name);
                            break;
                        case SortOptions.CodeAsc:
                            returnValue = ((Source)x).Code.CompareTo(((Source)y).Code);
                            break;
                        case SortOptions.CodeDesc:
                            returnValue = ((Source)y).Code.CompareTo(((Source)x).Code);
                            break;
                        case SortOptions.DescriptionAsc:
                            returnValue = ((Source)x).Description.CompareTo(((Source)y).Description);
                            break;
                        case SortOptions.DescriptionDesc:
                            returnValue = ((Source)y).Description.CompareTo(((Source)x).Description);
                            break;
                    }
                    if (returnValue != 0)
                        break;
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodName);
            }
        }
        #endregion method
    }
}
