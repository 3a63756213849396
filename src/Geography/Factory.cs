using System;

using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Geography
{

/// <summary>
/// The factory to use to create instances of Geographical objects
/// </summary>
    public class Factory
    {
        //Attributes
        private static Factory currentFactory;

        //Constructors
        /// <summary>
        /// Creates a new instance of the 
        /// <see cref="Factory"/> class.
        /// </summary>
        protected Factory()
        {
        }

        /// <summary>
        /// Installs the base factory once per AppDomain. After this runs, currentFactory is never
        /// null, because the only other assignment turns null into a new base Factory.
        /// </summary>
        static Factory() 
        {
            currentFactory = null;
            SetCurrentFactoryToDefault();
        }

        public static Factory  GetCurrentFactory ()
        {
            
            try
            {
                if (currentFactory == null)
                    throw new VaultException("Geography.Factory has not been created");
                else
                    return currentFactory;
            }
            catch (VaultException ax)
            {
                throw ax;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", "Getting the Geography Factory instance.", true, false);
            }
        
        }
        /// <summary>
        /// Passing null restores the base factory instead of clearing it. The instance is static,
        /// so a replacement applies to every caller in the AppDomain, including the factory calls
        /// in States loading.
        /// </summary>
        public static void  SetCurrentFactory (Factory Factory)
        {
            try
            {
                if (Factory == null)
                {
                    // The protected constructor is reachable here, so outside callers can get a
                    // base instance only through this path.
                    currentFactory = new Factory();
                }
                else
                {
                    currentFactory = Factory;
                }
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", "Assigning the Factory.CurrentFactory", true, false);
            }
        
        }
        /// <summary>
        /// Assigning null through this property resets to the default, the same as
        /// SetCurrentFactoryToDefault.
        /// </summary>
        public static Factory CurrentFactory 
        {
            get
            {
                return GetCurrentFactory ();
            }
            set 
            {
                SetCurrentFactory (value);
            }
            
        }

        public static void  SetCurrentFactoryToDefault ()
        {
            try
            {
                SetCurrentFactory(null);
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", "Resetting the Factory.CurrentFactory", true, false);
            }
        
        }

/// <summary>
/// Creates an instance of Geography\Countries class 
/// </summary>
/// <returns>
/// Returns the Geography\Countries instance
/// </returns>
/// <exception cref="VaultException">
/// Program halting exception.  
/// </exception>
        public virtual Countries CreateCountries()
        {
            try
            {
                // The Create methods are virtual, so a subclass installed with SetCurrentFactory
                // can return derived types through these base return types.
                Countries aCountries = new Countries( );
                return aCountries;
            }
            catch (Exception ex)
            {
                // GetType() gives the runtime subclass, so the message names the installed factory
                // rather than this base class.
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating Countries instance.", true, false);
            }

        }
/// <summary>
/// Creates a VaultFilter for the Geography\Countries class 
/// </summary>
/// <returns>
/// Returns the VaultFilter for the geography.Countries filter options
/// </returns>
/// <exception cref="VaultException">
/// Program halting exception.  
/// </exception>
        public virtual VaultFilter CreateCountriesFilter()
        {

            try
            {
                // The filter takes its options from the Countries.FilterOptions enum type.
                return new VaultFilter(typeof (Countries.FilterOptions) );
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating Countries VaultFilter instance.", true, false);
            }

        }
/// <summary>
/// Creates an instance of Geography\Country class 
/// </summary>
/// <returns>
/// Returns the Geography\Country instance
/// </returns>
/// <exception cref="VaultException">
/// Program halting exception.  
/// </exception>
        public virtual Country CreateCountry()
        {
            try
            {
                Country aCountry = new Country( );
                return aCountry;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating Country instance.", true, false);
            }

        }
/// <summary>
/// Creates an instance of Geography\State class 
/// </summary>
/// <returns>
/// Returns the geography\State instance
/// </returns>
/// <exception cref="VaultException">
/// Program halting exception.  
/// </exception>
        public virtual State CreateState()
        {
            try
            {
                State aState = new State( );
                return aState;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating State instance.", true, false);
            }

        }
/// <summary>
/// Creates an instance of Geography\States class 
/// </summary>
/// <returns>
/// Returns the geography\States instance
/// </returns>
/// <exception cref="VaultException">
/// Program halting exception.  
/// </exception>
        public virtual States CreateStates()
        {

            try
            {
                States aStates = new States( );
                return aStates;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating States instance.", true, false);
            }

        }
/// <summary>
/// Creates an instance of Geography\States class and loads the list of items
/// </summary>
/// <param name="loadItems">
/// Load the Items for the instance collection
/// </param>
/// <returns>
/// Returns the geography\States instance
/// </returns>
/// <exception cref="VaultException">
/// Program halting exception.  
/// </exception>
        public virtual States CreateStates(bool loadItems)
        {

            try
            {
                // With loadItems true, the constructor queries the database. A failure in Load
                // arrives here already as a VaultException and is wrapped a second time by the
                // catch below.
                States aStates = new States(loadItems);
                return aStates;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating States instance and loading list.", true, false);
            }

        }

    }
}
