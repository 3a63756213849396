/*
 * Holds one replaceable static Factory that creates the settings objects and their VaultFilters.
 * The static constructor installs a plain Factory, so CurrentFactory is set from first use. Code
 * can install a subclass through SetCurrentFactory or the CurrentFactory setter to change what the
 * virtual Create methods return, and passing null restores the plain Factory. Each creation and
 * assignment wraps failures in VaultException with a text naming the step.
 */
using System;

using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Settings
{
	#region Class: Factory

    public class Factory
    {
        /// <summary>
        /// Shared by all callers, so replacing it changes the factory for everyone.
        /// </summary>
        private static	Factory  currentFactory;

        /// <summary>
        /// Because the constructor is protected, instances come only from this class or its
        /// subclasses; behaviour is changed by subclassing and installing the subclass.
        /// </summary>
        protected		Factory   (){}

        static Factory()
        {
            currentFactory = null;
            SetCurrentFactoryToDefault();
        }

		public static void SetCurrentFactoryToDefault()
		{
			try
			{
				Factory.SetCurrentFactory(null);
			}

			catch(Exception exc)
			{
				throw new VaultException(exc, "", "Resetting the Factory.CurrentFactory", true);
			}
		}

		/// <summary>
		/// Throws a VaultException when no factory is set; SetCurrentFactory never stores null, so
		/// after the static constructor this check passes.
		/// </summary>
		public static Factory GetCurrentFactory()
		{
			try
			{
				if (currentFactory == null) throw new Exception("Security.Factory has not been created.");
				return currentFactory;
			}
			catch(Exception exc)
			{
				throw new VaultException(exc, "", "Getting the Security Factory instance.", true);
			}
		}

		public static void SetCurrentFactory(Factory factory)
		{
			try
			{
				// Null means reset: a new plain Factory replaces whatever was installed.
				if (factory == null)
				{
					Factory.currentFactory = new Factory();
				}
				else
				{
					Factory.currentFactory = factory;
				}
			}
			catch(Exception exc)
			{
				throw new VaultException(exc, "", "Assigning the Factory.CurrentFactory", true);
			}
		}
		
		public static Factory CurrentFactory
		{
			get{ return GetCurrentFactory();}
			set{ SetCurrentFactory(value);}
		}

		//setting
		public virtual Setting CreateSetting()
		{	
			// Each Create method builds its object inside a try and wraps any failure with the
			// runtime type's full name, so a subclass's name shows up in the message.
			try{		return new Setting();	}
			catch(Exception exc){	throw new VaultException(exc, "", this.GetType().FullName + ": " + "Creating Setting instance.", true);}
		}

		//settings
		public virtual Settings CreateSettings()
		{	
			try{		return new Settings();	}
			catch(Exception exc){	throw new VaultException(exc, "", this.GetType().FullName + ": " + "Creating Settings instance.", true);}
		}



		//Settings filter
		public virtual VaultFilter CreateSettingsFilter()
		{	
			// Each filter is built from a FilterOptions type: Settings and SettingTypes use their
			// own, while the SettingValues filter uses the base VaultCollectionBase.FilterOptions.
			try{		return new VaultFilter(typeof(Settings.FilterOptions));	}
			catch(Exception exc){	throw new VaultException(exc, "", this.GetType().FullName + ": " + "Creating Settings VaultFilter instance.", true);}
		}

		//SettingType
		public virtual SettingType CreateSettingType()
		{	
			try{		return new SettingType();	}
			catch(Exception exc){	throw new VaultException(exc, "", this.GetType().FullName + ": " + "Creating SettingType instance.", true);}
		}

		//SettingTypes
		public virtual SettingTypes CreateSettingTypes()
		{	
			try{		return new SettingTypes();	}
			catch(Exception exc){	throw new VaultException(exc, "", this.GetType().FullName + ": " + "Creating SettingTypes instance.", true);}
		}

		//SettingTypes filter
		public virtual VaultFilter CreateSettingTypesFilter()
		{	
			try{		return new VaultFilter(typeof(SettingTypes.FilterOptions));	}
			catch(Exception exc){	throw new VaultException(exc, "", this.GetType().FullName + ": " + "Creating SettingTypes VaultFilter instance.", true);}
		}

		//SettingValue
		public virtual SettingValue CreateSettingValue()
		{	
			try{		return new SettingValue();	}
			catch(Exception exc){	throw new VaultException(exc, "", this.GetType().FullName + ": " + "Creating SettingValue instance.", true);}
		}

		//SettingValues
		public virtual SettingValues CreateSettingValues()
		{	
			try{		return new SettingValues();	}
			catch(Exception exc){	throw new VaultException(exc, "", this.GetType().FullName + ": " + "Creating SettingValues instance.", true);}
		}

		//SettingValues filter
		public virtual VaultFilter CreateSettingValuesFilter()
		{	
			try{		return new VaultFilter(typeof(VaultCollectionBase.FilterOptions));	}
			catch(Exception exc){	throw new VaultException(exc, "", this.GetType().FullName + ": " + "Creating SettingValues VaultFilter instance.", true);}
		}

		//CustomerSettingValueAssociation
		public virtual CustomerSettingValueAssociation CreateCustomerSettingValueAssociation()
		{	
			try{		return new CustomerSettingValueAssociation();	}
			catch(Exception exc){	throw new VaultException(exc, "", this.GetType().FullName + ": " + "Creating CustomerSettingValueAssociation instance.", true);}
		}

		//CustomerSettingValueAssociation filter
		public virtual VaultFilter CreateCustomerSettingValueAssociationFilter()
		{	
			try{		return new VaultFilter(typeof(SettingTypes.FilterOptions));	}
			catch(Exception exc){	throw new VaultException(exc, "", this.GetType().FullName + ": " + "Creating CreateCustomerSettingValueAssociation VaultFilter instance.", true);}
		}
    }
    #endregion
}
