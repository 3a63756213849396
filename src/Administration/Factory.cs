using System;
using System.Web.UI;
using System.Xml.Serialization;
using System.Web.UI.WebControls;
using System.Web;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Administration
{
    /// <summary>
    /// This is a replaceable factory for the administration objects. A subclass overrides the
    /// virtual Create methods and is installed through CurrentFactory. Bulletins then uses it for
    /// its filter and for every item it fills.
    /// </summary>
    public class Factory
    {
        #region constants

        #endregion

        #region fields

        /// <summary>
        /// A single instance is shared by all requests in the application domain. Replacing it
        /// affects every later create call.
        /// </summary>
        private static Factory currentFactory;

        #endregion

        #region constructors

        public Factory()
        {

        }

        /// <summary>
        /// The static constructor installs the default factory before first use. Because the setter
        /// maps null to a new default, the field is never left null through these methods.
        /// </summary>
        static Factory()
        {
            currentFactory = null;
            SetCurrentFactoryToDefault();
        }

        #endregion

        #region methods

        /// <summary>
        /// Static method used to retrieve the current factory.
        /// </summary>
        /// <returns>The current factory</returns>
        public static Factory GetCurrentFactory()
        {
            try
            {
                // This guards the field directly. Through the shown setters it only triggers if
                // the field was never initialized.
                if (currentFactory == null)
                    throw new Exception("Administration.Factory has not been created.");

                return currentFactory;
            }
            catch (Exception ex)
            {

                throw new VaultException(ex, "", "Getting the Administration factory instance.", true, false);
            }
        }

        /// <summary>
        /// Static method used to set the current factory.
        /// </summary>
        /// <param name="factory">The factory object to set as the current one</param>
        public static void SetCurrentFactory(Factory factory)
        {
            try
            {
                // Null means "reset to a new default factory", not "clear the factory".
                if (factory == null)
                {
                    currentFactory = new Factory();
                }
                else
                {
                    currentFactory = factory;
                }
            }
            catch (Exception ex)
            {

                throw new VaultException(ex, "", "Assigning the factory.", true, false);
            }
        }

        /// <summary>
        /// Static method used to reset the current factory object to the default factory.
        /// </summary>
        public static void SetCurrentFactoryToDefault()
        {
            try
            {
                // This relies on SetCurrentFactory treating null as a request for the default.
                SetCurrentFactory(null);
            }
            catch (Exception ex)
            {

                throw new VaultException(ex, "", "Resetting the factory.", true, false);
            }
        }


        #endregion

        #region properties

        /// <summary>
        /// Read-write property which wraps the static factory methods to get and set the factory instance.
        /// </summary>
        public static Factory CurrentFactory
        {
            get
            {
                // The property goes through the methods so that failures surface as
                // VaultException.
                return GetCurrentFactory();
            }

            set
            {
                SetCurrentFactory(value);
            }
        }

        #endregion

        #region instance methods

        /// <summary>
        /// Factory method to create and return a Bulletin object instance.
        /// </summary>
        /// <returns>Newly created Bulletin object</returns>
        public virtual Bulletin CreateBulletin()
        {
            try
            {
                Bulletin bulletin = new Bulletin();
                return bulletin;
            }
            catch (Exception ex)
            {
                // The runtime type name is included, so the error identifies a substituted
                // factory.
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Bulletin instance.", true, false);
            }
        }

        /// <summary>
        /// Factory method to create and return a Bulletin object instance.
        /// </summary>
        /// <returns>Newly created Bulletin object</returns>
        public virtual Bulletin CreateBulletin(int bulletinId)
        {
            try
            {
                Bulletin bulletin = new Bulletin(bulletinId);
                return bulletin;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Bulletin instance with unique ID.", true, false);
            }
        }
        /// <summary>
        /// Factory method to create and return a BulletinImportanceType object instance.
        /// </summary>
        /// <returns>Newly created BulletinImportanceType object</returns>
        public virtual BulletinImportanceType CreateBulletinImportanceType()
        {
            try
            {
                BulletinImportanceType bulletinImportanceType = new BulletinImportanceType();
                return bulletinImportanceType;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating BulletinImportanceType instance.", true, false);
            }
        }

        /// <summary>
        /// Factory method to create and return a BulletinImportanceType object instance.
        /// </summary>
        /// <returns>Newly created BulletinImportanceType object</returns>
        public virtual BulletinImportanceType CreateBulletinImportanceType(int bulletinImportanceTypeId)
        {
            try
            {
                BulletinImportanceType bulletinImportanceType = new BulletinImportanceType(bulletinImportanceTypeId);
                return bulletinImportanceType;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating BulletinImportanceType instance with unique ID.", true, false);
            }
        }

        /// <summary>
        /// Factory method to create and return a BulletinImportanceTypes object instance.
        /// </summary>
        /// <returns>Newly created BulletinImportanceTypes object</returns>
        public virtual BulletinImportanceTypes CreateBulletinImportanceTypes()
        {
            try
            {
                BulletinImportanceTypes bulletinImportanceTypes = new BulletinImportanceTypes();
                return bulletinImportanceTypes;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating BulletinImportanceTypes instance.", true, false);
            }
        }

        /// <summary>
        /// Factory method to create and return an BulletinImportanceTypes filter object instance.
        /// </summary>
        /// <returns>Newly created BulletinImportanceTypes filter object</returns>
        public virtual VaultFilter CreateBulletinImportanceTypesFilter()
        {
            try
            {
                return new VaultFilter(typeof(BulletinImportanceTypes.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating BulletinImportanceTypes VaultFilter instance.", true, false);
            }
        }
        /// <summary>
        /// Factory method to create and return a Bulletins object instance.
        /// </summary>
        /// <returns>Newly created Bulletins object</returns>
        public virtual Bulletins CreateBulletins()
        {
            try
            {
                Bulletins bulletins = new Bulletins();
                return bulletins;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Bulletins instance.", true, false);
            }
        }

        /// <summary>
        /// Factory method to create and return a Bulletins object instance.
        /// </summary>
        /// <returns>Newly created Bulletins object</returns>
        public virtual Bulletins CreateBulletins(bool loadItems)
        {
            try
            {
                Bulletins bulletins = new Bulletins(loadItems);
                return bulletins;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Bulletins instance and loading all items.", true, false);
            }
        }

        /// <summary>
        /// Factory method to create and return an Bulletins filter object instance.
        /// </summary>
        /// <returns>Newly created Bulletins filter object</returns>
        public virtual VaultFilter CreateBulletinsFilter()
        {
            try
            {
                // The filter is built from the nested Bulletins.FilterOptions type. That type adds
                // ViewDate and LastViewDate to the base options.
                return new VaultFilter(typeof(Bulletins.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Bulletins VaultFilter instance.", true, false);
            }
        }
        #region Script

        public virtual Script CreateScript()
        {
            try
            {
                Script Script = new Script();
                return Script;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Bulletins instance and loading all items.", true, false);
            }
        }

        #endregion Script
// include factory statements above here
        #region Program Settings
        /// <summary>
        /// Called to create and return a new configuration object with no parameters.
        /// </summary>
        /// <returns></returns>
        public virtual ProgramInformation CreateProgramInformation()
        {
            try
            {
                return new ProgramInformation();
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Instance.", true, false);
            }
        }

        public virtual ProgramInformationList CreateProgramInformationList()
        {
            try
            {
                return new ProgramInformationList();
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Instance.", true, false);
            }
        }

        /// <summary>
        /// Factory method to create and return an ProgramInformationList filter object instance.
        /// </summary>
        /// <returns>Newly created ProgramInformationList filter object</returns>
        public virtual VaultFilter CreateProgramInformationListFilter()
        {
            try
            {
                return new VaultFilter(typeof(ProgramInformationList.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating ProgramInformationList VaultFilter instance.", true, false);
            }
        }
        #endregion

        #endregion
    }
}
