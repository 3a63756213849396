/*
 * Integration tests for staff security, run against the database. Each test builds its own
 * processes, roles and users through the helpers below: NewProcess feeds NewRole, whose RoleId
 * feeds NewUser. The tests then sign in, change passwords, load and save objects and their links,
 * and load filtered collections. Results are checked through MessageNumber and MessageCode rather
 * than exceptions, and where the library has no reader, by counting accesshistory rows with plain
 * SQL. SignIn and LoadUser create a fresh User on every call, so assertions read what was stored
 * rather than the state of the object that did the work.
 */
using System;
using System.Web;
using Obvifen.PRIVAVEX.Vault.Core.Business;
using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog;
using Obvifen.PRIVAVEX.Vault.Core.Business.Membership;
using Obvifen.PRIVAVEX.Vault.Core.Business.Security;
using Xunit;
using static Vault.Tests.TestSupport;
using SecurityFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Security.Factory;
using CatalogFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog.Factory;
using MembershipFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Membership.Factory;

namespace Vault.Tests
{
	/// <summary>
	/// Staff sign-in, staff users, roles, processes and their links, read and written in
	/// PostgreSQL through SqlClient and the SQL Server stand-in. The sign-in settings (3 failed
	/// logons allowed) are in app.config.
	/// </summary>
	public class SecurityTests
	{
		/// <summary>
		/// Reads the current security factory on every access, so helpers and tests always build
		/// objects from whichever factory is current at that moment.
		/// </summary>
		private static SecurityFactory F { get { return SecurityFactory.CurrentFactory; } }

		/// <summary>
		/// The Code is set apart from the two create arguments before saving. A MessageNumber of 0
		/// is the success signal used throughout, so a failed save stops the calling test here.
		/// </summary>
		private static Process NewProcess()
		{
			Process process = F.CreateProcess(Unique("Process"), "Lets staff do one thing");
			process.Code = Unique("P");
			process.Save();
			Assert.Equal(0, process.MessageNumber);
			return process;
		}

		/// <summary>A saved role holding the processes, linked through Role.Save(true).</summary>
		private static Role NewRole(params Process[] processes)
		{
			Role role = F.CreateRole();
			role.Name = Unique("Role");
			role.Code = Unique("R");
			role.Description = "Staff who do one thing";
			foreach (Process process in processes)
			{
				// Each process's RoleAssociation gets its own ProcessId before it joins the role.
				// Save(true) then writes the role together with these links. With no processes,
				// only the role row is saved, which several tests rely on to get a role without
				// links.
				process.RoleAssociation.ProcessId = process.ProcessId;
				role.Processes.Add(process);
			}
			role.Save(true);
			Assert.Equal(0, role.MessageNumber);
			return role;
		}

		/// <summary>A user saved with User.Save together with its roles.</summary>
		private static User NewUser(string password, params int[] roleIds)
		{
			// Each role id is loaded into a full Role, and its UserAssociation is given the id,
			// before Save(User.AssociatedObjects.Roles) writes the user and its links. With no
			// role ids, the user is saved with no roles.
			User user = F.CreateUser();
			user.LogonUser = Unique("staff");
			user.FirstName = "Pat";
			user.LastName = "Staff";
			user.Password = password;
			foreach (int roleId in roleIds)
			{
				Role role = F.CreateRole(roleId);
				role.Load();
				role.UserAssociation.RoleId = roleId;
				user.Roles.Add(role);
			}
			user.Save(User.AssociatedObjects.Roles);
			Assert.Equal(0, user.MessageNumber);
			return user;
		}

		/// <summary>
		/// A new User object is used for each load, so nothing held by an earlier object can hide
		/// what is actually stored.
		/// </summary>
		private static User LoadUser(int userId)
		{
			User user = F.CreateUser();
			user.Load(userId);
			return user;
		}

		/// <summary>
		/// Every attempt uses a new User and passes "S" unchanged as the third argument.
		/// </summary>
		private static User SignIn(string userName, string password)
		{
			User user = F.CreateUser();
			user.Login(userName, password, "S");
			return user;
		}

		/// <summary>Counts rows with a plain query (the access history has no reader in the library).</summary>
		private static int Count(string sql, params object[] values)
		{
			// The queries in this file refer to their single value as @p0, bound from the first
			// item of values.
			return SqlInt(sql, values);
		}

		[Fact]
		public void AUserMadeBySaveSignsInAndTheSignInIsRecorded()
		{
			Process process = NewProcess();
			User saved = NewUser("Secret1!", NewRole(process).RoleId);
			// Taken two seconds back, so the LogonDate check below also passes for a logon time
			// written up to two seconds before this line.
			DateTime before = DateTime.Now.AddSeconds(-2);

			User user = SignIn(saved.LogonUser, "Secret1!");

			Assert.True(user.IsLoggedIn);
			Assert.Equal(0, user.MessageNumber);
			// The process reaches the user only through the role, and HasProcess matches it by
			// Code.
			Assert.True(user.HasProcess(process.Code));
			Assert.False(user.HasProcess("NoSuchProcess"));
			Assert.True(LoadUser(saved.UserId).LogonDate >= before);
			// Exactly one successful row for this user shows that one sign-in writes one history
			// row.
			Assert.Equal(1, Count("SELECT count(*) FROM accesshistory WHERE successfl AND comment = 'Successful Login' AND userid = @p0", saved.UserId));
		}

		[Fact]
		public void WrongPasswordsAreCountedAndSuspendTheUserAtTheAllowedNumber()
		{
			User saved = NewUser("Right1!", NewRole(NewProcess()).RoleId);
			// One wrong password raises FailedLogins to 1, and a good sign-in puts it back to 0,
			// so the loop below starts from zero.
			SignIn(saved.LogonUser, "Wrong");
			Assert.Equal(1, LoadUser(saved.UserId).FailedLogins);
			Assert.True(SignIn(saved.LogonUser, "Right1!").IsLoggedIn);
			Assert.Equal(0, LoadUser(saved.UserId).FailedLogins);

			// With 3 failures allowed, attempts 1 and 2 only raise the count, and attempt 3 raises
			// it to 3 and also sets SuspendedFlag. All three report the same name-or-password
			// code, including the attempt that suspends.
			for (int attempt = 1; attempt <= 3; attempt++)
			{
				User user = SignIn(saved.LogonUser, "Wrong");
				Assert.False(user.IsLoggedIn);
				Assert.Equal("Business.Security.User.Login.UserNameOrPasswordNotValid", user.MessageCode);
				User stored = LoadUser(saved.UserId);
				Assert.Equal(attempt, stored.FailedLogins);
				Assert.Equal(attempt == 3, stored.SuspendedFlag);
			}

			// The suspension is logged once, on the third failure only.
			Assert.Equal(1, Count("SELECT count(*) FROM accesshistory WHERE comment = 'User was suspended' AND userid = @p0", saved.UserId));

			// Once suspended, even the right password is refused with UserSuspended, and that
			// attempt gets its own history comment.
			User suspended = SignIn(saved.LogonUser, "Right1!");
			Assert.False(suspended.IsLoggedIn);
			Assert.Equal(User.Messages.UserSuspended, suspended.MessageNumber);
			Assert.Equal(1, Count("SELECT count(*) FROM accesshistory WHERE comment = 'Attempt to login while suspended' AND userid = @p0", saved.UserId));
		}

		[Fact]
		public void APasswordFlaggedForResetSignsInWithTheMustChangeMessage()
		{
			int roleId = NewRole(NewProcess()).RoleId;
			User returning = NewUser("First1!", roleId);
			// This user signs in once before the reset, which sets it apart from the newcomer
			// below.
			Assert.True(SignIn(returning.LogonUser, "First1!").IsLoggedIn);
			User reset = LoadUser(returning.UserId);
			// An empty password is refused by ResetPassword; a non-empty one is accepted, and Save
			// is needed to store it before the sign-in.
			reset.ResetPassword("");
			Assert.Equal("Business.Security.User.SetPassword.PasswordNotValid", reset.MessageCode);
			reset.ResetPassword("Temp1!");
			Assert.Equal("UI.ContactCenter.ChangePassword.ResetSuccessful", reset.MessageCode);
			reset.Save();

			User user = SignIn(returning.LogonUser, "Temp1!");

			Assert.True(user.IsLoggedIn);
			// Signing in with the reset password still succeeds, but the message number tells the
			// caller that the password must be changed.
			Assert.Equal(User.Messages.SuccessfulLoginPasswordReset, user.MessageNumber);
			Assert.Equal("Your password has been reset, you must change your password.", user.MessageText);

			// A user who never signed in gets the first-time message instead.
			User newcomer = NewUser("First2!", roleId);
			newcomer.ResetPassword("Temp2!");
			newcomer.Save();
			User first = SignIn(newcomer.LogonUser, "Temp2!");
			Assert.True(first.IsLoggedIn);
			Assert.Equal(User.Messages.SuccessfulLoginFirstTime, first.MessageNumber);
			Assert.Contains("you must change your password", first.MessageText);
		}

		[Fact]
		public void AnEmptyUserNameOrAUserWithoutRolesIsRefused()
		{
			// An empty name is refused with message 100. The history check is at least 1 rather
			// than exactly 1, because its query matches every empty-name row in the table, not
			// only this test's row.
			User empty = SignIn("", "anything");
			Assert.False(empty.IsLoggedIn);
			Assert.Equal(100, empty.MessageNumber);
			Assert.Equal("The User Name or Password is not valid", empty.MessageText);
			Assert.True(Count("SELECT count(*) FROM accesshistory WHERE comment = 'Invalid user name' AND username = ''") >= 1);

			// Loading a user also loads its roles and processes; a user with none cannot sign in.
			User noRoles = NewUser("Alone1!");
			User refused = SignIn(noRoles.LogonUser, "Alone1!");
			Assert.False(refused.IsLoggedIn);
			// A user with no roles gets the same code as a wrong password, so the refusal does not
			// reveal why.
			Assert.Equal("Business.Security.User.Login.UserNameOrPasswordNotValid", refused.MessageCode);
		}

		[Fact]
		public void SetPasswordNeedsAMatchingConfirmationAndTheCurrentPassword()
		{
			User user = NewUser("Old1!", NewRole(NewProcess()).RoleId);

			// Empty input fails as PasswordNotValid, a mismatched confirmation fails as
			// PasswordDoNotMatch, and a wrong current password fails as PreviousPasswordNotValid.
			// After each failure, Password keeps its old value.
			user.SetPassword("", "");
			Assert.Equal("Business.Security.User.SetPassword.PasswordNotValid", user.MessageCode);
			user.SetPassword("New1!", "Other");
			Assert.Equal("Business.Security.User.SetPassword.PasswordDoNotMatch", user.MessageCode);
			user.SetPassword("New1!", "New1!", "NotOld");
			Assert.Equal("Business.Security.User.SetPassword.PreviousPasswordNotValid", user.MessageCode);
			Assert.Equal("Old1!", user.Password);

			user.SetPassword("New1!", "New1!", "Old1!");
			Assert.Equal(0, user.MessageNumber);
			// SetPassword changes only the object; Save stores the new password, after which the
			// old one no longer signs in.
			user.Save();
			Assert.False(SignIn(user.LogonUser, "Old1!").IsLoggedIn);
			Assert.True(SignIn(user.LogonUser, "New1!").IsLoggedIn);
		}

		[Fact]
		public void IsPasswordUsedRecentlyReadsTheUsersPasswordHistoryNewestFirst()
		{
			User user = NewUser("One1!", NewRole(NewProcess()).RoleId);
			// The history, newest first, becomes Three3!, Two2!, One1!, with NewUser's password
			// counted as the first entry.
			foreach (string password in new[] { "Two2!", "Three3!" })
			{
				user.SetPassword(password, password);
				user.Save();
			}

			// Looking back 3 entries reaches One1!, while 2 entries stop at Three3! and Two2!. A
			// password never used is not found at any depth, and a miss sets no error message.
			Assert.True(user.IsPasswordUsedRecently("One1!", 3));
			Assert.False(user.IsPasswordUsedRecently("One1!", 2));
			Assert.False(user.IsPasswordUsedRecently("Never1!", 5));
			Assert.Equal(0, user.MessageNumber);
		}

		[Fact]
		public void UserLoadsByIdAndByUserNameAndSavesChanges()
		{
			User user = NewUser("Pw1!", NewRole(NewProcess()).RoleId);

			User byName = F.CreateUser();
			// Loading by name with AssociatedObjects.None gives the same UserId, and saving an
			// existing user reports an update rather than an insert.
			byName.Load(user.LogonUser, User.AssociatedObjects.None);
			Assert.Equal(user.UserId, byName.UserId);
			Assert.Equal("Staff", byName.LastName);
			byName.LastName = "Changed";
			byName.Save();
			Assert.Equal("Business.Security.User.SaveExisting.UserUpdateSuccessful", byName.MessageCode);

			User byId = LoadUser(user.UserId);
			Assert.Equal("Changed", byId.LastName);
			Assert.Equal(user.LogonUser, byId.LogonUser);
			// Loading by id also brings back the one role given by NewUser.
			Assert.Equal(1, byId.Roles.Count);

			User missing = F.CreateUser();
			// An unknown name sets UserNotFound on the object rather than throwing.
			missing.Load(Unique("nobody"), User.AssociatedObjects.None);
			Assert.Equal("Business.Security.User.Load.UserNotFound", missing.MessageCode);
		}

		[Fact]
		public void AUserObjectReusedForAnotherNameSignsInAndLoadsThatUser()
		{
			int roleId = NewRole(NewProcess()).RoleId;
			User alice = NewUser("Alice1!", roleId);
			User bob = NewUser("Bob1!", roleId);
			User page = SignIn(alice.LogonUser, "Alice1!");

			// One User object is reused across names: a wrong password for bob leaves it signed
			// out, and the right one switches its UserId to bob.
			page.Login(bob.LogonUser, "Alice1!", "S");
			Assert.False(page.IsLoggedIn);
			page.Login(bob.LogonUser, "Bob1!", "S");
			Assert.Equal(bob.UserId, page.UserId);
			// Both Load overloads also replace the user the object holds with the named one.
			page.Load(alice.LogonUser, User.AssociatedObjects.None);
			Assert.Equal(alice.UserId, page.UserId);
			page.Load(bob.LogonUser, false, false);
			Assert.Equal(bob.UserId, page.UserId);
		}

		[Fact]
		public void AUserWithoutANameOrPasswordIsNotSaved()
		{
			User user = F.CreateUser();
			user.FirstName = "Pat";
			user.LastName = "Staff";
			user.Password = "Pw1!";
			// With no LogonUser, validation stops at the name check before the password is looked
			// at.
			user.Save();
			Assert.Equal("Business.Security.User.IsValidLogonUser.LogonUserNotSpecified", user.MessageCode);

			user.LogonUser = Unique("staff");
			// A password of only a space counts as not specified, and Loaded stays false because
			// nothing was stored.
			user.Password = " ";
			user.Save();
			Assert.Equal("Business.Security.User.IsValidPassword.PasswordNotSpecified", user.MessageCode);
			Assert.False(user.Loaded);
		}

		[Fact]
		public void SaveRolesAddsTheSelectedRolesAndRemovesTheOthers()
		{
			Process firstProcess = NewProcess();
			Process secondProcess = NewProcess();
			Role first = NewRole(firstProcess);
			Role second = NewRole(secondProcess);
			User loaded = LoadUser(NewUser("Pw1!", first.RoleId).UserId);

			// SaveRoles removes a link whose UserAssociation is no longer Selected, and inserts a
			// link for a role that carries a RoleId in its UserAssociation.
			loaded.Roles.FindById(first.RoleId).UserAssociation.Selected = false;
			Role added = F.CreateRole(second.RoleId);
			added.Load();
			added.UserAssociation.RoleId = second.RoleId;
			loaded.Roles.Add(added);
			loaded.SaveRoles();
			Assert.Equal("Business.Security.User.SaveRoles.RolesUpdateSuccessful", loaded.MessageCode);

			User reloaded = LoadUser(loaded.UserId);
			Assert.Null(reloaded.Roles.FindById(first.RoleId));
			Assert.NotNull(reloaded.Roles.FindById(second.RoleId));
			// Process access follows the new set of roles: the second role's process is gained and
			// the first role's is lost.
			Assert.True(reloaded.HasProcess(secondProcess.Code));
			Assert.False(reloaded.HasProcess(firstProcess.Code));
		}

		[Fact]
		public void UsersLoadAllInARoleAndNotInARole()
		{
			Role role = NewRole(NewProcess());
			User member = NewUser("Pw1!", role.RoleId);
			User outsider = NewUser("Pw1!", NewRole(NewProcess()).RoleId);

			Users all = F.CreateUsers();
			all.Load();
			Assert.NotNull(all.FindById(member.UserId));
			Assert.NotNull(all.FindById(outsider.UserId));

			Users inRole = F.CreateUsers();
			// Filtering by RoleId returns only that role's member, and each user comes back with
			// the link's RoleId and a stored AssociationId.
			inRole.Filter.Add(Users.FilterOptions.RoleId, role.RoleId);
			inRole.Load();
			Assert.Equal(1, inRole.Count);
			User found = inRole[0];
			Assert.Equal(member.UserId, found.UserId);
			Assert.Equal(role.RoleId, found.RoleAssociation.RoleId);
			Assert.True(found.RoleAssociation.AssociationId > 0);

			Users notInRole = F.CreateUsers();
			notInRole.Filter.Add(Users.FilterOptions.RoleId, role.RoleId);
			// NotFilter turns the role filter around, giving users outside the role.
			notInRole.Filter.Add(Users.FilterOptions.NotFilter, true);
			notInRole.Load();
			Assert.Null(notInRole.FindById(member.UserId));
			Assert.NotNull(notInRole.FindById(outsider.UserId));

			Users empty = F.CreateUsers();
			// A role with no users gives the UserNotFound code instead of an empty list with no
			// message.
			empty.Filter.Add(Users.FilterOptions.RoleId, NewRole().RoleId);
			empty.Load();
			Assert.Equal("Business.Security.Users.Load.UserNotFound", empty.MessageCode);

			Users unknown = F.CreateUsers();
			// NotFilter with nothing to turn around ends in MessageNumber 1000.
			unknown.Filter.Add(Users.FilterOptions.NotFilter, true);
			unknown.Load();
			Assert.Equal(1000, unknown.MessageNumber);
		}

		[Fact]
		public void RoleSavesAndLoadsByIdAndByCode()
		{
			Role role = NewRole();

			Role byCode = F.CreateRole();
			// Loading by code finds the saved role, and AdjustmentLimit 250 is stored and read
			// back by id.
			byCode.Load(role.Code);
			Assert.Equal(role.RoleId, byCode.RoleId);
			byCode.Name = Unique("Renamed");
			byCode.AdjustmentLimit = 250;
			byCode.Save();
			Assert.Equal("Business.Security.Role.SaveExisting.RoleUpdateSuccessful", byCode.MessageCode);

			Role byId = F.CreateRole();
			byId.Load(role.RoleId);
			Assert.Equal(byCode.Name, byId.Name);
			Assert.Equal(250, byId.AdjustmentLimit);

			Role missing = F.CreateRole();
			// int.MaxValue is used as an id that is not expected to exist, and gives RoleNotFound.
			missing.Load(int.MaxValue);
			Assert.Equal("Business.Security.Role.Load.RoleNotFound", missing.MessageCode);

			Role unnamed = F.CreateRole();
			unnamed.Code = Unique("R");
			// A role with a code but no name fails validation and is not stored.
			unnamed.Save();
			Assert.Equal("Business.Security.Role.IsValidName.NameNotSpecified", unnamed.MessageCode);
			Assert.False(unnamed.Loaded);
		}

		[Fact]
		public void RoleSavesAndLoadsItsProcessesAndUsers()
		{
			Process kept = NewProcess();
			Process dropped = NewProcess();
			Role role = NewRole(kept, dropped);
			User member = LoadUser(NewUser("Pw1!", NewRole(NewProcess()).RoleId).UserId);

			Role loaded = F.CreateRole(role.RoleId);
			// Load(true) brings in the processes and users as well. Clearing Selected on one
			// process and calling SaveProcesses removes only that link.
			loaded.Load(true);
			Assert.Equal(2, loaded.Processes.Count);
			loaded.Processes.FindById(dropped.ProcessId).RoleAssociation.Selected = false;
			loaded.SaveProcesses();
			// The member already has another role, so HasProcess(kept.Code) afterwards shows the
			// link written by SaveUsers.
			member.RoleAssociation.UserId = member.UserId;
			loaded.Users.Add(member);
			loaded.SaveUsers();
			Assert.Equal(0, loaded.MessageNumber);

			Role reloaded = F.CreateRole(role.RoleId);
			reloaded.Load(true);
			Assert.Equal(1, reloaded.Processes.Count);
			Assert.Equal(kept.ProcessId, reloaded.Processes[0].ProcessId);
			Assert.NotNull(reloaded.Users.FindById(member.UserId));
			Assert.True(LoadUser(member.UserId).HasProcess(kept.Code));
		}

		[Fact]
		public void RoleSavesItsRewardsAndAccountHistoryTypes()
		{
			try
			{
				// BeAWebPage sets HttpContext.Current, and the finally block puts it back to null
				// so it does not carry into other tests.
				BeAWebPage(Unique("urn:security:"));
				Role role = NewRole();
				Reward kept = CatalogFactory.CurrentFactory.CreateReward();
				Reward dropped = CatalogFactory.CurrentFactory.CreateReward();
				foreach (Reward reward in new[] { kept, dropped })
				{
					reward.Name = Unique("Reward");
					reward.Save();
					// Rewards are added without setting their RoleAssociation. SaveRewards links
					// both of them, and a later save with one deselected unlinks that one.
					role.Rewards.Add(reward);
				}
				role.SaveRewards();
				Assert.Equal("Business.Security.Role.SaveRewards.RoleRewardsSaveSuccessful", role.MessageCode);

				Role loaded = F.CreateRole(role.RoleId);
				loaded.LoadRewards();
				Assert.Equal(2, loaded.Rewards.Count);
				loaded.Rewards.FindById(dropped.RewardId).RoleAssociation.Selected = false;
				loaded.SaveRewards();
				// The links are checked from the reward side, through the Roles reward filter.
				Assert.NotNull(RolesBy(Roles.FilterOptions.RewardId, kept.RewardId, false).FindById(role.RoleId));
				Assert.Equal(0, RolesBy(Roles.FilterOptions.RewardId, dropped.RewardId, false).Count);

				// Every type gets a link to the role; the role's own types keep their flags.
				AccountHistoryType other = NewAccountHistoryType();
				AccountHistoryType chosen = NewAccountHistoryType();
				chosen.RoleAssociation.AccountHistoryTypeId = chosen.AccountHistoryTypeId;
				chosen.RoleAssociation.AdjustmentSelectFlag = true;
				role.AccountHistoryTypes.Add(chosen);
				role.SaveAccountHistoryTypes();
				Assert.Equal(0, role.MessageNumber);
				// Looking up the role through each type filter returns the stored link flags: true
				// for the type the role held, false for the other type.
				Assert.True(RolesBy(Roles.FilterOptions.AccountHistoryTypeId, chosen.AccountHistoryTypeId, false)
					.FindById(role.RoleId).AccountHistoryTypeAssociation.AdjustmentSelectFlag);
				Assert.False(RolesBy(Roles.FilterOptions.AccountHistoryTypeId, other.AccountHistoryTypeId, false)
					.FindById(role.RoleId).AccountHistoryTypeAssociation.AdjustmentSelectFlag);
			}
			finally
			{
				HttpContext.Current = null;
			}
		}

		/// <summary>
		/// Saves a new account history type with a unique name and code, failing the test if the
		/// save sets a message.
		/// </summary>
		private static AccountHistoryType NewAccountHistoryType()
		{
			AccountHistoryType type = MembershipFactory.CurrentFactory.CreateAccountHistoryType();
			type.Name = Unique("Event");
			type.Code = Unique("E");
			type.Save();
			Assert.Equal(0, type.MessageNumber);
			return type;
		}

		[Fact]
		public void RolesLoadByTheirFilters()
		{
			Process process = NewProcess();
			Role linked = NewRole(process);
			Role other = NewRole(NewProcess());
			User user = NewUser("Pw1!", linked.RoleId);

			Roles all = F.CreateRoles();
			all.Load();
			// The Roles collection can be indexed by role name as well as searched by id.
			Assert.Equal(linked.RoleId, all[linked.Name].RoleId);
			Assert.NotNull(all.FindById(other.RoleId));

			// Passing a user id to CreateRoles limits the load to that user's roles and fills each
			// UserAssociation.UserId.
			Roles byUser = F.CreateRoles(user.UserId);
			byUser.Load();
			Assert.Equal(1, byUser.Count);
			Assert.Equal(user.UserId, byUser[0].UserAssociation.UserId);

			Roles notByUser = RolesBy(Roles.FilterOptions.UserId, user.UserId, true);
			Assert.Null(notByUser.FindById(linked.RoleId));
			Assert.NotNull(notByUser.FindById(other.RoleId));

			// The process filter returns only the linked role, carrying the link's ProcessId in
			// its ProcessAssociation.
			Roles byProcess = RolesBy(Roles.FilterOptions.ProcessId, process.ProcessId, false);
			Assert.Equal(process.ProcessId, byProcess.FindById(linked.RoleId).ProcessAssociation.ProcessId);
			Assert.Equal(1, byProcess.Count);

			Assert.Equal(linked.RoleId, RolesBy(Roles.FilterOptions.RoleCode, linked.Code, false)[0].RoleId);
			Roles notByCode = RolesBy(Roles.FilterOptions.RoleCode, linked.Code, true);
			Assert.False(notByCode.ExistsInCollection(linked.RoleId));
			Assert.True(notByCode.ExistsInCollection(other.RoleId));

			// ProcessId combined with NotFilter is not supported, which the filter reports as
			// NoMatchingCombination instead of loading.
			Roles unknown = RolesBy(Roles.FilterOptions.ProcessId, process.ProcessId, true);
			Assert.Equal("Toolkit.VaultFilter.GetProcedureParameters.NoMatchingCombination", unknown.MessageCode);
		}

		/// <summary>
		/// Builds one filter, optionally adds NotFilter = true, then loads. Failures show up in the
		/// collection's message fields rather than as exceptions.
		/// </summary>
		private static Roles RolesBy(int option, object value, bool not)
		{
			Roles roles = F.CreateRoles();
			roles.Filter.Add(option, value);
			if (not)
			{
				roles.Filter.Add(Roles.FilterOptions.NotFilter, true);
			}
			roles.Load();
			return roles;
		}

		[Fact]
		public void ProcessSavesLoadsAndKeepsItsRoles()
		{
			Process process = NewProcess();
			process.Description = "Changed";
			process.Save();
			Assert.Equal("Business.Security.Process.SaveExisting.ProcessUpdateSuccessful", process.MessageCode);
			Role role = NewRole();

			Process byCode = F.CreateProcess();
			byCode.Load(process.Code);
			Assert.Equal(process.ProcessId, byCode.ProcessId);
			Assert.Equal("Changed", byCode.Description);
			// The loaded process is given a fresh Roles collection, so SaveRoles sees only the one
			// role added here.
			byCode.Roles = F.CreateRoles();
			role.ProcessAssociation.RoleId = role.RoleId;
			byCode.Roles.Add(role);
			byCode.SaveRoles();
			Assert.Equal("Business.Security.Process.SaveRoles.ProcessRolesSaveSuccessful", byCode.MessageCode);

			Process withRoles = F.CreateProcess(process.ProcessId);
			// Load(true) loads the roles with their stored links. Clearing Selected and calling
			// SaveRoles deletes that link, which LoadRoles then confirms.
			withRoles.Load(true);
			Role found = withRoles.Roles.FindById(role.RoleId);
			Assert.True(found.ProcessAssociation.AssociationId > 0);
			found.ProcessAssociation.Selected = false;
			withRoles.SaveRoles();
			withRoles.LoadRoles();
			Assert.Equal(0, withRoles.Roles.Count);

			Process unnamed = F.CreateProcess();
			unnamed.Code = Unique("P");
			// A process with a code but no name fails name validation.
			unnamed.Save();
			Assert.Equal("Business.Security.Process.IsValidName.NameNotSpecified", unnamed.MessageCode);
		}

		[Fact]
		public void ProcessesLoadByTheirFiltersAndAreFoundByIdAndCode()
		{
			Process process = NewProcess();
			Role role = NewRole(process);
			User user = NewUser("Pw1!", role.RoleId);

			Processes all = F.CreateProcesses();
			all.Load();
			Assert.Equal(process.Code, all.FindById(process.ProcessId).Code);

			Processes byRole = F.CreateProcesses();
			byRole.Filter.Add(Processes.FilterOptions.RoleId, role.RoleId);
			byRole.Load();
			// Processes found through the role filter carry that role's id in their
			// RoleAssociation.
			Assert.Equal(role.RoleId, byRole.FindByCode(process.Code).RoleAssociation.RoleId);

			Processes byUser = F.CreateProcesses(user.UserId);
			byUser.Load();
			Assert.Equal(process.ProcessId, byUser[process.Name].ProcessId);

			Processes extended = F.CreateProcesses();
			// The three filters combine. The test expects "one thing", part of the description set
			// in NewProcess, to match, giving exactly this one process.
			extended.Filter.Add(Processes.FilterOptions.Code, process.Code);
			extended.Filter.Add(Processes.FilterOptions.Name, process.Name);
			extended.Filter.Add(Processes.FilterOptions.Description, "one thing");
			extended.Load();
			Assert.True(extended.ExistsInCollection(process.ProcessId));
			Assert.Equal(1, extended.Count);
		}

		[Fact]
		public void AssociationsSaveAndDeleteTheirRows()
		{
			Process process = NewProcess();
			Role role = NewRole();
			User user = NewUser("Pw1!", NewRole(NewProcess()).RoleId);

			RoleProcessAssociation roleProcess = F.CreateRoleProcessAssociation();
			roleProcess.RoleId = role.RoleId;
			roleProcess.ProcessId = process.ProcessId;
			// Saving a new association row sets a positive AssociationId, and the role filter then
			// finds the link.
			roleProcess.Save();
			Assert.True(roleProcess.AssociationId > 0);
			Assert.Equal(1, RolesBy(Roles.FilterOptions.ProcessId, process.ProcessId, false).Count);
			// Delete removes the row and puts AssociationId back to 0. A second Delete is refused
			// as not saved rather than throwing.
			roleProcess.Delete();
			Assert.Equal(0, roleProcess.AssociationId);
			Assert.Equal(0, RolesBy(Roles.FilterOptions.ProcessId, process.ProcessId, false).Count);
			roleProcess.Delete();
			Assert.Equal("Toolkit.VaultAssociationBase.IsValidForDelete.AssociationNotSaved", roleProcess.MessageCode);

			UserRoleAssociation userRole = F.CreateUserRoleAssociation();
			userRole.UserId = user.UserId;
			userRole.RoleId = role.RoleId;
			userRole.Save();
			Assert.NotNull(RolesBy(Roles.FilterOptions.UserId, user.UserId, false).FindById(role.RoleId));
			userRole.Delete();
			Assert.Null(RolesBy(Roles.FilterOptions.UserId, user.UserId, false).FindById(role.RoleId));

			// Derived from the new role's id. No AccountHistoryType is saved with this id; only
			// the link row uses it.
			int accountHistoryTypeId = 900000000 + role.RoleId;
			// This association comes from the core Business factory, not the security factory used
			// elsewhere in the file.
			RoleAccountHistoryTypeAssociation roleType = Obvifen.PRIVAVEX.Vault.Core.Business.Factory.CurrentFactory.CreateRoleAccountHistoryTypeAssociation();
			roleType.RoleId = role.RoleId;
			roleType.AccountHistoryTypeId = accountHistoryTypeId;
			roleType.FollowUpShowFlag = true;
			roleType.Save();
			roleType.AdjustmentSelectFlag = true;
			// The second Save updates the same row, so both flags are stored and the flag never
			// set reads false.
			roleType.Save();
			Assert.Equal("Toolkit.VaultAssociationBase.SaveExisting.AssociationUpdateSuccessful", roleType.MessageCode);
			RoleAccountHistoryTypeAssociation stored = RolesBy(Roles.FilterOptions.AccountHistoryTypeId, accountHistoryTypeId, false)[0].AccountHistoryTypeAssociation;
			Assert.Equal(roleType.AssociationId, stored.AssociationId);
			Assert.True(stored.FollowUpShowFlag && stored.AdjustmentSelectFlag);
			Assert.False(stored.DispositionSelectFlag);
			// Unlike the other two associations, this one throws NotSupportedException on Delete.
			Assert.Throws<NotSupportedException>(() => roleType.Delete());
		}
	}
}
