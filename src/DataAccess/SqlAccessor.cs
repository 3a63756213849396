using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.DataAccess
{
	/// <summary>
	/// Runs stored procedures on SQL Server through System.Data.SqlClient. The connection string
	/// comes from the caller's .config file under the accessor's connection string key. Each Run
	/// method either opens and closes a connection of its own, or works on a caller's connection
	/// and transaction: where those come in null it opens them and hands them back, and the
	/// caller ends them with FinalizeTransaction and FinalizeConnection.
	/// </summary>
	public class SqlAccessor
	{
		/// <summary>
		/// The connection string key used when none is given.
		/// </summary>
		public const string DEFAULTCONNECTIONSTRINGKEY = "VaultConnection";

		/// <summary>
		/// Parameter types; the values are those of SqlDbType, and the other spellings the
		/// business classes use stand for the same types.
		/// </summary>
		public enum DataTypes
		{
			BigInt = SqlDbType.BigInt,
			Bit = SqlDbType.Bit,
			Char = SqlDbType.Char,
			DateTime = SqlDbType.DateTime,
			Decimal = SqlDbType.Decimal,
			Int = SqlDbType.Int,
			Money = SqlDbType.Money,
			NChar = SqlDbType.NChar,
			NVarChar = SqlDbType.NVarChar,
			SmallDateTime = SqlDbType.SmallDateTime,
			SmallMoney = SqlDbType.SmallMoney,
			VarChar = SqlDbType.VarChar,
			Text = SqlDbType.Text,

			BIT = Bit, bit = Bit, bitType = Bit, DbBoolean = Bit, Flag = Bit, SQLBit = Bit, vLnBit = Bit,
			CHAR = Char, BigCharType = Char,
			DATETIME = DateTime, dtDateTime = DateTime,
			DECIMAL = Decimal, Numeric = Decimal, numeric = Decimal,
			INT = Int, Integer = Int, Int32 = Int, IntType = Int, dtInteger = Int, ftInteger = Int, sqlInt = Int,
			DT_INT = Int, LongInt = Int, vLnInt = Int, Type_Int = Int,
			Long = BigInt,
			MONEY = Money, dtMoney = Money,
			NVARCHAR = NVarChar, NvarChar = NVarChar, nvarchar = NVarChar, Type_NVarChar = NVarChar,
			VARCHAR = VarChar, Varchar = VarChar, varChar = VarChar, varchar = VarChar, String = VarChar,
			DT_STRING = VarChar, DbVarChar = VarChar, dtVarChar = VarChar, ftVarChar = VarChar,
			sqlVarChar = VarChar, vLnVarChar = VarChar,
			LongVarChar = Text
		}

		/// <summary>
		/// Parameter directions; the values are those of ParameterDirection.
		/// </summary>
		public enum ParamDirections
		{
			Input = ParameterDirection.Input,
			Output = ParameterDirection.Output,
			INPUT = Input, pdInput = Input, PD_INPUT = Input
		}

		/// <summary>
		/// Sizes of the fixed-size types, in bytes.
		/// </summary>
		public static class NumericSize
		{
			public const int Flag = 1;
			public const int TinyInt = 1;
			public const int Int = 4;
			public const int SmallDateTime = 4;
		}

		public static class SIZES
		{
			public const int INT = NumericSize.Int;
		}

		/// <summary>
		/// A stored procedure parameter. After a Run method an output parameter holds the value
		/// the procedure returned.
		/// </summary>
		public class Parameter
		{
			public Parameter(string name, DataTypes dataType, ParamDirections direction, object value)
				: this(name, dataType, direction, value, 0)
			{
			}

			public Parameter(string name, DataTypes dataType, ParamDirections direction, object value, int size)
			{
				this.Name = name;
				this.DataType = dataType;
				this.Direction = direction;
				this.Value = value;
				this.Size = size;
			}

			public string Name { get; set; }
			public DataTypes DataType { get; set; }
			public ParamDirections Direction { get; set; }
			public object Value { get; set; }
			public int Size { get; set; }
		}

		private string connectionStringKey;

		public SqlAccessor() : this(DEFAULTCONNECTIONSTRINGKEY)
		{
		}

		/// <param name="connectionStringKey">The key; blank stands for the default key.</param>
		public SqlAccessor(string connectionStringKey)
		{
			this.connectionStringKey = string.IsNullOrEmpty(connectionStringKey) ? DEFAULTCONNECTIONSTRINGKEY : connectionStringKey;
		}

		public virtual string ConnectionStringKey
		{
			get { return this.connectionStringKey; }
			set { this.connectionStringKey = value; }
		}

		/// <summary>
		/// The connection string stored under the key in the connectionStrings section of the
		/// caller's .config file, or "" when there is none.
		/// </summary>
		public virtual string GetConnectionString(string key)
		{
			ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[key];
			return settings == null ? "" : settings.ConnectionString;
		}

		#region Running stored procedures

		/// <returns>The number of rows the procedure changed, as SQL Server counts them.</returns>
		public virtual int RunSP(string spName, ref ArrayList parameters)
		{
			SqlConnection conn = null;
			try
			{
				conn = this.OpenConnection();
				return (int)this.Execute(spName, parameters, conn, null, c => c.ExecuteNonQuery());
			}
			finally
			{
				this.FinalizeConnection(ref conn);
			}
		}

		public virtual int RunSP(string spName, ref ArrayList parameters, ref SqlConnection conn, ref SqlTransaction trans)
		{
			this.Prepare(ref conn, ref trans);
			return (int)this.Execute(spName, parameters, conn, trans, c => c.ExecuteNonQuery());
		}

		/// <summary>
		/// Runs the procedure with an int output parameter of the given name added to the
		/// parameters, and returns the value it comes back with.
		/// </summary>
		public virtual int RunSPReturnNumber(string spName, string outputParameterName, ref ArrayList parameters)
		{
			Parameter output = AddNumberParameter(outputParameterName, parameters);
			this.RunSP(spName, ref parameters);
			return ToNumber(output);
		}

		public virtual int RunSPReturnNumber(string spName, string outputParameterName, ref ArrayList parameters, ref SqlConnection conn, ref SqlTransaction trans)
		{
			Parameter output = AddNumberParameter(outputParameterName, parameters);
			this.RunSP(spName, ref parameters, ref conn, ref trans);
			return ToNumber(output);
		}

		/// <summary>
		/// Returns a reader over the procedure's result set; closing it closes the connection.
		/// </summary>
		public virtual SqlDataReader RunSPReturnDataReader(string spName, ref ArrayList parameters)
		{
			SqlConnection conn = this.OpenConnection();
			try
			{
				return (SqlDataReader)this.Execute(spName, parameters, conn, null, c => c.ExecuteReader(CommandBehavior.CloseConnection));
			}
			catch
			{
				this.FinalizeConnection(ref conn);
				throw;
			}
		}

		public virtual SqlDataReader RunSPReturnDataReader(string spName, ref ArrayList parameters, ref SqlConnection conn, ref SqlTransaction trans)
		{
			this.Prepare(ref conn, ref trans);
			return (SqlDataReader)this.Execute(spName, parameters, conn, trans, c => c.ExecuteReader());
		}

		/// <summary>
		/// Returns the procedure's result set as a DataSet holding it under the table name.
		/// </summary>
		public virtual DataSet RunSPReturnData(string spName, ref ArrayList parameters, string tableName)
		{
			SqlConnection conn = null;
			try
			{
				conn = this.OpenConnection();
				return this.Fill(spName, parameters, tableName, conn, null);
			}
			finally
			{
				this.FinalizeConnection(ref conn);
			}
		}

		public virtual DataSet RunSPReturnData(string spName, ref ArrayList parameters, string tableName, ref SqlConnection conn, ref SqlTransaction trans)
		{
			this.Prepare(ref conn, ref trans);
			return this.Fill(spName, parameters, tableName, conn, trans);
		}

		/// <summary>
		/// Commits the transaction when commit is true, else rolls it back; then sets it to null.
		/// </summary>
		public virtual void FinalizeTransaction(ref SqlTransaction trans, bool commit)
		{
			if (trans == null)
			{
				return;
			}
			try
			{
				if (trans.Connection != null)
				{
					if (commit)
					{
						trans.Commit();
					}
					else
					{
						trans.Rollback();
					}
				}
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", commit ? "Committing the transaction" : "Rolling back the transaction", true, false);
			}
			finally
			{
				trans = null;
			}
		}

		/// <summary>
		/// Closes the connection and sets it to null.
		/// </summary>
		public virtual void FinalizeConnection(ref SqlConnection conn)
		{
			if (conn != null)
			{
				conn.Close();
				conn = null;
			}
		}

		private SqlConnection OpenConnection()
		{
			string connectionString = this.GetConnectionString(this.connectionStringKey);
			if (string.IsNullOrEmpty(connectionString))
			{
				connectionString = ConfigurationManager.AppSettings[this.connectionStringKey];
			}
			if (string.IsNullOrEmpty(connectionString))
			{
				throw new VaultException("No connection string is set under the key " + this.connectionStringKey + ".");
			}
			SqlConnection conn = new SqlConnection(connectionString);
			try
			{
				conn.Open();
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", "Opening the connection " + this.connectionStringKey, true, false);
			}
			return conn;
		}

		/// <summary>
		/// Opens the caller's connection and begins its transaction where they are null.
		/// </summary>
		private void Prepare(ref SqlConnection conn, ref SqlTransaction trans)
		{
			if (conn == null)
			{
				conn = this.OpenConnection();
			}
			if (trans == null)
			{
				trans = conn.BeginTransaction();
			}
		}

		private object Execute(string spName, ArrayList parameters, SqlConnection conn, SqlTransaction trans, Func<SqlCommand, object> run)
		{
			try
			{
				using (SqlCommand command = BuildCommand(spName, parameters, conn, trans))
				{
					object result = run(command);
					if (!(result is SqlDataReader))
					{
						CopyOutputValues(command, parameters);
					}
					return result;
				}
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", "Running stored procedure " + spName, true, false);
			}
		}

		private DataSet Fill(string spName, ArrayList parameters, string tableName, SqlConnection conn, SqlTransaction trans)
		{
			DataSet dataSet = new DataSet();
			this.Execute(spName, parameters, conn, trans, c => new SqlDataAdapter(c).Fill(dataSet, tableName));
			return dataSet;
		}

		private static SqlCommand BuildCommand(string spName, ArrayList parameters, SqlConnection conn, SqlTransaction trans)
		{
			SqlCommand command = new SqlCommand(spName, conn, trans);
			command.CommandType = CommandType.StoredProcedure;
			if (parameters != null)
			{
				foreach (Parameter parameter in parameters)
				{
					SqlParameter sqlParameter = new SqlParameter(parameter.Name, (SqlDbType)parameter.DataType);
					sqlParameter.Direction = (ParameterDirection)parameter.Direction;
					if (parameter.Size > 0 && IsSized(parameter.DataType))
					{
						sqlParameter.Size = parameter.Size;
					}
					sqlParameter.Value = parameter.Value == null ? DBNull.Value : parameter.Value;
					command.Parameters.Add(sqlParameter);
				}
			}
			return command;
		}

		private static bool IsSized(DataTypes dataType)
		{
			return dataType == DataTypes.VarChar || dataType == DataTypes.NVarChar
				|| dataType == DataTypes.Char || dataType == DataTypes.NChar;
		}

		private static void CopyOutputValues(SqlCommand command, ArrayList parameters)
		{
			if (parameters == null)
			{
				return;
			}
			foreach (Parameter parameter in parameters)
			{
				if (parameter.Direction != ParamDirections.Input)
				{
					parameter.Value = command.Parameters[parameter.Name].Value;
				}
			}
		}

		private static Parameter AddNumberParameter(string name, ArrayList parameters)
		{
			Parameter output = new Parameter(name, DataTypes.Int, ParamDirections.Output, 0, NumericSize.Int);
			parameters.Add(output);
			return output;
		}

		private static int ToNumber(Parameter output)
		{
			return output.Value == null || output.Value == DBNull.Value ? 0 : Convert.ToInt32(output.Value);
		}

		#endregion

		#region Reading values

		public static string GetStringValue(SqlDataReader reader, string field)
		{
			return ToStringValue(reader[field]);
		}

		public static string GetStringValue(DataRowView row, string field)
		{
			return ToStringValue(row[field]);
		}

		/// <summary>
		/// The reader's string, or the default when the field is null.
		/// </summary>
		public static string GetStringValue(SqlDataReader reader, string field, string defaultValue)
		{
			return reader[field] == DBNull.Value ? defaultValue : ToStringValue(reader[field]);
		}

		/// <summary>
		/// The row's string, or the default when the field is null.
		/// </summary>
		public static string GetStringValue(DataRowView row, string field, string defaultValue)
		{
			return row[field] == DBNull.Value ? defaultValue : ToStringValue(row[field]);
		}

		public static int GetIntValue(SqlDataReader reader, string field)
		{
			object value = reader[field];
			return value == DBNull.Value ? 0 : Convert.ToInt32(value);
		}

		public static int GetIntValue(DataRowView row, string field)
		{
			object value = row[field];
			return value == DBNull.Value ? 0 : Convert.ToInt32(value);
		}

		public static long GetLongValue(SqlDataReader reader, string field)
		{
			object value = reader[field];
			return value == DBNull.Value ? 0 : Convert.ToInt64(value);
		}

		public static long GetLongValue(DataRowView row, string field)
		{
			object value = row[field];
			return value == DBNull.Value ? 0 : Convert.ToInt64(value);
		}

		public static bool GetBoolValue(SqlDataReader reader, string field)
		{
			object value = reader[field];
			return value != DBNull.Value && Convert.ToBoolean(value);
		}

		public static bool GetBoolValue(DataRowView row, string field)
		{
			object value = row[field];
			return value != DBNull.Value && Convert.ToBoolean(value);
		}

		public static DateTime GetDateTimeValue(SqlDataReader reader, string field)
		{
			object value = reader[field];
			return value == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(value);
		}

		public static DateTime GetDateTimeValue(DataRowView row, string field)
		{
			object value = row[field];
			return value == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(value);
		}

		public static decimal GetDecimalValue(SqlDataReader reader, string field)
		{
			object value = reader[field];
			return value == DBNull.Value ? 0m : Convert.ToDecimal(value);
		}

		public static decimal GetDecimalValue(DataRowView row, string field)
		{
			object value = row[field];
			return value == DBNull.Value ? 0m : Convert.ToDecimal(value);
		}

		private static string ToStringValue(object value)
		{
			return value == DBNull.Value ? "" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		#endregion

		#region Validating values

		/// <summary>
		/// True when the value fits a varchar column of the size (null fits).
		/// </summary>
		public static bool IsValidVarChar(string value, int size)
		{
			return value == null || value.Length <= size;
		}

		/// <summary>
		/// True when the value fits a char column of the size (null fits).
		/// </summary>
		public static bool IsValidChar(string value, int size)
		{
			return value == null || value.Length <= size;
		}

		#endregion
	}
}
