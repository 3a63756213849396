using System;
using System.Collections;
using System.Reflection;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>
	/// Chooses the stored procedure that loads a collection. The collection registers a parameter
	/// for each filter option and the procedures it can run, each with the combination of options
	/// (OR-ed bit flags) it takes. A caller sets option values; GetProcedureParameters then picks
	/// the procedure whose combination is exactly the set options and fills its parameters.
	/// </summary>
	public class VaultFilter : VaultObjectBase
	{
		/// <summary>
		/// A parameter registered for one filter option.
		/// </summary>
		public class FilterParameter
		{
			public int Option;
			public string Name;
			public SqlAccessor.DataTypes DataType;
			public SqlAccessor.ParamDirections Direction;
			public int Size;
		}

		/// <summary>
		/// The parameters registered for the filter options, by option.
		/// </summary>
		public class FilterParameters
		{
			private Hashtable items = new Hashtable();

			public virtual void Add(int option, string name, SqlAccessor.DataTypes dataType, SqlAccessor.ParamDirections direction, int size)
			{
				FilterParameter parameter = new FilterParameter();
				parameter.Option = option;
				parameter.Name = name;
				parameter.DataType = dataType;
				parameter.Direction = direction;
				parameter.Size = size;
				this.items[option] = parameter;
			}

			public virtual FilterParameter this[int option]
			{
				get { return (FilterParameter)this.items[option]; }
			}
		}

		/// <summary>
		/// The procedures the filter can choose, each with its combination of options.
		/// </summary>
		public class FilterCombinations
		{
			private ArrayList procedures = new ArrayList();
			private ArrayList masks = new ArrayList();

			public virtual void Add(string procedureName, int options)
			{
				this.procedures.Add(procedureName);
				this.masks.Add(options);
			}

			/// <summary>
			/// The options registered for the procedure, or -1 when it is not registered.
			/// </summary>
			public virtual int GetOptions(string procedureName)
			{
				int index = this.procedures.IndexOf(procedureName);
				return index < 0 ? -1 : (int)this.masks[index];
			}

			/// <summary>
			/// The procedure registered for exactly these options, or null.
			/// </summary>
			public virtual string Find(int options)
			{
				int index = this.masks.IndexOf(options);
				return index < 0 ? null : (string)this.procedures[index];
			}
		}

		private Type filterOptionsType;
		private Hashtable values = new Hashtable();
		private FilterParameters parameters = new FilterParameters();
		private FilterCombinations combinations = new FilterCombinations();

		/// <param name="filterOptionsType">The FilterOptions class whose names the messages use.</param>
		public VaultFilter(Type filterOptionsType)
		{
			this.filterOptionsType = filterOptionsType;
		}

		public virtual FilterParameters Parameters { get { return this.parameters; } }

		public virtual FilterCombinations Combinations { get { return this.combinations; } }

		/// <summary>
		/// The value set for an option, or null when it is not set.
		/// </summary>
		public virtual object this[int option]
		{
			get { return this.values[option]; }
		}

		/// <summary>
		/// Sets an option's value, replacing any value it had.
		/// </summary>
		public virtual void Add(int option, object value)
		{
			this.values[option] = value;
		}

		public virtual void Remove(int option)
		{
			this.values.Remove(option);
		}

		public virtual bool IsSet(int option)
		{
			return this.values.ContainsKey(option);
		}

		/// <summary>
		/// Unsets every option.
		/// </summary>
		public virtual void Clear()
		{
			this.values.Clear();
		}

		/// <summary>
		/// Picks the procedure registered for the options that are set and adds a parameter for
		/// each of them that has one registered.
		/// </summary>
		/// <returns>The procedure name, or "" with a message when no combination fits.</returns>
		public virtual string GetProcedureParameters(ref ArrayList parameterList)
		{
			this.ClearMessages();
			int options = this.GetSetOptions();
			string procedureName = this.combinations.Find(options);
			if (procedureName == null)
			{
				this.SetMessage("No stored procedure takes the filter options that are set: ", options,
					"Toolkit.VaultFilter.GetProcedureParameters.NoMatchingCombination");
				return "";
			}
			this.AddParameters(parameterList);
			return procedureName;
		}

		/// <summary>
		/// Fills the parameters of the named procedure, which takes any of the options registered
		/// for it; a message tells when a set option is not one of them.
		/// </summary>
		public virtual void GetProcedureParameters(string procedureName, ref ArrayList parameterList)
		{
			this.ClearMessages();
			int options = this.GetSetOptions();
			int allowed = this.combinations.GetOptions(procedureName);
			if (allowed < 0 || (options & ~allowed) != 0)
			{
				this.SetMessage("The stored procedure " + procedureName + " does not take the filter options that are set: ", options,
					"Toolkit.VaultFilter.GetProcedureParameters.OptionsNotAccepted");
				return;
			}
			this.AddParameters(parameterList);
		}

		private void ClearMessages()
		{
			this.messageNumber = SUCCESS;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams = new Hashtable();
		}

		private int GetSetOptions()
		{
			int options = 0;
			foreach (int option in this.values.Keys)
			{
				options |= option;
			}
			return options;
		}

		private void SetMessage(string text, int options, string code)
		{
			string names = this.GetNames(options);
			this.messageNumber = 100;
			this.messageText = text + names + ".";
			this.messageCode = code;
			this.messageParams.Add("#m#FilterOptions#m#", names);
		}

		/// <summary>
		/// Adds a parameter for each set option that has one registered, in option order.
		/// </summary>
		private void AddParameters(ArrayList parameterList)
		{
			ArrayList orderedOptions = new ArrayList(this.values.Keys);
			orderedOptions.Sort();
			foreach (int option in orderedOptions)
			{
				FilterParameter parameter = this.parameters[option];
				if (parameter != null)
				{
					parameterList.Add(new SqlAccessor.Parameter(parameter.Name, parameter.DataType, parameter.Direction, this.values[option], parameter.Size));
				}
			}
		}

		/// <summary>
		/// The names of the set options, from the Names table of the FilterOptions class.
		/// </summary>
		private string GetNames(int options)
		{
			Hashtable names = null;
			PropertyInfo property = this.filterOptionsType == null ? null
				: this.filterOptionsType.GetProperty("Names", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
			if (property != null)
			{
				names = property.GetValue(null, null) as Hashtable;
			}
			if (options == 0)
			{
				return names != null && names.ContainsKey(0) ? (string)names[0] : "None";
			}
			ArrayList result = new ArrayList();
			for (int bit = 1; bit > 0 && bit <= options; bit <<= 1)
			{
				if ((options & bit) != 0)
				{
					result.Add(names != null && names.ContainsKey(bit) ? (string)names[bit] : bit.ToString());
				}
			}
			return string.Join(", ", (string[])result.ToArray(typeof(string)));
		}
	}
}
