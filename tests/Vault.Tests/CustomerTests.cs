/*
 * Exercises the customer, account and address business objects end to end against a real database,
 * with each test checking MessageNumber, MessageText or MessageCode after a call and sometimes
 * reading rows back through Sql or SqlInt. The helpers must run in order: NewProgram writes the
 * program's segment rows and makes the current page's session name that program, NewAccount
 * enrolls an account into it, and NewCustomer adds a signed-in-capable customer to that account.
 * Calling NewProgram a second time moves the session to a fresh program, which several tests use
 * to show that lookups and sign-in only see the session's program. The tests rely on values from
 * Unique not matching any existing row.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Xml;
using Obvifen.PRIVAVEX.Vault.Core.Business.Membership;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Xunit;
using static Vault.Tests.TestSupport;

namespace Vault.Tests
{
	/// <summary>
	/// Customers, their sign-in, addresses and accounts, through SqlClient, the SQL Server
	/// stand-in and PostgreSQL. Each test plays a web page whose session names the program.
	/// </summary>
	public class CustomerTests : IDisposable
	{
		/// <summary>
		/// Every helper-made customer gets this password, so sign-in tests can log in with it; the
		/// profile test also expects Load to return it unchanged.
		/// </summary>
		private const string Password = "Secret1";

		/// <summary>
		/// xUnit builds a new instance for each test and disposes it afterwards, so this runs once
		/// per test.
		/// </summary>
		public void Dispose()
		{
			// Clears the page set up by BeAWebPage so the next test does not start inside this
			// test's program.
			HttpContext.Current = null;
		}

		/// <summary>
		/// A program of a client with one segment value, and a web page in it; returns the value's id.
		/// </summary>
		private static int NewProgram(out string programUrn)
		{
			// The code is reused as the segment code and the segment value code, and later as the
			// suffix of the program and client urns.
			string code = Unique("P");
			programUrn = "urn:program:" + code;
			// The CTE chain inserts a segment, its value, the program-to-value link and the
			// program row in one statement, then returns the new value id. Trailing arguments bind
			// by position: @p0 the code, @p1 the program and value name "Rewards <code>", @p2 the
			// program urn, @p3 the client urn, @p4 the client name. The shared name and the fixed
			// client id 7 are what the customer-accounts test searches by.
			int valueId = Convert.ToInt32(Sql("WITH s AS (INSERT INTO segment (code, name, descr) VALUES (@p0, 'Programs', 'Programs') RETURNING segmentid), "
				+ "v AS (INSERT INTO segmentvalue (segmentid, code, name, descr) SELECT segmentid, @p0, @p1, 'A program' FROM s RETURNING segmentvalueid), "
				+ "p AS (INSERT INTO programsegmentvalue (programurn, segmentvalueid) SELECT @p2, segmentvalueid FROM v), "
				+ "q AS (INSERT INTO program (programurn, name, clientid, clienturn, clientname) VALUES (@p2, @p1, 7, @p3, @p4)) "
				+ "SELECT segmentvalueid FROM v", code, "Rewards " + code, programUrn, "urn:client:" + code, "Client " + code));
			// From here on, lookups and sign-ins in this test run against this program until
			// NewProgram is called again.
			BeAWebPage(programUrn);
			return valueId;
		}

		/// <summary>
		/// An account enrolled through Account.Save with its first customer, then put in the program.
		/// </summary>
		private static Account NewAccount(int programValueId)
		{
			// LogonUser and SourceCode are set because an account save with an empty LogonUser
			// fails with message 100, as the account save test shows.
			Account account = Factory.CurrentFactory.CreateAccount();
			account.ExternalAccount = Unique("A");
			account.LogonUser = "tester";
			account.SourceCode = "W";
			account.CurrentCustomer.FirstName = "Pat";
			account.CurrentCustomer.LastName = Unique("Lee");
			// The first save enrolls the account together with its current customer; the program
			// link is added only afterwards.
			account.Save();
			Assert.Equal(0, account.MessageNumber);
			// Adding the program's segment value and saving again is what places the account in
			// the session's program.
			account.SegmentValues.Add(Factory.CurrentFactory.CreateSegmentValue(programValueId));
			account.Save();
			Assert.Equal(0, account.MessageNumber);
			return account;
		}

		/// <summary>
		/// A customer of the account saved new with Customer.Save, then given a user name and password.
		/// </summary>
		private static Customer NewCustomer(Account account)
		{
			Customer customer = Factory.CurrentFactory.CreateCustomer();
			customer.AccountId = account.AccountId;
			customer.FirstName = "Sam";
			customer.LastName = Unique("Ray");
			customer.LogonUser = "tester";
			customer.SourceCode = "W";
			// The first save gives the customer its CustomerId; the credentials are set and stored
			// by the second save.
			customer.Save();
			Assert.Equal(0, customer.MessageNumber);
			customer.UserName = Unique("u");
			// Both arguments are equal so the confirmation check passes.
			customer.SetPassword(Password, Password);
			customer.Save();
			Assert.Equal(0, customer.MessageNumber);
			return customer;
		}

		#region Sign-in

		[Fact]
		public void ACustomerSavedByCustomerSaveSignsInAndTracksPages()
		{
			// Builds program, account and customer in one chain, so the session names this test's
			// program.
			Customer saved = NewCustomer(NewAccount(NewProgram(out string urn)));

			Customer visitor = Factory.CurrentFactory.CreateCustomer();
			// The upper-cased user name still signs in, so the name match is expected to ignore
			// case; Login returns a positive access history id on success.
			int accessHistoryId = visitor.Login(saved.UserName.ToUpper(), Password, "W");

			Assert.Equal(0, visitor.MessageNumber);
			Assert.True(accessHistoryId > 0);
			Assert.True(visitor.IsLoggedIn);
			Assert.Equal(saved.CustomerId, visitor.CustomerId);
			Assert.Equal(saved.LastName, visitor.LastName);
			// "E" is the same code the account tests pair with the status name "Enrolled".
			Assert.Equal("E", visitor.EnrollmentStatusCD);

			visitor.TrackSession("Profile", 42);
			Assert.Equal(0, visitor.MessageNumber);
			// An unknown page name is reported as message 100 rather than thrown.
			visitor.TrackSession("NoSuchPage", 42, 9);
			Assert.Equal(100, visitor.MessageNumber);
			Assert.Equal("That page name is not in the database", visitor.MessageText);
		}

		[Fact]
		public void WrongPasswordsCountUpToTheAllowedLogonsThenSuspendUntilUnlocked()
		{
			Customer saved = NewCustomer(NewAccount(NewProgram(out string urn)));
			Customer visitor = Factory.CurrentFactory.CreateCustomer();

			// With this setup the first wrong password gives 100, and the second suspends the user
			// with 2001.
			visitor.Login(saved.UserName, "wrong", "W");
			Assert.Equal(100, visitor.MessageNumber);
			Assert.Equal("The User Name or Password is not valid", visitor.MessageText);
			Assert.False(visitor.IsLoggedIn);
			visitor.Login(saved.UserName, "wrong", "W");
			Assert.Equal(2001, visitor.MessageNumber);
			Assert.Equal("The User has been suspended", visitor.MessageText);
			// While suspended, even the correct password is refused with 2001.
			visitor.Login(saved.UserName, Password, "W");
			Assert.Equal(2001, visitor.MessageNumber);

			saved.Load(saved.CustomerId);
			Assert.True(saved.SuspendedFlag);
			// The reload shows both failures were counted in the database.
			Assert.Equal(2, saved.FailedLogins);
			saved.LogonUser = "tester";
			// Unlock needs LogonUser set; it clears the flag in memory, and the following Save
			// writes failedlogins back to 0.
			saved.Unlock("W");
			Assert.Equal(0, saved.MessageNumber);
			Assert.False(saved.SuspendedFlag);
			saved.Save();
			Assert.Equal(0, SqlInt("SELECT failedlogins FROM customer WHERE customerid = @p0", saved.CustomerId));

			visitor.Login(saved.UserName, Password, "W");
			Assert.Equal(0, visitor.MessageNumber);
			Assert.Equal(0, visitor.FailedLogins);
		}

		[Fact]
		public void SignInNeedsAUserOfTheSessionsProgram()
		{
			Account account = NewAccount(NewProgram(out string urn));
			Customer saved = NewCustomer(account);
			Customer visitor = Factory.CurrentFactory.CreateCustomer();

			// A user name that exists nowhere gives 100.
			visitor.Login(Unique("nobody"), Password, "W");
			Assert.Equal(100, visitor.MessageNumber);
			Customer twin = NewCustomer(account);
			twin.UserName = saved.UserName;
			// The test expects this save of an existing customer to store the duplicate name,
			// after which a login by that name reports 3000.
			twin.Save();
			visitor.Login(saved.UserName, Password, "W");
			Assert.Equal(3000, visitor.MessageNumber);

			// Switching the session to another program makes the same name unknown (100) and the
			// customer id not found (1000).
			NewProgram(out string otherUrn);
			visitor.Login(saved.UserName, Password, "W");
			Assert.Equal(100, visitor.MessageNumber);
			visitor.SSOLogin(saved.CustomerId, "W");
			Assert.Equal(1000, visitor.MessageNumber);
			Assert.Equal("Customer not found.", visitor.MessageText);

			// The visitor never signed in successfully, so tracking is refused with 1000.
			visitor.TrackSession("Profile", 1);
			Assert.Equal(1000, visitor.MessageNumber);
			Assert.Equal("Customer must be saved first.", visitor.MessageText);
		}

		[Fact]
		public void SingleSignOnAndGiftCodeSignInTakeTheCustomerId()
		{
			Customer saved = NewCustomer(NewAccount(NewProgram(out string urn)));

			// A fresh visitor is created for each sign-in so no state from an earlier call carries
			// over.
			Customer visitor = Factory.CurrentFactory.CreateCustomer();
			visitor.SSOLogin(saved.CustomerId, "W");
			Assert.Equal(0, visitor.MessageNumber);
			Assert.Equal(saved.UserName, visitor.UserName);

			visitor = Factory.CurrentFactory.CreateCustomer();
			visitor.GiftCodeLogin(saved.CustomerId, "W");
			Assert.Equal(0, visitor.MessageNumber);
			Assert.True(visitor.IsLoggedIn);

			visitor = Factory.CurrentFactory.CreateCustomer();
			// int.MaxValue is used as an id no customer is expected to have; it gives 3001.
			visitor.SSOLogin(int.MaxValue, "W");
			Assert.Equal(3001, visitor.MessageNumber);
			Assert.Equal("The Customer ID entered is invalid.", visitor.MessageText);
		}

		[Fact]
		public void AnAuthorizedUserSignsInOnlyWhileActive()
		{
			Account account = NewAccount(NewProgram(out string urn));
			Customer user = Factory.CurrentFactory.CreateCustomer();
			user.AccountId = account.AccountId;
			// Setting ParentAccountID to the same account makes this customer an authorized user
			// of it.
			user.ParentAccountID = account.AccountId;
			user.LastName = Unique("Kim");
			user.LogonUser = "tester";
			user.SourceCode = "W";
			user.Save();
			user.UserName = Unique("u");
			user.SetPassword(Password, Password);
			user.Save();
			string userName = user.UserName;
			Customer visitor = Factory.CurrentFactory.CreateCustomer();

			// Before activation the authorized user is refused with 5001.
			visitor.Login(userName, Password, "W");
			Assert.Equal(5001, visitor.MessageNumber);
			Assert.Equal("Your account is not currently active.", visitor.MessageText);

			user.ActivateAuthorizedUser();
			Assert.Equal(0, user.MessageNumber);
			visitor.Login(userName, Password, "W");
			// After activation, sign-in still fails with 5000 until the account accepts the terms
			// and conditions.
			Assert.Equal(5000, visitor.MessageNumber);
			account.AcceptTermsAndConditions();
			visitor.Login(userName, Password, "W");
			Assert.Equal(0, visitor.MessageNumber);
			Assert.True(visitor.IsActiveAuthorizedUser);

			user.InactivateAuthorizedUser();
			Assert.Equal(0, user.MessageNumber);
			// Inactivation is checked on the stored flag, not only on the object.
			Assert.Equal(false, Sql("SELECT isactivatedfl FROM customer WHERE customerid = @p0", user.CustomerId));
			visitor.Login(userName, Password, "W");
			Assert.Equal(100, visitor.MessageNumber);
		}

		[Fact]
		public void AClosedOrConsolidatedAccountKeepsItsCustomersOut()
		{
			Account account = NewAccount(NewProgram(out string urn));
			Customer saved = NewCustomer(account);
			Customer visitor = Factory.CurrentFactory.CreateCustomer();

			// One Enrollment object is reused; only its status code changes between the two
			// updates.
			Enrollment closed = Factory.CurrentFactory.CreateEnrollment();
			closed.EnrollmentStatusCode = "X";
			closed.EnrollmentStatusName = "Closed";
			account.UpdateEnrollmentStatus(closed);
			Assert.Equal(0, account.MessageNumber);
			visitor.Login(saved.UserName, Password, "W");
			// A status code of "X" keeps the customer out with 4001.
			Assert.Equal(4001, visitor.MessageNumber);

			closed.EnrollmentStatusCode = "C";
			account.UpdateEnrollmentStatus(closed);
			visitor.Login(saved.UserName, Password, "W");
			Assert.Equal(4002, visitor.MessageNumber);
			Assert.Equal("Your account is currently Inactive.", visitor.MessageText);
			// count(*) comes back as a 64-bit value, hence 2L; two history rows are expected after
			// the two status updates.
			Assert.Equal(2L, Sql("SELECT count(*) FROM enrollmenthistory WHERE accountid = @p0", account.AccountId));
		}

		#endregion

		#region Profile

		[Fact]
		public void ACustomerLoadsByIdAndUserNameInTheSessionsProgramOnly()
		{
			Customer saved = NewCustomer(NewAccount(NewProgram(out string urn)));

			Customer loaded = Factory.CurrentFactory.CreateCustomer();
			// Load by id also loads the customer's accounts, as the Loaded flag shows.
			loaded.Load(saved.CustomerId);
			Assert.Equal(0, loaded.MessageNumber);
			Assert.Equal(saved.UserName, loaded.UserName);
			Assert.Equal(Password, loaded.Password);
			Assert.Equal(saved.AccountId, loaded.AccountId);
			Assert.True(loaded.CustomerAccounts.Loaded);
			Assert.True(loaded.CanAccessCustomerWeb);

			loaded = Factory.CurrentFactory.CreateCustomer();
			// Loading by an upper-cased user name finds the same customer.
			loaded.Load(saved.UserName.ToUpper());
			Assert.Equal(saved.CustomerId, loaded.CustomerId);

			NewProgram(out string otherUrn);
			loaded = Factory.CurrentFactory.CreateCustomer();
			// After the session moves to another program, the same id is no longer found (1000).
			loaded.Load(saved.CustomerId);
			Assert.Equal(1000, loaded.MessageNumber);
			Assert.Equal("Customer not found.", loaded.MessageText);
		}

		[Fact]
		public void AUserNameTakenInTheProgramIsNotSavedAgain()
		{
			Customer saved = NewCustomer(NewAccount(NewProgram(out string urn)));
			Customer copy = Factory.CurrentFactory.CreateCustomer();
			// Using the saved customer's account keeps the copy in the same program, which is
			// where the name clash is checked.
			copy.AccountId = saved.AccountId;
			copy.UserName = saved.UserName;

			Assert.False(copy.IsValidNewUserName());
			Assert.Equal(1000, copy.MessageNumber);
			// Save refuses the taken name, so no CustomerId is assigned and MessageCode names the
			// clash.
			copy.Save();
			Assert.Equal(0, copy.CustomerId);
			Assert.Equal("Business.Membership.Customer.IsValidNewUserName.UserNameAlreadyExists", copy.MessageCode);

			copy.UserName = Unique("u");
			// With a fresh name but AccountId 0, Save stops on the missing account instead.
			copy.AccountId = 0;
			copy.Save();
			Assert.Equal(0, copy.CustomerId);
			Assert.Equal("Please populate the AccountId.", copy.MessageText);
		}

		[Fact]
		public void SetPasswordNeedsTheConfirmationAndThePreviousPassword()
		{
			// A customer never saved is enough; SetPassword is checked here without touching the
			// database.
			Customer customer = Factory.CurrentFactory.CreateCustomer();

			customer.SetPassword("", "");
			Assert.Equal("You must supply a new password.", customer.MessageText);
			customer.SetPassword("One", "Two");
			Assert.Equal("Passwords do not match.", customer.MessageText);
			customer.SetPassword("One", "One");
			Assert.Equal(0, customer.MessageNumber);
			// The three-argument form compares the last argument with the current password, here
			// "One".
			customer.SetPassword("Two", "Two", "Wrong");
			Assert.Equal("You must supply the correct previous password", customer.MessageText);
			customer.SetPassword("Two", "Two", "One");
			// A successful call leaves MessageNumber at 0 even after the earlier failure.
			Assert.Equal(0, customer.MessageNumber);
			Assert.Equal("Two", customer.Password);
		}

		[Fact]
		public void ThePasswordChallengeNeedsTheCustomersAccountNumberAndAnswer()
		{
			int programValueId = NewProgram(out string urn);
			Account account = NewAccount(programValueId);
			// Both accounts get FillAccount records because the challenge looks accounts up by
			// their external number.
			FillAccount(account, programValueId);
			Customer customer = NewCustomer(account);
			customer.PasswordHintQuestionId = 2;
			customer.PasswordHintAnswer = "Rex";
			customer.Save();
			Account other = NewAccount(programValueId);
			FillAccount(other, programValueId);

			// Only the right question, answer and the customer's own account number give 0.
			customer.ValidatePasswordChallengeQuestion(2, "Rex", account.ExternalAccount);
			Assert.Equal(0, customer.MessageNumber);
			customer.ValidatePasswordChallengeQuestion(2, "Max", account.ExternalAccount);
			Assert.Equal("You must supply the correct previous answer.", customer.MessageText);
			// A real account number of another account gives a different message than a number
			// that does not exist.
			customer.ValidatePasswordChallengeQuestion(2, "Rex", other.ExternalAccount);
			Assert.Equal("The account number is not valid.", customer.MessageText);
			customer.ValidatePasswordChallengeQuestion(2, "Rex", Unique("N"));
			Assert.Equal("No Account found for that account number.", customer.MessageText);
		}

		[Fact]
		public void APinIsUniqueAmongNamesakesOfTheProgramAndIsUpdated()
		{
			Account account = NewAccount(NewProgram(out string urn));
			Customer customer = NewCustomer(account);
			// The home address gives the postal code 62701 used by the PIN checks below, and is
			// stored before the PIN is updated.
			customer.Addresses.Add(HomeAddress(customer.CustomerId));
			customer.UpdateChangedAddresses();
			customer.PIN = "4321";
			customer.LogonUser = "tester";
			customer.UpdatePIN("W");
			Assert.Equal(0, customer.MessageNumber);
			Customer namesake = Factory.CurrentFactory.CreateCustomer();

			// A new customer with the same names, postal code and program may not take a PIN
			// already in use, but may take an unused one.
			Assert.False(namesake.IsValidPIN("4321", customer.FirstName, customer.LastName, "62701", urn, 0));
			Assert.True(namesake.IsValidPIN("9999", customer.FirstName, customer.LastName, "62701", urn, 0));
			// The owner of the PIN passes the same check.
			Assert.True(customer.IsValidPIN("4321", customer.FirstName, customer.LastName, "62701", urn, 0));
			// With an id that matches no customer, the check fails with "Customer not found." even
			// for an unused PIN.
			namesake.CustomerId = int.MaxValue;
			Assert.False(namesake.IsValidPIN("9999", customer.FirstName, customer.LastName, "62701", urn, 0));
			Assert.Equal("Customer not found.", namesake.MessageText);
		}

		[Fact]
		public void ChangedAddressesAreInsertedUpdatedAndDeletedWithTheCustomer()
		{
			Customer customer = NewCustomer(NewAccount(NewProgram(out string urn)));
			customer.Addresses.Add(HomeAddress(customer.CustomerId));

			// UpdateChangedAddresses returns true when it wrote something and false when nothing
			// had changed.
			Assert.True(customer.UpdateChangedAddresses());
			customer.Load(customer.CustomerId);
			Assert.Equal("Springfield", customer.Address.City);
			// The stored type "H" loads with the description "Home".
			Assert.Equal("Home", customer.Address.DemographicTypeDescr);
			Assert.False(customer.UpdateChangedAddresses());

			Address moved = HomeAddress(customer.CustomerId);
			moved.City = "Chicago";
			Assert.True(customer.HasAddressChanged(moved, customer.Address));
			customer.Address.City = "Chicago";
			// Save writes the changed city and records one CustInfoChange history row for the
			// customer.
			customer.Save();
			Assert.Equal(0, customer.MessageNumber);
			customer.Load(customer.CustomerId);
			Assert.Equal("Chicago", customer.Address.City);
			Assert.Equal(1L, Sql("SELECT count(*) FROM accounthistory h JOIN accounthistorytype t USING (accounthistorytypeid) WHERE t.code = 'CustInfoChange' AND h.customerid = @p0", customer.CustomerId));

			// Emptying the list and updating deletes the stored addresses.
			customer.Addresses.Clear();
			Assert.True(customer.UpdateChangedAddresses());
			customer.Load(customer.CustomerId);
			Assert.Empty(customer.Addresses);
		}

		[Fact]
		public void AGiftCodeWhoseStatusChangedIsSaved()
		{
			Account account = NewAccount(NewProgram(out string urn));
			Customer customer = account.CurrentCustomer;
			string code = Unique("G");
			// The gift code row is written directly with the account's id, so it belongs to the
			// account's customer without going through a save.
			Sql("INSERT INTO giftcode (giftcode, accountid, status, tierid, promosegmentvalueid) VALUES (@p0, @p1, 'Available', 1, 1)", code, account.AccountId);
			// The customer's GiftCodes list holds nothing changed yet, so nothing is written.
			Assert.False(customer.UpdateChangedGiftCodes());

			GiftCode redeemed = Factory.CurrentFactory.CreateGiftCode();
			redeemed.Load(code);
			redeemed.Status = GiftCode.GiftStatus.Redeemed;
			customer.GiftCodes.Add(redeemed);
			// The added code's new status is saved, stored as the text "Redeemed".
			Assert.True(customer.UpdateChangedGiftCodes());
			Assert.Equal("Redeemed", Sql("SELECT status FROM giftcode WHERE giftcode = @p0", code));
			Customer loaded = Factory.CurrentFactory.CreateCustomer();
			loaded.Load(customer.CustomerId);
			// A fresh load picks up the one gift code linked to the account.
			Assert.Single(loaded.GiftCodes);
		}

		[Fact]
		public void RemovingTheLoginCredentialsEndsTheSignIn()
		{
			Customer customer = NewCustomer(NewAccount(NewProgram(out string urn)));
			string userName = customer.UserName;

			// Credentials come back as empty strings after reload, and the old user name no longer
			// signs in (100).
			customer.RemoveLoginCredentials();
			Assert.Equal(0, customer.MessageNumber);
			customer.Load(customer.CustomerId);
			Assert.Equal("", customer.UserName);
			Assert.Equal("", customer.Password);
			Customer visitor = Factory.CurrentFactory.CreateCustomer();
			visitor.Login(userName, Password, "W");
			Assert.Equal(100, visitor.MessageNumber);
		}

		#endregion

		#region Addresses

		private static Address HomeAddress(int customerId)
		{
			// A complete US address whose fields pass the checks in the address tests.
			Address address = Factory.CurrentFactory.CreateAddress("Pat", "Lee", "", "1 Main St", "", "Springfield", "IL", "62701", "US", "(217) 555-1234", "pat@example.com");
			address.CustomerId = customerId;
			// "H" loads with the description "Home".
			address.DemographicType = "H";
			return address;
		}

		[Fact]
		public void AnAddressIsCheckedFieldByField()
		{
			Address address = HomeAddress(0);
			// The description supplies the "Home Address: " prefix of field messages.
			address.DemographicTypeDescr = "Home";
			Assert.True(address.IsValidAddress());
			Assert.True(address.ValidAddressFlag);
			// A city of only whitespace counts as empty.
			address.City = " ";
			Assert.False(address.IsValidAddress());
			Assert.Equal("Home Address: City must have a value.", address.MessageText);
			address.City = "Springfield";
			address.PostalCode = "12";
			// Messages are cleared so the next MessageCode comes from the postal code check alone.
			address.ClearMessages();
			Assert.False(address.IsValidAddress());
			Assert.Equal("Business.Membership.Address.IsValidPostalCode.PostalCodeInvalidRange", address.MessageCode);
			// The test expects an empty Address1 to make the whole check pass, even with the
			// two-digit postal code still set.
			address.Address1 = "";
			Assert.True(address.IsValidAddress());

			// A ZIP+4 form is accepted; all zeros is rejected with its own message.
			Assert.True(address.IsValidUSPostalCode("62701-1234"));
			Assert.False(address.IsValidUSPostalCode("00000"));
			Assert.Equal("Invalid US Postal Code format.", address.MessageText);
			Assert.True(address.IsValidUSPhone("217-555-1234"));
			// Seven digits without an area code are not a valid US phone.
			Assert.False(address.IsValidUSPhone("555-1234"));
			address.CountryCode = "USA";
			address.PrimaryPhone = "1-217-555-1234";
			// With country "USA" the leading "1-" makes the phone invalid; with "GB" the same
			// phone passes, so the check depends on CountryCode.
			Assert.False(address.IsValidPrimaryPhone());
			Assert.Equal("PrimaryPhone is not a valid phone number.", address.MessageText);
			address.CountryCode = "GB";
			Assert.True(address.IsValidPrimaryPhone());
			// An email with nothing after the at sign fails.
			address.EmailAddress = "pat@";
			Assert.False(address.IsValidEmailAddress());
		}

		[Fact]
		public void PoBoxesAndUsPhoneNumbersAreRecognised()
		{
			Address address = HomeAddress(0);
			Assert.False(address.IsPOBAddress());
			address.Address2 = "P.O. Box 12";
			Assert.True(address.IsPOBAddress());
			// Finding a PO box in Address2 also sets MessageNumber to 100.
			Assert.Equal(100, address.MessageNumber);

			// Ten digits format as "(217) 555-1234", seven as "555-1234", and a "+1" prefix keeps
			// only "+" and the digits.
			Assert.Equal("(217) 555-1234", Address.FormatUsPhoneNumber("217-555-1234"));
			Assert.Equal("555-1234", Address.FormatUsPhoneNumber("555 1234"));
			Assert.Equal("+12175551234", Address.FormatUsPhoneNumber("+1 (217) 555-1234"));
		}

		[Fact]
		public void AnAddressSavesLoadsUpdatesAndDeletesAsACustomersAddress()
		{
			// A random high id keeps this test's address rows apart from other customers; no
			// customer row is created, so Address.Save is expected to work without one.
			int customerId = new Random().Next(100000000, 2000000000);
			Address address = HomeAddress(customerId);
			address.Save();
			Assert.Equal(0, address.MessageNumber);
			Assert.True(address.AddressId > 0);

			Address loaded = Factory.CurrentFactory.CreateAddress();
			loaded.Load(address.AddressId);
			Assert.Equal("Springfield", loaded.City);
			Assert.Equal("US", loaded.CountryCode);
			Assert.Equal("Home", loaded.DemographicTypeDescr);
			Assert.True(loaded.ValidAddressFlag);
			// IsDirty is set so Save treats the loaded record as changed and updates it.
			loaded.IsDirty = true;
			loaded.City = "Chicago";
			loaded.Save();
			Assert.Equal("Business.Membership.Address.SaveExisting.AddressUpdateSuccessful", loaded.MessageCode);

			Addresses addresses = Factory.CurrentFactory.CreateAddresses();
			// The collection is filtered to the random customer id, so only this test's address
			// loads.
			addresses.Filter.Add(Addresses.FilterOptions.CustomerID, customerId);
			addresses.Load();
			Assert.True(addresses.Loaded);
			Assert.Equal("Chicago", addresses[0].City);

			SqlConnection conn = null;
			SqlTransaction trans = null;
			// IsDeleted with IsDirty false makes this save a delete.
			loaded.IsDirty = false;
			loaded.IsDeleted = true;
			// Both start null; the caller must finalize the transaction Save opened and close its
			// connection before the delete is seen by the next load.
			loaded.Save(ref conn, ref trans);
			new Obvifen.PRIVAVEX.DataAccess.SqlAccessor().FinalizeTransaction(ref trans, true);
			conn.Close();
			addresses.Load();
			// With no rows left, the collection reports 1010.
			Assert.Equal(1010, addresses.MessageNumber);

			// Load without an argument reloads by the record's own AddressId, now gone, so 1000.
			loaded.Load();
			Assert.Equal(1000, loaded.MessageNumber);
			loaded.IsDeleted = false;
			loaded.IsDirty = true;
			loaded.Save();
			// Saving the deleted record as an existing one changes no row and says so.
			Assert.Equal("This address record was not updated.", loaded.MessageText);
			loaded.CustomerId = 0;
			loaded.Save();
			Assert.Equal("Customer ID must be assigned.", loaded.MessageText);
		}

		#endregion

		#region Accounts

		/// <summary>
		/// The records Account.Load needs besides the account: a point bank account of its primary
		/// customer, a redemption vehicle of its program and an annual balance.
		/// </summary>
		private static void FillAccount(Account account, int programValueId)
		{
			// Each call inserts a new client product with the same literal values. @p0 is a unique
			// point bank account number, @p1 the primary customer, @p2 the program value used as
			// both program and product segment value, @p3 the account.
			Sql("WITH p AS (INSERT INTO clientproduct (productnumber, subclientnumber, productname) VALUES ('001', 'S1', 'Card') RETURNING clientproductid), "
				+ "b AS (INSERT INTO loyaltyhq.pointbankaccount (accountnumber, customerid, clientproductid) SELECT @p0, @p1, clientproductid FROM p), "
				+ "v AS (INSERT INTO redemptionvehicle (typecode, displayname, programsegmentvalueid, productsegmentvalueid) VALUES ('LoyaltyHQ', 'Rewards site', @p2, @p2)) "
				+ "INSERT INTO loyaltyhq.annualbalancebonus (accountid, customattributeid, annualbalancebonus, anniversaryyear) VALUES (@p3, 1, 10, 2024)", Unique("B"), account.PrimaryCustomerId, programValueId, account.AccountId);
		}

		/// <summary>
		/// Derived from Account only so a test can call DataLock directly.
		/// </summary>
		private class LockingAccount : Account
		{
			public void LockRow()
			{
				SqlConnection conn = null;
				SqlTransaction trans = null;
				DataLock(AccountId, ref conn, ref trans);
				// The null checks let LockRow finish when DataLock returns without opening a
				// connection or a transaction.
				if (trans != null) new Obvifen.PRIVAVEX.DataAccess.SqlAccessor().FinalizeTransaction(ref trans, true);
				if (conn != null) conn.Close();
			}
		}

		[Fact]
		public void AnEnrolledAccountLoadsByIdAndNumberWithItsPoints()
		{
			int programValueId = NewProgram(out string urn);
			Account account = NewAccount(programValueId);
			FillAccount(account, programValueId);
			// One 250-point adjustment of the "Primary" point type, which the load should show as
			// both adjusted and available points.
			Sql("INSERT INTO adjustment (adjustmentdt, effectivedt, points, accountid, sourcecode, pointtypeid) SELECT now(), now(), 250, "
				+ "@p0, 'W', pointtypeid FROM pointtype WHERE code = 'Primary'", account.AccountId);

			Account byId = Factory.CurrentFactory.CreateAccount();
			byId.Load(account.AccountId);
			Assert.Equal(0, byId.MessageNumber);
			Assert.Equal(account.ExternalAccount, byId.ExternalAccount);
			Assert.Equal("Enrolled", byId.EnrollmentStatusName);
			Assert.Equal(account.CurrentCustomer.CustomerId, byId.PrimaryCustomer.CustomerId);
			Assert.Single(byId.PointBankAccounts);
			Assert.Equal(250m, byId.AdjustedPoints);
			Assert.Equal(250m, byId.AvailablePoints);

			Account byNumber = Factory.CurrentFactory.CreateAccount();
			// A lower-cased account number still finds the account.
			byNumber.Load(account.ExternalAccount.ToLower());
			Assert.Equal(0, byNumber.MessageNumber);
			Assert.Equal(account.AccountId, byNumber.AccountId);
			Assert.Equal("E", byNumber.Enrollment.EnrollmentStatusCode);

			byId.Load(int.MaxValue);
			Assert.Equal("Business.Membership.Account.Load.AccountNotFoundForAccountId", byId.MessageCode);
			NewProgram(out string otherUrn);
			// After the session moves to another program, the number is no longer found.
			byNumber.Load(account.ExternalAccount);
			Assert.Equal("No Account found for that account number.", byNumber.MessageText);
		}

		[Fact]
		public void AccountSaveChecksTheNumberAndTheUser()
		{
			Account account = NewAccount(NewProgram(out string urn));
			Account copy = Factory.CurrentFactory.CreateAccount();
			copy.ExternalAccount = account.ExternalAccount;
			copy.LogonUser = "tester";
			copy.SourceCode = "W";

			// A duplicate external number is refused and no AccountId is assigned.
			copy.Save();
			Assert.Equal("The account number already exists.", copy.MessageText);
			Assert.Equal(0, copy.AccountId);

			account.LogonUser = "";
			account.Save();
			Assert.Equal(100, account.MessageNumber);
			Assert.Equal("Please identify the user by filling the LogonUser property.", account.MessageText);

			Account numbered = Factory.CurrentFactory.CreateAccount();
			numbered.LogonUser = "tester";
			numbered.SourceCode = "W";
			// With no ExternalAccount set, Save generates a numeric number above 100000 and gives
			// it to the current customer as user name.
			numbered.Save();
			Assert.Equal(0, numbered.MessageNumber);
			Assert.True(int.Parse(numbered.ExternalAccount) > 100000);
			Assert.Equal(numbered.ExternalAccount, numbered.CurrentCustomer.UserName);

			Assert.False(numbered.CustomAttributes.HasChildNodes);
			XmlDocument attributes = new XmlDocument();
			// The root carries an attribute; the reload below expects only the root element and
			// its child, without the attribute.
			attributes.LoadXml("<?xml version=\"1.0\"?><Attrs a=\"1\"><Color>Red</Color></Attrs>");
			numbered.CustomAttributes = attributes;
			numbered.Save();
			Assert.Equal(0, numbered.MessageNumber);
			Account reloaded = Factory.CurrentFactory.CreateAccount();
			reloaded.Load(numbered.AccountId);
			Assert.Equal("<Attrs><Color>Red</Color></Attrs>", reloaded.CustomAttributes.DocumentElement.OuterXml);
		}

		[Fact]
		public void LocksTermsAndConditionsAndStatusChangesAreRecorded()
		{
			Account account = NewAccount(NewProgram(out string urn));

			account.Lock();
			Assert.Equal(0, account.MessageNumber);
			account.Unlock();
			Assert.Equal(0, account.MessageNumber);
			account.AcceptTermsAndConditions();
			Assert.Equal(0, account.MessageNumber);
			LockingAccount locking = new LockingAccount();
			locking.LockRow();
			// With no AccountId, DataLock reports 100; with the real id it reports 0.
			Assert.Equal(100, locking.MessageNumber);
			locking.AccountId = account.AccountId;
			locking.LockRow();
			Assert.Equal(0, locking.MessageNumber);

			Account loaded = Factory.CurrentFactory.CreateAccount();
			loaded.Load(account.AccountId);
			Assert.True(loaded.AcceptTermsConditionsFl);
			Assert.NotEqual(DateTime.MinValue, loaded.ActiveDate);
			// Lock, Unlock and AcceptTermsAndConditions each leave one history row of these types,
			// three in all.
			Assert.Equal(3L, Sql("SELECT count(*) FROM accounthistory h JOIN accounthistorytype t USING (accounthistorytypeid) WHERE h.accountid = "
				+ "@p0 AND t.code IN ('AccountLocked', 'AccountUnLocked', 'RequestActivateFromWeb')", account.AccountId));
		}

		[Fact]
		public void EnrolmentAndLockingLeaveOneCustomerThroughWhomTheAccountLoads()
		{
			int programValueId = NewProgram(out string urn);
			Account account = NewAccount(programValueId);
			FillAccount(account, programValueId);
			Account loaded = Factory.CurrentFactory.CreateAccount();
			loaded.Load(account.AccountId);
			loaded.LogonUser = "tester";
			loaded.SourceCode = "W";
			loaded.Lock();
			Assert.Equal(0, loaded.MessageNumber);
			// Locking through a loaded account leaves the account with one customer row.
			Assert.Equal(1L, Sql("SELECT count(*) FROM customer WHERE accountid = @p0", account.AccountId));

			Account byCustomer = Factory.CurrentFactory.CreateAccount();
			byCustomer.CurrentCustomer.AccountId = account.AccountId;
			// Load without an argument finds the account through CurrentCustomer.AccountId.
			byCustomer.Load();
			Assert.Equal(0, byCustomer.MessageNumber);

			Customer user = Factory.CurrentFactory.CreateCustomer();
			user.AccountId = account.AccountId;
			user.LastName = Unique("Kim");
			// The customer is saved without LogonUser or SourceCode and is still expected to load
			// with message 0.
			user.Save();
			user.Load(user.CustomerId);
			Assert.Equal(0, user.MessageNumber);
		}

		[Fact]
		public void TheAccountsOfACustomerAreLoadedAndFound()
		{
			int programValueId = NewProgram(out string urn);
			Customer customer = NewCustomer(NewAccount(programValueId));
			// The program code is the urn suffix, which NewProgram also used for the client urn
			// and names.
			string code = urn.Substring("urn:program:".Length);

			CustomerAccounts accounts = Factory.CurrentFactory.CreateCustomerAccounts();
			accounts.Filter.Add(CustomerAccounts.FilterOptions.CustomerID, customer.CustomerId);
			accounts.Load();
			Assert.True(accounts.Loaded);
			// FindBySegmentValueID's result is read as an IList; its first item is the account
			// joined to the program.
			CustomerAccount found = (CustomerAccount)((System.Collections.IList)accounts.FindBySegmentValueID(programValueId))[0];
			Assert.Equal(customer.AccountId, found.AccountID);
			Assert.Equal("Enrolled", found.Enrollment.EnrollmentStatusName);
			Assert.Equal(accounts.Count, accounts.FindByAccountID(customer.AccountId).Count);
			Assert.Single(accounts.FindByClientID(7));
			Assert.Single(accounts.FindByClientName("Client " + code));
			// Upper-cased urns still match, so these searches are expected to ignore case.
			Assert.Single(accounts.FindByClientUrn("URN:CLIENT:" + code.ToUpper()));
			Assert.Single(accounts.FindByProgramID(found.ProgramID));
			Assert.Single(accounts.FindByProgramName("Rewards " + code));
			Assert.Single(accounts.FindByProgramUrn(urn.ToUpper()));
			Assert.Single(accounts.FindBySegmentValueName("Rewards " + code));
			Assert.Single(accounts.FindBySegmentValueCode(code));
			// Client id 7 comes from NewProgram, so any other id finds nothing.
			Assert.Empty(accounts.FindByClientID(8));

			CustomerAccount one = Factory.CurrentFactory.CreateCustomerAccount();
			one.AccountID = customer.AccountId;
			one.SegmentValueID = programValueId;
			// A single customer account loads by account id plus segment value id.
			one.Load();
			Assert.Equal(0, one.MessageNumber);
			Assert.Equal(urn, one.ProgramUrn);
			one.SegmentValueID = int.MaxValue;
			one.Load();
			Assert.Equal(1000, one.MessageNumber);
			one.SegmentValueID = 0;
			// A segment value id of 0 throws VaultException instead of setting a message, unlike
			// an unknown id (1000).
			Assert.Throws<VaultException>(() => one.Load());
		}

		#endregion
	}
}
