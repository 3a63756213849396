using System;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Security
{
    /// <summary>
    /// The call instance for the factory abstracts the creation of the
    /// database methods - allows the developer to change the DB calls without
    /// having to change any code throughout this component.
    /// </summary>
    public class Factory
    {
        #region Class variables.
		
        /// <summary>
        /// One shared instance serves the whole AppDomain, and replacing it changes what every
        /// later Create call returns. The reference is written without a lock, so a caller racing a
        /// replacement may get either factory.
        /// </summary>
        private static Factory currentFactory;

        #endregion

        #region Constructors.

        /// <summary>
        /// Inheritable access to constructor so other factories can inherit the default factory methods.
        /// </summary>
        protected Factory()
        {
        }

        /// <summary>
        /// Static constructor.
        /// </summary>
        static Factory()
        {
            // set the current factory to null.
            currentFactory = null;
			
            // call the reset to default method to create the current value.
            SetCurrentFactoryToDefault();
        }

        #endregion

        #region Singleton methods.

        /// <summary>
        /// get method for retrieving the factory class.
        /// </summary>
        /// <returns>the static instance of the factory class.</returns>
        public static Factory GetCurrentFactory()
        {
            try
            {
                if(currentFactory == null)
                    throw new Exception("Security.Factory has not been created.");

                return currentFactory;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", "Getting the Security Factory instance.", true, false);
            }
        }
		
        /// <summary>
        /// interface for setting the factory class.
        /// </summary>
        /// <param name="factory">the overloaded factory class to use for all the get methods.</param>
        public static void SetCurrentFactory(Factory factory)
        {
            try
            {
                // Passing null never clears the factory; it installs a fresh default Factory. So
                // CurrentFactory = null has the same effect as SetCurrentFactoryToDefault, and the
                // stored reference stays non-null.
                if(factory == null)
                {
                    currentFactory = new Factory();
                }
                else
                {
                    // The passed instance is stored by reference, so any state held in a subclass
                    // factory is shared by every caller.
                    currentFactory = factory ;
                }
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", "Assigning the Factory.CurrentFactory", true, false);
            }
        }

        #endregion

        #region Singleton Accessors.

        /// <summary>
        /// property accessor for the current (static) instance of the factory.
        /// </summary>
        public static Factory CurrentFactory
        {
            // Both accessors go through the methods, so the null handling and the exception
            // wrapping apply to property use as well.
            get{ return GetCurrentFactory(); }
            set{ SetCurrentFactory(value); }
        }

        /// <summary>
        /// sets the current factory to an instance of the base class resetting any 
        /// preveously assigned overridden factories.
        /// </summary>
        public static void SetCurrentFactoryToDefault()
        {
            try
            {
                // Relies on the null case of SetCurrentFactory. The static constructor calls this
                // to install the first instance.
                SetCurrentFactory(null);
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", "Resetting the Factory.CurrentFactory", true, false);
            }
        }
        #endregion

        #region Create methods.

        /// <summary>
        /// Default method to use to create a user instance.
        /// </summary>
        /// <returns>New user instance</returns>
        public virtual User CreateUser()
        {
            // Every Create method is virtual so a subclass can return derived types. An override
            // takes effect only for callers that go through CurrentFactory rather than
            // constructing the objects directly.
            try
            {
                return new User();
            }
            catch (Exception ex)
            {
                // GetType() gives the runtime type, so when a subclass inherits this default the
                // message starts with the subclass's full name, as in "<subclass full name>:
                // Creating User instance."
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating User instance.", true, false);
            }
        }

        /// <summary>
        /// Default method to use to create a Users instance.
        /// </summary>
        /// <returns>New users instance</returns>
        public virtual Users CreateUsers()
        {
            try
            {
                return new Users();
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating Users instance.", true, false);
            }
        }

        /// <summary>
        /// Default method to use to create a Process instance.
        /// </summary>
        /// <returns>New process instance</returns>
        public virtual Process CreateProcess()
        {
            try
            {
                return new Process();
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating Process instance.", true, false);
            }
        }

        /// <summary>
        /// Default method to use to create a Process instance with a specific ID.
        /// </summary>
        /// <returns>New process instance</returns>
        public virtual Process CreateProcess(int processId)
        {
            try
            {
                // This id, and the ids in the other overloads below, are passed through unchanged.
                // This factory makes no range check on them.
                return new Process(processId);
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating Process instance with unique ID assignment.", true, false);
            }
        }

        /// <summary>
        /// Default method to use to create a Process instance with a specific name and description.
        /// </summary>
        /// <returns>New process instance</returns>
        public virtual Process CreateProcess(string name, string description)
        {
            try
            {
                return new Process(name, description);
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating Process instance with name and description assignments.", true, false);
            }
        }

        /// <summary>
        /// Default method to use to create a Processes instance.
        /// </summary>
        /// <returns>New processes instance</returns>
        public virtual Processes CreateProcesses()
        {
            try
            {
                return new Processes();
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating Processes instance.", true, false);
            }
        }

        /// <summary>
        /// Default method to use to create a Processes instance with a user filter.
        /// </summary>
        /// <returns>New processes instance</returns>
        public virtual Processes CreateProcesses(int userId)
        {
            try
            {
                return new Processes(userId);
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating Processes instance with user filter assignment.", true, false);
            }
        }

        /// <summary>
        /// Default method to use to create a Role instance.
        /// </summary>
        /// <returns>New role instance</returns>
        public virtual Role CreateRole()
        {
            try
            {
                return new Role();
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating Role instance.", true, false);
            }
        }

        /// <summary>
        /// Default method to use to create a Role instance with a specific id.
        /// </summary>
        /// <returns>New role instance</returns>
        public virtual Role CreateRole(int roleId)
        {
            try
            {
                return new Role(roleId);
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating Role instance with unique ID.", true, false);
            }
        }

        /// <summary>
        /// Default method to use to create a Roles instance.
        /// </summary>
        /// <returns>New roles instance</returns>
        public virtual Roles CreateRoles()
        {
            try
            {
                return new Roles();
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating Roles instance.", true, false);
            }
        }

        /// <summary>
        /// Default method to use to create a Roles instance with a userID filter.
        /// </summary>
        /// <returns>New roles instance</returns>
        public virtual Roles CreateRoles(int userId)
        {
            try
            {
                return new Roles(userId);
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating Roles instance with user ID.", true, false);
            }
        }

        /// <summary>
        /// Default method to use to create a UserRoleAssociation instance.
        /// </summary>
        /// <returns>New UserRoleAssociation instance</returns>
        public virtual UserRoleAssociation CreateUserRoleAssociation()
        {
            try
            {
                return new UserRoleAssociation();
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating UserRoleAssociation instance.", true, false);
            }
        }

        /// <summary>
        /// Default method to use to create a RoleProcessAssociation instance.
        /// </summary>
        /// <returns>New RoleProcessAssociation instance</returns>
        public virtual RoleProcessAssociation CreateRoleProcessAssociation()
        {
            try
            {
                return new RoleProcessAssociation();
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating RoleProcessAssociation instance.", true, false);
            }
        }

        /// <summary>
        /// Default method to use to create an instance of the Filter class
        /// for the Users class.
        /// </summary>
        /// <returns>New instance of the Filter class for Users.</returns>
        public virtual Toolkit.VaultFilter CreateUsersFilter()
        {
            try
            {
                // Each filter is built from the nested FilterOptions type of its collection. A
                // subclass overrides this method to supply a different option set.
                return new Toolkit.VaultFilter(typeof(Users.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating Users VaultFilter instance.", true, false);
            }
        }

        /// <summary>
        /// Default method to use to create an instance of the Filter class
        /// for the Roles class.
        /// </summary>
        /// <returns>New instance of the Filter class for the Roles class.</returns>
        public virtual Toolkit.VaultFilter CreateRolesFilter()
        {
            try
            {
                return new Toolkit.VaultFilter(typeof(Roles.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating Roles VaultFilter instance.", true, false);
            }
        }
        
        /// <summary>
        /// Default method to use to create an instance of the Filter class
        /// for the Processes class.
        /// </summary>
        /// <returns>New instance of the Filter class for the Processes class.</returns>
        public virtual Toolkit.VaultFilter CreateProcessesFilter()
        {
            try
            {
                return new Toolkit.VaultFilter(typeof(Processes.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", this.GetType().FullName + ": " + "Creating Processes VaultFilter instance.", true, false);
            }
        }
        #endregion
    }
}
