/*
 * Holds a list of Address objects read from the database for the selection described by a filter.
 * Load resets the status and the list, then asks the filter for a procedure name and its
 * parameters. It runs that procedure through SqlAccessor and hands the reader to Fill, which
 * builds one Address per row through the current Factory. Problems found along the way are
 * reported through messageNumber, messageText and messageCode rather than thrown. Compare orders
 * items by the sortOptions list, with each later option breaking ties left by the earlier ones.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership {
	public class Addresses: VaultCollectionBase ,iMessageReporter ,iVaultDataCollection{
		#region Properties
		#region Instance Members
		public virtual VaultFilter Filter{
			get{
				return filter;
			}
		}
		public bool Loaded{
			get{ return loaded; }
		}

		protected virtual string SP_GETCUSTOMERADDRESSESALL{
			get{ return "GetCustomerAddressesAll"; }
		}
		#endregion

		#region Member Variables
		private const string CUSTOMERIDPARAM = "@CustomerID";
		protected VaultFilter filter;
		protected bool loaded;
		#endregion
		#endregion

		#region Constructors
		/// <summary>
		/// The filter must exist before the two Build calls, because both add entries to it.
		/// </summary>
		public Addresses(){
			filter = Factory.CurrentFactory.CreateAddressesFilter();
			BuildFilterParameters();
			BuildFilterCombinations();
		}
		#endregion

		#region Methods
		#region Instance Members
		#region Collection Members
		/// <summary>
		/// Returns the index the address received in the list; any failure is rethrown as a
		/// VaultException carrying the step description.
		/// </summary>
		public virtual int Add(Address address){
			string methodName = "";
			try{
				methodName = "Adding address object to collection";
				return List.Add(address);
			}catch(Exception ex){
				throw new VaultException(ex, "", methodName, true);
			}
		}
		#endregion

		#region "FILTER" Methods
		protected virtual void BuildFilterParameters(){
			// Parameter id 1 matches FilterOptions.CustomerID, so a caller setting that option
			// fills this @CustomerID slot.
			filter.Parameters.Add(1, CUSTOMERIDPARAM, SqlAccessor.DataTypes.Long, SqlAccessor.ParamDirections.Input, 50);
		}

		protected virtual void BuildFilterCombinations(){
			// Registers the all-addresses procedure name against parameter id 1 in the filter's
			// combinations.
			filter.Combinations.Add(SP_GETCUSTOMERADDRESSESALL, 1);
		}
		#endregion

		#region Database Methods
		/// <summary>
		/// Each call starts from an empty list and a cleared status, so items and messages from an
		/// earlier load never carry over.
		/// </summary>
		public virtual void Load(){
			SqlAccessor sqla = null;
			SqlDataReader reader = null;
			ArrayList arrayList = null;
			string methodName = "";
			try{
				loaded = false;
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				Clear();
				methodName = "Creating object instance";
				arrayList = new ArrayList();
				// The filter fills arrayList with the parameters through the ref argument and
				// returns the procedure name to run.
				string procedure = filter.GetProcedureParameters(ref arrayList);
				// A filter error is copied into this collection as message 1000, and the method
				// returns before any database work.
				if(filter.MessageNumber!=0){
					messageNumber = 1000;
					messageText = filter.MessageText;
					messageCode = filter.MessageCode;
					messageParams = filter.MessageParams;
					return;
				}
				sqla = new SqlAccessor(ConnectionStringKey);
				// methodName is updated before each step so that a wrapped exception names the
				// step that failed.
				methodName = "Getting the data reader for the current filter.";
				reader = sqla.RunSPReturnDataReader(procedure, ref arrayList);
				methodName = "Looping thru the DataReader object.";
				Fill(reader);
				// Fill has already set message 1000 here; loaded stays false, and any addresses
				// added before the failing row stay in the list.
				if(messageNumber!=0){
					return;
				}
				methodName = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is not an exception: it sets message 1010 and leaves loaded
				// false.
				if(List.Count==0){
					messageNumber = 1010;
					messageText = "No Addresses match the current selection.";
					messageCode = "Business.Membership.Addresses.Load.AddressesNotFound";
				}else{
					loaded = true;
				}
			}catch(VaultException ex) {
				ex.Handle(ex, "");
				throw ex;
			}catch(Exception ex) {
				throw new VaultException(ex, "", methodName, true);
			} finally {
				// Runs on early returns and on exceptions alike, so the reader is closed on every
				// path once it has been opened.
				if (reader != null) reader.Close();
				reader = null;
			} 
		}

		/// <summary>
		/// Reads until the reader is exhausted, building one Address per row; the first row whose
		/// SetValues reports an error stops the loop with message 1000.
		/// </summary>
		protected virtual void Fill(SqlDataReader reader){
			string methodName = "";
			Address address = null;
			try{
				methodName = "Filling CustomerAccount objects.";
				while(reader.Read()){
					methodName = "Creating Setting.";
					address = Factory.CurrentFactory.CreateAddress();
					methodName = "Setting values for new Address.";
					address.SetValues(reader);
					if(address.MessageNumber!=0){
						messageNumber = 1000;
						messageText = address.MessageText;
						messageCode = address.MessageCode;
						messageParams = address.MessageParams;
						return;
					}
					methodName = "Adding address to collection.";
					Add(address);
				}
			}catch(VaultException ex) {
				ex.Handle(ex, "");
				throw ex;
			}catch(Exception ex) {
				throw new VaultException(ex, "", methodName, true);
			} finally {
				address = null;
			}
		}

		/// <summary>
		/// Only one address is saved, the one whose DemographicType equals primaryDemographicType;
		/// if several match, the last one in the list wins. An empty list or no match saves
		/// nothing.
		/// </summary>
		public virtual void Save(int customerID, string primaryDemographicType) {
			if(this != null) {
				if(this.Count > 0) {
					Address primaryAddress = null;
					foreach(Address currentAddress in this) {
						if(currentAddress.DemographicType == primaryDemographicType) {
							primaryAddress = currentAddress;
						}
					}
					if(primaryAddress != null) {
						// The customer id is assigned before Save so that the stored row belongs
						// to customerID.
						primaryAddress.CustomerId = customerID;
						primaryAddress.Save();
					}
				}
			}
		}
		#endregion
		#endregion
		#endregion

		#region Nested Classes
		#region Indexers
		/// <summary>
		/// Read-only indexer; an index outside the list throws from the underlying List.
		/// </summary>
		public Address this[int index]{
			get{
				return (Address)List[index];
			}
		}
		#endregion

		#region Comparer Methods
		/// <summary>
		/// Options are applied in list order, and the first nonzero result decides. For example,
		/// with [LastNameAsc, FirstNameAsc], "Smith, Ann" against "Smith, Bob" gives 0 on last name
		/// and then -1 on first name, so the result is -1. Desc cases swap x and y. An empty
		/// sortOptions list returns 0, meaning equal.
		/// </summary>
		public override int Compare(object x, object y) {
			string methodName = "";
			int returnValue = 0;
			try{
				methodName = "Looping through sort options";
				foreach(SortOptions sortOption in sortOptions){
					switch(sortOption){
					case SortOptions.LastNameAsc:
						returnValue = ((Address)x).LastName.CompareTo(((Address)y).LastName);
						break;
					case SortOptions.LastNameDesc:
						returnValue = ((Address)y).LastName.CompareTo(((Address)x).LastName);
						break;
					case SortOptions.FirstNameAsc:
						returnValue = ((Address)x).FirstName.CompareTo(((Address)y).FirstName);
						break;
					case SortOptions.FirstNameDesc:
						returnValue = ((Address)y).FirstName.CompareTo(((Address)x).FirstName);
						break;
					case SortOptions.MIAsc:
						returnValue = ((Address)x).MI.CompareTo(((Address)y).MI);
						break;
					case SortOptions.MIDesc:
						returnValue = ((Address)y).MI.CompareTo(((Address)x).MI);
						break;
					case SortOptions.Address1Asc:
						returnValue = ((Address)x).Address1.CompareTo(((Address)y).Address1);
						break;
					case SortOptions.Address1Desc:
						returnValue = ((Address)y).Address1.CompareTo(((Address)x).Address1);
						break;
					case SortOptions.Address2Asc:
						returnValue = ((Address)x).Address2.CompareTo(((Address)y).Address2);
						break;
					case SortOptions.Address2Desc:
						returnValue = ((Address)y).Address2.CompareTo(((Address)x).Address2);
						break;
					case SortOptions.CityAsc:
						returnValue = ((Address)x).City.CompareTo(((Address)y).City);
						break;
					case SortOptions.CityDesc:
						returnValue = ((Address)y).City.CompareTo(((Address)x).City);
						break;
					case SortOptions.StateProvAsc:
						returnValue = ((Address)x).StateProv.CompareTo(((Address)y).StateProv);
						break;
					case SortOptions.StateProvDesc:
						returnValue = ((Address)y).StateProv.CompareTo(((Address)x).StateProv);
						break;
					case SortOptions.PostalCodeAsc:
						returnValue = ((Address)x).PostalCode.CompareTo(((Address)y).PostalCode);
						break;
					case SortOptions.PostalCodeDesc:
						returnValue = ((Address)y).PostalCode.CompareTo(((Address)x).PostalCode);
						break;
					case SortOptions.CountryCodeAsc:
						returnValue = ((Address)x).CountryCode.CompareTo(((Address)y).CountryCode);
						break;
					case SortOptions.CountryCodeDesc:
						returnValue = ((Address)y).CountryCode.CompareTo(((Address)x).CountryCode);
						break;
					case SortOptions.PrimaryPhoneAsc:
						returnValue = ((Address)x).PrimaryPhone.CompareTo(((Address)y).PrimaryPhone);
						break;
					case SortOptions.PrimaryPhoneDesc:
						returnValue = ((Address)y).PrimaryPhone.CompareTo(((Address)x).PrimaryPhone);
						break;
					case SortOptions.AlternatePhoneAsc:
						returnValue = ((Address)x).AlternatePhone.CompareTo(((Address)y).AlternatePhone);
						break;
					case SortOptions.AlternatePhoneDesc:
						returnValue = ((Address)y).AlternatePhone.CompareTo(((Address)x).AlternatePhone);
						break;
					case SortOptions.EmailAddressAsc:
						returnValue = ((Address)x).EmailAddress.CompareTo(((Address)y).EmailAddress);
						break;
					case SortOptions.EmailAddressDesc:
						returnValue = ((Address)y).EmailAddress.CompareTo(((Address)x).EmailAddress);
						break;
					case SortOptions.AddressIDAsc:
						returnValue = ((Address)x).AddressId.CompareTo(((Address)y).AddressId);
						break;
					case SortOptions.AddressIDDesc:
						returnValue = ((Address)y).AddressId.CompareTo(((Address)x).AddressId);
						break;
					}
					// Stops at the first option that separates the two items; a 0 moves on to the
					// next option.
					if(returnValue!=0){
						break;
					}
				}
				return returnValue;
			}catch(Exception ex) {
				throw new VaultException(ex, "", methodName, true);
			} 
		}
		#endregion
		#endregion

		#region Enums
		#region SortOptions
		/// <summary>
		/// Values come in pairs, with the odd value ascending and the following even value
		/// descending on the same field. AuthentDataAsc and AuthentDataDesc have no case in
		/// Compare, so they leave returnValue at 0.
		/// </summary>
		public enum SortOptions{
			LastNameAsc = 1,
			LastNameDesc = 2,
			FirstNameAsc = 3,
			FirstNameDesc = 4,
			MIAsc = 5,
			MIDesc = 6,
			Address1Asc = 7,
			Address1Desc = 8,
			Address2Asc = 9,
			Address2Desc = 10,
			CityAsc = 11,
			CityDesc = 12,
			StateProvAsc = 13,
			StateProvDesc = 14,
			PostalCodeAsc = 15,
			PostalCodeDesc = 16,
			CountryCodeAsc = 17,
			CountryCodeDesc = 18,
			PrimaryPhoneAsc = 19,
			PrimaryPhoneDesc = 20,
			AlternatePhoneAsc = 21,
			AlternatePhoneDesc = 22,
			AuthentDataAsc = 23,
			AuthentDataDesc = 24,
			EmailAddressAsc = 25,
			EmailAddressDesc = 26,
			AddressIDAsc = 27,
			AddressIDDesc = 28
		}
		#endregion

		#region FilterOptions
		public class FilterOptions: VaultCollectionBase.FilterOptions{ 
			public const int CustomerID = 1;
			private static Hashtable names;
			
			static FilterOptions(){
				// The base table is cloned so that adding CustomerID does not change the shared
				// base Names table. Hashtable.Add would throw if the base table already used key
				// 1.
				names = (Hashtable) VaultCollectionBase.FilterOptions.Names.Clone();
				names.Add(CustomerID, "CustomerID");
			}

			public FilterOptions() : base(){}

			public static Hashtable Names{
				get{
					return names;
				}
			}

			/// <summary>
			/// Unknown option ids return an empty string instead of throwing.
			/// </summary>
			public static string GetName(int option){
				if(names.ContainsKey(option)){
					return (string) names[option];
				}else{
					return "";
				}
			}
		}
		#endregion
		#endregion
	}
}
