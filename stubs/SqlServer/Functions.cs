// Stand-in for SQL Server: a small TDS server that hands stored procedure calls on to PostgreSQL (test/example infrastructure, not part of the library).
// This file: mapping a procedure name and its parameters onto a PostgreSQL function call.
using System.Collections.Concurrent;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

/// <summary>One parameter of an RPC request.</summary>
sealed record RpcParam(int Ordinal, string Name, byte Flags, TdsType Type, string? Text, byte[] RawValue)
{
    public bool IsOutput => (Flags & 0x01) != 0;
    public bool UseDefault => (Flags & 0x02) != 0;
    public string Key => Name.TrimStart('@').ToLowerInvariant();
}

sealed record PgArg(string Name, char Mode, string Type);

/// <summary>A PostgreSQL function (or procedure) as found in pg_proc.</summary>
sealed record PgFunction(string Schema, string Name, bool IsProcedure, string ReturnType, bool ReturnsSet, PgArg[] Args)
{
    public bool HasOutArgs => Args.Any(a => a.Mode is 'o' or 'b');
    public bool IsVoid => ReturnType == "void" && !HasOutArgs;
    // A single integer (no set, no OUT args) is the number of rows the procedure changed, as
    // SQL Server reports it to ExecuteNonQuery.
    public bool IsRowCount => !ReturnsSet && !HasOutArgs && ReturnType is "integer" or "bigint" or "smallint";
}

static class Functions
{
    static readonly ConcurrentDictionary<(string, string), PgFunction[]> Cache = new();

    const string LookupSql = """
        SELECT n.nspname, p.proname, p.prokind = 'p', format_type(p.prorettype, NULL), p.proretset,
               coalesce(p.proargnames, ARRAY[]::text[]), coalesce(p.proargmodes::text[], ARRAY[]::text[]),
               ARRAY(SELECT CASE WHEN u.t = 'bpchar'::regtype THEN 'bpchar' ELSE format_type(u.t, NULL) END FROM unnest(coalesce(p.proallargtypes, p.proargtypes::oid[])) WITH ORDINALITY AS u(t, i) ORDER BY u.i)
        FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace
        WHERE lower(n.nspname) = $1 AND lower(p.proname) = $2
        ORDER BY p.oid
        """;

    /// <summary>Splits "[LoyaltyHQ].[GetX]" / "LoyaltyHQ.GetX" / "GetX" into a lower-case PostgreSQL schema and function name.</summary>
    public static (string Schema, string Name) MapName(string rpcName)
    {
        var parts = new List<string>();
        var cur = new StringBuilder();
        for (int i = 0; i < rpcName.Length; i++)
        {
            char c = rpcName[i];
            if (c is '[' or '"')
            {
                char close = c == '[' ? ']' : '"';
                for (i++; i < rpcName.Length; i++)
                {
                    if (rpcName[i] == close && (i + 1 >= rpcName.Length || rpcName[i + 1] != close)) break;
                    if (rpcName[i] == close) i++;
                    cur.Append(rpcName[i]);
                }
            }
            else if (c == '.') { parts.Add(cur.ToString()); cur.Clear(); }
            else if (!char.IsWhiteSpace(c)) cur.Append(c);
        }
        parts.Add(cur.ToString());
        string schema = parts.Count >= 2 ? parts[^2].ToLowerInvariant() : "";
        return (schema is "" or "dbo" ? "public" : schema, parts[^1].ToLowerInvariant());
    }

    public static void Forget(string schema, string name) => Cache.TryRemove((schema, name), out _);

    public static async Task<PgFunction[]> LookupAsync(NpgsqlConnection pg, string schema, string name)
    {
        if (Cache.TryGetValue((schema, name), out var found)) return found;
        var list = new List<PgFunction>();
        await using (var cmd = new NpgsqlCommand(LookupSql, pg))
        {
            cmd.Parameters.Add(new NpgsqlParameter { Value = schema });
            cmd.Parameters.Add(new NpgsqlParameter { Value = name });
            await using var r = await cmd.ExecuteReaderAsync();
            while (await r.ReadAsync())
            {
                var names = r.GetFieldValue<string[]>(5);
                var modes = r.GetFieldValue<string[]>(6);
                var types = r.GetFieldValue<string[]>(7);
                var args = types.Select((t, i) => new PgArg(i < names.Length ? names[i] : "", i < modes.Length ? modes[i][0] : 'i', t)).ToArray();
                list.Add(new PgFunction(r.GetString(0), r.GetString(1), r.GetBoolean(2), r.GetString(3), r.GetBoolean(4), args));
            }
        }
        if (list.Count > 0) Cache[(schema, name)] = list.ToArray();
        return list.ToArray();
    }

    static PgArg? Find(PgFunction f, string key) => f.Args.FirstOrDefault(a => a.Name.ToLowerInvariant() == key && a.Mode != 't');

    /// <summary>Chooses the overload that declares every named parameter (the first one if none does).</summary>
    public static PgFunction Choose(PgFunction[] overloads, IReadOnlyList<RpcParam> ps) =>
        overloads.FirstOrDefault(f => ps.All(p => p.Name == "" || Find(f, p.Key) != null)) ?? overloads[0];

    /// <summary>Builds "SELECT * FROM "schema"."fn"("arg" => $1::type, ...)" and its text values.</summary>
    public static NpgsqlCommand BuildCall(NpgsqlConnection pg, PgFunction f, IReadOnlyList<RpcParam> ps, string rpcName)
    {
        var cmd = new NpgsqlCommand { Connection = pg };
        var args = new List<string>();
        var inputs = f.Args.Where(a => a.Mode is 'i' or 'b' or 'v').ToList();
        int positional = 0;
        foreach (var p in ps)
        {
            PgArg? a = p.Name == "" ? (positional < inputs.Count ? inputs[positional++] : null) : Find(f, p.Key);
            if (a == null)
                throw new TdsException($"Procedure or function {rpcName} has no parameter named {(p.Name == "" ? "#" + (p.Ordinal + 1) : p.Name)}.");
            if (a.Mode == 'o' || p.UseDefault) continue;
            cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = (object?)p.Text ?? DBNull.Value });
            args.Add($"{(a.Mode == 'v' ? "VARIADIC " : "")}{Quote(a.Name)} => ${cmd.Parameters.Count}::{a.Type}");
        }
        if (f.IsProcedure) // PostgreSQL 14+ procedures take OUT arguments in CALL
            args.AddRange(f.Args.Where(a => a.Mode == 'o').Select(a => $"{Quote(a.Name)} => NULL::{a.Type}"));
        string target = $"{Quote(f.Schema)}.{Quote(f.Name)}({string.Join(", ", args)})";
        cmd.CommandText = f.IsProcedure ? "CALL " + target : "SELECT * FROM " + target;
        return cmd;
    }

    static string Quote(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";
}
