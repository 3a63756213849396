/*
 * Holds every custom attribute schema record, loaded by a single stored procedure call and
 * sortable by id or by name. Load appends one new item per row read. Save calls each item's own
 * Save in list order, so each item uses its own connection and transaction fields.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Administration
{
	/// <summary>
	/// Summary description for AttributeForCustomAttributesList.
	/// </summary>
	/// 
	public class AttributeForCustomAttributesList : VaultCollectionBase, iVaultDataCollection
	{
		private const string SP_GetAllAttributesForCustomAttributesSchema = "GetAllAttributesForCustomAttributesSchema";

		public enum SortOptions
		{
			IdAsc = 1,
			IdDesc = 2,

			NameAsc = 3,
			NameDesc = 4,
		}
		
		/// <summary>
		/// Applies the sort keys in order until one differs. For example, with NameAsc then IdDesc,
		/// two items with the same name sort with the higher Id first.
		/// </summary>
		public override int Compare(object x, object y)
		{
			AttributeForCustomAttributes currentAttribute = (AttributeForCustomAttributes)x;
			AttributeForCustomAttributes compareAttribute = (AttributeForCustomAttributes)y;
			string callingMethodName = "";
			int compProperty = 0;

			try
			{
				callingMethodName = "Looping through sort options";
				foreach (SortOptions option in sortOptions)
				{
					switch (option)
					{
						case SortOptions.IdAsc:
							{
								compProperty = currentAttribute.Id.CompareTo(compareAttribute.Id);
								break;
							}

						case SortOptions.IdDesc:
							{
								compProperty = compareAttribute.Id.CompareTo(currentAttribute.Id);
								break;
							}

						case SortOptions.NameAsc:
							{
								compProperty = currentAttribute.Name.CompareTo(compareAttribute.Name);
								break;
							}
						
						case SortOptions.NameDesc:
							{
								compProperty = compareAttribute.Name.CompareTo(currentAttribute.Name);
								break;
							}
					}

					if (compProperty != 0)
					{
						break;
					}
				}

				return compProperty;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", callingMethodName);
			}
		}


		public void Save()
		{
			// Items are saved one at a time; an exception from one item stops the items after it.
			foreach (AttributeForCustomAttributes attribute in this)
			{
				attribute.Save();
			}
		}


		public void Load()
		{
			string callingMethodName = "";
			

			try
			{
				// Existing items are not removed, so the rows read are appended to whatever the
				// list already holds.
				messageCode = "";
				this.messageParams.Clear();

				callingMethodName = "Creating instances of objects";
				ArrayList parameters = new ArrayList();
				SqlAccessor sqlAccessor = new SqlAccessor(connectionStringKey);
				
				callingMethodName = "Retrieving data";
				using (SqlDataReader reader = sqlAccessor.RunSPReturnDataReader(SP_GetAllAttributesForCustomAttributesSchema, ref parameters))
				{
					// VisibleFieldCount counts columns, not rows. A result with columns but no
					// rows takes this branch, adds nothing and sets message 0. Message 1000 is set
					// only when the reader has no visible columns.
					if (reader.VisibleFieldCount > 0)
					{			
						//Load in a list containing all the Custom Attribute Schemas
						while (reader.Read())
						{
							AttributeForCustomAttributes newCustomAttribute = new AttributeForCustomAttributes();
							newCustomAttribute.SetValues(reader);
							// Adds through base.List directly rather than through a typed Add
							// method.
							base.List.Add(newCustomAttribute);
						}

						messageNumber = 0;
						messageText = "";
					}
					else
					{
						messageText = "No records were found.";
						messageNumber = 1000;
						messageCode = "Business.Administration.AttributeForCustomAttributesList.Load.NoRecordsFound";
					}
				}
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", callingMethodName);
			}
		}
	}
}
