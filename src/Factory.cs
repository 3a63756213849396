using System;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business
{
  /// <summary>
  /// Instance factory for this name space.  Used to create objects that are
  /// potential specific to a project should it be needed.
  /// </summary>
  public class Factory
  {
    /// <summary>
    /// Singleton to ensure only one instance of this object is ever created.
    /// </summary>
    private static Factory currentFactory = null;


    /// <summary>
    /// Static constructor that ensures the CurrentFactory is not null.
    /// </summary>
    static Factory()
    {
      // The static constructor runs before the first use of any Factory member, so a default
      // instance is always in place before GetCurrentFactory is called.
      SetCurrentFactoryToDefault();
    }

    /// <summary>
    /// Retrieves the factory instance from the singleton.
    /// </summary>
    /// <returns></returns>
    public static Factory GetCurrentFactory()
    {
      try
      {
        // Ensure the factory is loaded.
        if (currentFactory == null)
          throw new Exception("Business.Factory has not been created.");

        // Every Create call in this layer goes through this instance, so replacing it changes
        // which types all later loads build.
        return currentFactory;
      }
      catch (Exception excep)
      {
        throw new VaultException(excep, "", "Getting the Business factory instance.", true, false);
      }
    }

    /// <summary>
    /// Assigns the factory instance used to create all of the data objects.
    /// The default factory is used when null is passed in.
    /// </summary>
    public static void SetCurrentFactory(Factory factory)
    {
      try
      {
        // Set the instance to whatever is passed in, default factory if null.
        if (factory == null)
        {
          // Null restores the default by creating a new base Factory, and any factory installed
          // before is dropped.
          currentFactory = new Factory();
        }
        else
        {
          // The static field is shared process-wide and no lock is taken. Objects created before
          // the swap keep the types the earlier factory gave them.
          currentFactory = factory;
        }
      }
      catch (Exception excep)
      {
        throw new VaultException(excep, "", "Assigning the factory.", true, false);
      }
    }

    /// <summary>
    /// This method sets the static factory object back to it's default instance
    /// </summary>
    public static void SetCurrentFactoryToDefault()
    {
      try
      {
        SetCurrentFactory( null );
      }
      catch (Exception excep)
      {
        throw new VaultException(excep, "", "Resetting the factory.", true, false);
      }
    }

    /// <summary>
    /// Retrieves the current factory or the factory instance that is to be allowed for
    /// creating all of the data objects.
    /// </summary>
    public static Factory CurrentFactory
    {
      get { return GetCurrentFactory(); }
      // Assigning null here also restores the default factory.
      set { SetCurrentFactory(value); }
    }

    /// <summary>
    /// Method responsible for creating instances of the RewardRoleAssociation object.
    /// If a reference is required to the namespace the subclass belongs to, 
    /// it will be necessary to hard code the adjustment to the reference.
    /// </summary>
    /// <returns></returns>
    public virtual RewardRoleAssociation CreateRewardRoleAssociation()
    {
      try 
      {     
        // Virtual so a derived factory can return a subclass. Callers receive it typed as the base
        // class.
        return new RewardRoleAssociation();  
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", this.GetType().FullName + ": " + "Creating RewardRoleAssociation instance.", true, false);
      }
    }

    /// <summary>
    /// Method responsible for creating instances of the RoleAccountHistoryTypeAssociation object.
    /// If a reference is required to the namespace the subclass belongs to, 
    ///   it will be necessary to hard code the adjustment to the reference.
    /// </summary>
    /// <returns>RoleAccountHistoryTypeAssociation</returns>
    public virtual RoleAccountHistoryTypeAssociation CreateRoleAccountHistoryTypeAssociation()
    {
      try 
      {     
        return new RoleAccountHistoryTypeAssociation();  
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", this.GetType().FullName + ": " + "Creating RoleAccountHistoryTypeAssociation instance.", true, false);
      }
    }

    /// <summary>
    /// Method responsible for creating instances of the RewardSegmentValueAssociation object.
    /// If a reference is required to the namespace the subclass belongs to, 
    ///   it will be necessary to hard code the adjustment to the reference.
    /// </summary>
    /// <returns></returns>
    public virtual RewardSegmentValueAssociation CreateRewardSegmentValueAssociation()
    {
      try 
      {     
        return new RewardSegmentValueAssociation();  
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", this.GetType().FullName + ": " + "Creating RewardSegmentValueAssociation instance.", true, false);
      }
    }
  }
}
