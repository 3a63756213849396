/*
 * Holds a list of FeeType objects loaded by one stored procedure call and then searched or sorted
 * in memory. The constructor gets a filter from the factory and registers GetFeeTypeListAll as a
 * combination on it. Load asks the filter for a procedure and its parameters, runs it, and Fill
 * builds one FeeType per row through the factory and SetValues. Problems are reported through the
 * inherited message fields rather than exceptions: 1000 for filter or row errors and 1010 for an
 * empty result. Compare orders items by the inherited sortOptions, and Save always throws
 * NotSupportedException.
 */
#region

using System;
using System.Collections;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

#endregion

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Accounting
{
  public class FeeTypes : VaultCollectionBase, iVaultDataCollection
  {
    #region Stored Procedure Names

    /// <summary>
    /// Gets the name of the SP_GETALL.
    /// </summary>
    /// <value>The name of the SP_GETALL.</value>
    protected virtual string SP_GETALLNAME
    {
      get { return "GetFeeTypeListAll"; }
    }

    #endregion

    #region Filter

    public class FilterOptions : VaultCollectionBase.FilterOptions
    {
      public FilterOptions()
        : base()
      {
      }

      /// <summary>
      /// Each derived filter keeps its own table of option names, separate from the base table.
      /// </summary>
      private static Hashtable names;

      static FilterOptions()
      {
        // The base table is cloned so that names added to this copy do not appear in
        // VaultCollectionBase.FilterOptions.Names.
        names = (Hashtable) VaultCollectionBase.FilterOptions.Names.Clone();
      }

      /// <summary>
      /// Gets the names.
      /// </summary>
      /// <value>The names.</value>
      public new static Hashtable Names
      {
        get { return names; }
      }

      /// <summary>
      /// Gets the name.
      /// </summary>
      /// <param name="option">The option.</param>
      public static string GetName(int option)
      {
        // An unknown option number yields an empty string rather than an exception.
        if (names.ContainsKey(option))
        {
          return (string) names[option];
        }
        else
        {
          return "";
        }
      }
    }

    #endregion

    #region Sort

    public enum SortOptions
    {
      /// <summary>
      /// Values start at 1; any value not listed here makes Compare treat the pair as equal for
      /// that option.
      /// </summary>
      CodeAsc = 1,
      CodeDesc = 2,
      NameAsc = 3,
      NameDesc = 4,
      DescriptionAsc = 5,
      DescriptionDesc = 6
    }

    #endregion

    #region Fields

    /// <summary>
    /// The filter
    /// </summary>
    protected VaultFilter filter;

    /// <summary>
    /// The loaded
    /// </summary>
    protected bool loaded = false;

    #endregion

    #region Constructors

    public FeeTypes()
    {
      // The filter must exist before the two build calls below, because BuildFilterCombinations
      // adds to filter.Combinations.
      filter = Factory.CurrentFactory.CreateFeeTypesFilter();

      BuildFilterParameters();
      BuildFilterCombinations();
    }

    #endregion

    #region Properties

    public FeeType this[int index]
    {
      get { return (FeeType) List[index]; }
    }

    public virtual VaultFilter Filter
    {
      get { return filter; }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="FeeTypes" /> is loaded.
    /// </summary>
    /// <value><c>true</c> if loaded; otherwise, <c>false</c>.</value>
    public virtual bool Loaded
    {
      get { return loaded; }
    }

    #endregion

    #region Filter Parameters

    /// <summary>
    /// No filter parameters are defined, so only the parameterless combination below is available
    /// unless a subclass adds more.
    /// </summary>
    protected virtual void BuildFilterParameters()
    {
    }

    protected virtual void BuildFilterCombinations()
    {
      // GetFeeTypeListAll is the only combination registered here, and it is the procedure Load's
      // filter can resolve to.
      filter.Combinations.Add(SP_GETALLNAME, 0);
    }

    #endregion

    #region Filling

    /// <summary>
    /// Fills the specified reader.
    /// </summary>
    /// <param name="reader">The reader.</param>
    protected virtual void Fill(System.Data.SqlClient.SqlDataReader reader)
    {
      string errMsg = "";

      FeeType feeType = null;

      try
      {
        errMsg = "Filling FeeType objects.";

        #region Filling FeeType objects from datareader.

        while (reader.Read())
        {
          #region Creating new FeeType object

          errMsg = "Creating FeeType.";

          feeType = Factory.CurrentFactory.CreateFeeType();

          #endregion

          #region Setting values for current row

          errMsg = "Setting values for new FeeType.";

          feeType.SetValues(reader);
          // Stops at the first row that leaves an error on its item. Rows read before it stay in
          // the list, and the collection reports 1000 with that item's text and code.
          if (feeType.MessageNumber != 0)
          {
            messageNumber = 1000;
            messageText = feeType.MessageText;
            messageCode = feeType.MessageCode;
            // Takes over the item's own messageParams object instead of copying its entries.
            messageParams = feeType.MessageParams;
            return;
          }

          #endregion

          #region Add FeeType object to collection

          errMsg = "Adding FeeType to collection.";

          // Add clears the collection's message fields, which is harmless here because the item's
          // message was checked just above.
          Add(feeType);

          #endregion
        }

        #endregion
      }
      catch (VaultException exc)
      {
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
      finally
      {
        feeType = null;
      }
    }

    #endregion

    #region Retrieval

    /// <summary>
    /// Finds the by id.
    /// </summary>
    /// <param name="feeTypeID">The fee type ID.</param>
    public virtual FeeType FindById(int feeTypeID)
    {
      string errMsg = "Searching for FeeType by feeTypeID.";

      try
      {
        messageNumber = 0;
        messageText = "";
        messageCode = "";
        messageParams.Clear();

        // Linear scan of the items already loaded; the database is not queried. Returns the first
        // match, or null when none matches.
        foreach (FeeType item in this)
        {
          if (item.FeeTypeID == feeTypeID)
            return item;
        }

        return null;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    /// <summary>
    /// Finds the by code.
    /// </summary>
    /// <param name="code">The code.</param>
    public virtual FeeType FindByCode(string code)
    {
      string errMsg = "Searching for FeeType by Code.";

      try
      {
        messageNumber = 0;
        messageText = "";
        messageCode = "";
        messageParams.Clear();

        foreach (FeeType item in this)
        {
          // Uses exact, case-sensitive string equality, and loaded codes are not trimmed, so "ab"
          // does not match "AB".
          if (item.Code == code)
            return item;
        }

        return null;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    #endregion

    #region Load

    public virtual void Load()
    {
      SqlAccessor accessor = null;
      System.Data.SqlClient.SqlDataReader reader = null;
      ArrayList parameters = null;

      string errMsg = "";

      try
      {
        loaded = false;
        messageNumber = 0;
        messageText = "";
        messageCode = "";
        messageParams.Clear();

        // Resets the state and empties the list first, so a reload replaces the earlier items
        // instead of appending to them.
        Clear();

        errMsg = "Creating object instance";

        parameters = new ArrayList();

        string procedure = filter.GetProcedureParameters(ref parameters);

        // A filter error is copied over as 1000 before any query runs, and loaded stays false.
        if (filter.MessageNumber != 0)
        {
          messageNumber = 1000;
          messageText = filter.MessageText;
          messageCode = filter.MessageCode;
          messageParams = filter.MessageParams;
          return;
        }

        accessor = new SqlAccessor(ConnectionStringKey);

        errMsg = "Getting the data reader for the current filter.";

        reader = accessor.RunSPReturnDataReader(procedure, ref parameters);

        errMsg = "Fill the collection from the reader.";

        Fill(reader);

        // Fill reported a bad row, so the partly filled list is kept and loaded stays false.
        if (messageNumber != 0)
        {
          return;
        }

        errMsg = "Checking the item count of the collection to determine if the collection is loaded.";
        // An empty result is not an exception: it sets 1010 and leaves loaded false.
        if (List.Count == 0)
        {
          messageNumber = 1010;
          messageText = "No FeeTypes match the current selection.";
          messageCode = "Business.Accounting.FeeTypes.Load.FeeTypesNotFound";
        }
        else
        {
          loaded = true;
        }
      }
      catch (VaultException exc)
      {
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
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

    #endregion

    #region Adding

    public virtual int Add(FeeType feeType)
    {
      string errMsg = "";

      try
      {
        messageNumber = 0;
        messageText = "";
        messageCode = "";
        messageParams.Clear();

        errMsg = "Adding FeeType object to collection";

        // Returns the index the item was stored at, as given by the underlying list.
        return List.Add(feeType);
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    #endregion

    #region Saving

    public virtual void Save()
    {
      messageNumber = 0;
      messageText = "";
      messageCode = "";
      messageParams.Clear();

      // The collection cannot be saved as a whole; the message fields are cleared and then an
      // exception is thrown every time.
      throw new NotSupportedException();
    }

    #endregion

    public override int Compare(object x, object y)
    {
      string errMsg = "";

      int retVal = 0;

      try
      {
        errMsg = "Looping through sort options";

        // Sort options are applied in list order, and the first nonzero result decides the order.
        // For example, with [NameAsc, CodeDesc] and two items both named "Fee" with codes "A" and
        // "B", NameAsc gives 0, so CodeDesc places "B" first. With no options the result is 0.
        foreach (SortOptions option in sortOptions)
        {
          switch (option)
          {
            case SortOptions.CodeAsc:
              retVal = ((FeeType) x).Code.CompareTo(((FeeType) y).Code);
              break;

            case SortOptions.CodeDesc:
              retVal = ((FeeType) y).Code.CompareTo(((FeeType) x).Code);
              break;

            case SortOptions.NameAsc:
              retVal = ((FeeType) x).Name.CompareTo(((FeeType) y).Name);
              break;

            case SortOptions.NameDesc:
              retVal = ((FeeType) y).Name.CompareTo(((FeeType) x).Name);
              break;
            case SortOptions.DescriptionAsc:
              retVal = ((FeeType) x).Description.CompareTo(((FeeType) y).Description);
              break;

            case SortOptions.DescriptionDesc:
              retVal = ((FeeType) y).Description.CompareTo(((FeeType) x).Description);
              break;

            default:
              retVal = 0;
              break;
          }

          if (retVal != 0)
          {
            break;
          }
        }

        return retVal;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }
  }
}
