using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.SessionState;

namespace Vault.Tests
{
	/// <summary>
	/// Helpers the test classes share (brought in with <c>using static Vault.Tests.TestSupport;</c>).
	/// </summary>
	internal static class TestSupport
	{
		private static readonly Random random = new Random();

		internal static string Unique(string prefix)
		{
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
		}

		internal static int UniqueNumber()
		{
			lock (random) { return random.Next(100000000, 2000000000); }
		}

		/// <summary>
		/// Runs a PostgreSQL statement and returns its first value; values[i] is bound as parameter @p{i}
		/// (without values the statement goes as a SQL batch, with them through sp_executesql).
		/// </summary>
		internal static object Sql(string sql, params object[] values)
		{
			using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["VaultConnection"].ConnectionString))
			{
				conn.Open();
				SqlCommand command = new SqlCommand(sql, conn);
				for (int i = 0; i < values.Length; i++)
					command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
				return command.ExecuteScalar();
			}
		}

		internal static int SqlInt(string sql, params object[] values)
		{
			return Convert.ToInt32(Sql(sql, values));
		}

		/// <summary>
		/// Sets HttpContext.Current as a web page has it, with a session naming the program.
		/// </summary>
		internal static void BeAWebPage(string programUrn)
		{
			if (AppDomain.CurrentDomain.GetData(".appVPath") == null)
			{
				AppDomain.CurrentDomain.SetData(".appVPath", "/");
				AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
			}
			HttpContext context = new HttpContext(new HttpRequest("", "http://rewards.example.com/default.aspx", ""), new HttpResponse(TextWriter.Null));
			SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(Unique("s"),
				new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			context.Session["CurrentProgramUrn"] = programUrn;
			HttpContext.Current = context;
		}
	}
}
