// Stand-in for SQL Server: a small TDS server that hands stored procedure calls on to PostgreSQL (test/example infrastructure, not part of the library).
// This file: one client connection: PRELOGIN, LOGIN7, RPC (and sp_executesql), SQL batch, transaction manager and attention requests.
using System.Buffers.Binary;
using System.Data;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Channels;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

sealed class Session(Socket socket, string pgConnectionString)
{
    const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
    const int CmdSelect = 0xC1, CmdUpdate = 0xC5, CmdExecute = 0xE0;
    const string ServerName = "SqlServerStandIn";
    static int lastSpid = 50;

    readonly record struct Request(byte Type, byte Status, byte[] Data);

    readonly NetworkStream net = new(socket, ownsSocket: true);
    readonly Channel<Request> inbox = Channel.CreateUnbounded<Request>();
    readonly ushort spid = (ushort)Interlocked.Increment(ref lastSpid);
    NpgsqlConnection? pg;
    volatile NpgsqlCommand? running; // cancelled when an attention arrives
    int packetSize = 4096, negotiatedPacketSize = 4096;
    bool inTx;
    long txId;

    public async Task RunAsync(CancellationToken stop)
    {
        _ = ReadLoopAsync(stop);
        try
        {
            await foreach (var m in inbox.Reader.ReadAllAsync(stop))
            {
                var w = new TdsWriter();
                bool keep = await HandleAsync(m, w);
                await SendAsync(w.ToArray(), stop);
                if (m.Type == 16) packetSize = negotiatedPacketSize;
                if (!keep) break;
            }
        }
        catch (Exception e) when (e is OperationCanceledException or IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine($"connection {spid}: {e}"); }
        finally
        {
            net.Dispose();
            if (pg != null) await pg.DisposeAsync();
        }
    }

    /// <summary>Reads packets, joins them into messages (until EOM) and queues them; an attention cancels the running command.</summary>
    async Task ReadLoopAsync(CancellationToken stop)
    {
        try
        {
            var header = new byte[8];
            var body = new MemoryStream();
            byte type = 0, status = 0;
            while (true)
            {
                await net.ReadExactlyAsync(header, stop);
                int len = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
                if (len < 8) throw new IOException("bad TDS packet length");
                var payload = new byte[len - 8];
                await net.ReadExactlyAsync(payload, stop);
                if (body.Length == 0) { type = header[0]; status = header[1]; }
                body.Write(payload);
                if ((header[1] & 0x01) == 0) continue;
                if ((header[1] & 0x02) == 0) // 0x02: the client asks to ignore this message
                {
                    if (type == 6) try { running?.Cancel(); } catch { }
                    await inbox.Writer.WriteAsync(new Request(type, status, body.ToArray()), stop);
                }
                body.SetLength(0);
            }
        }
        catch { }
        finally { inbox.Writer.TryComplete(); try { net.Dispose(); } catch { } }
    }

    /// <summary>Cuts a response into packets of the negotiated size (type 4, tabular result) and sends them.</summary>
    async Task SendAsync(byte[] msg, CancellationToken stop)
    {
        int max = packetSize - 8, count = Math.Max(1, (msg.Length + max - 1) / max);
        var buf = new byte[msg.Length + count * 8];
        for (int i = 0, pos = 0; i < count; i++)
        {
            int n = Math.Min(max, msg.Length - i * max);
            buf[pos] = 4;
            buf[pos + 1] = (byte)(i == count - 1 ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(buf.AsSpan(pos + 2), (ushort)(n + 8));
            BinaryPrimitives.WriteUInt16BigEndian(buf.AsSpan(pos + 4), spid);
            buf[pos + 6] = (byte)(i + 1);
            msg.AsSpan(i * max, n).CopyTo(buf.AsSpan(pos + 8));
            pos += n + 8;
        }
        await net.WriteAsync(buf, stop);
    }

    async Task<bool> HandleAsync(Request m, TdsWriter w)
    {
        var r = new TdsReader(m.Data);
        if (m.Type == 18) { PreLogin(w); return true; }
        if (m.Type == 16) return await LoginAsync(r, w);
        if (m.Type == 6) { w.Done(Done, DoneAttn, 0, 0); return true; }
        if (pg == null) { Error(w, "Login required.", ""); w.Done(Done, DoneError, 0, 0); return false; }
        if ((m.Status & 0x18) != 0) // RESETCONNECTION (0x08) ends an open transaction; RESETCONNECTIONSKIPTRAN (0x10) keeps it
        {
            if ((m.Status & 0x08) != 0 && inTx) await RunAsync("ROLLBACK");
            if ((m.Status & 0x08) != 0) inTx = false;
            EnvBytes(w, 18, [], []);
        }
        switch (m.Type)
        {
            case 1: await BatchAsync(r, w); break;
            case 3: await RpcAsync(r, w); break;
            case 14: await TransactionAsync(r, w); break;
            // Only SQL batch, RPC and transaction manager requests run here; bulk load and every
            // other message type get an error, whereas SQL Server accepts bulk load.
            default: Error(w, $"The stand-in does not support TDS message type {m.Type}.", ""); w.Done(Done, DoneError, 0, 0); break;
        }
        return pg.State == ConnectionState.Open;
    }

    // ---- login ----

    static void PreLogin(TdsWriter w)
    {
        // options: VERSION, ENCRYPTION (NOT_SUP: no TLS at all), INSTOPT, THREADID (empty), MARS (off)
        (byte Token, byte[] Data)[] options =
            [(0, [16, 0, 0x03, 0xE8, 0, 0]), (1, [0x02]), (2, [0]), (3, []), (4, [0])];
        int offset = options.Length * 5 + 1;
        foreach (var (token, data) in options)
        {
            w.U8(token);
            w.U8((byte)(offset >> 8)); w.U8((byte)offset);
            w.U8((byte)(data.Length >> 8)); w.U8((byte)data.Length);
            offset += data.Length;
        }
        w.U8(0xFF);
        foreach (var (_, data) in options) w.Bytes(data);
    }

    async Task<bool> LoginAsync(TdsReader r, TdsWriter w)
    {
        r.Pos = 8;
        int requested = (int)r.U32();
        if (requested > 0) negotiatedPacketSize = Math.Clamp(requested, 512, 32767);
        r.Pos = 68;
        int dbOffset = r.U16(), dbChars = r.U16();
        r.Pos = dbOffset;
        string database = dbChars > 0 ? r.Unicode(dbChars) : "master";
        try
        {
            // Any login is accepted. The user name and password in LOGIN7 are never read or
            // checked, and every session opens the same PostgreSQL connection string. SQL Server,
            // by contrast, authenticates the login and rejects bad credentials.
            pg = new NpgsqlConnection(pgConnectionString);
            await pg.OpenAsync();
        }
        catch (Exception e)
        {
            pg = null;
            Message(w, 0xAA, 18456, 14, "The stand-in could not open its PostgreSQL connection: " + e.Message, "");
            w.Done(Done, DoneError, 0, 0);
            return false;
        }
        // The requested database name is only echoed back in the ENVCHANGE and info message and
        // selects nothing; the PostgreSQL connection string alone decides where calls run, while
        // SQL Server switches to that database.
        EnvString(w, 1, database, "master");
        Message(w, 0xAB, 5701, 0, $"Changed database context to '{database}'.", "");
        EnvBytes(w, 7, TdsType.DefaultCollation, []);
        EnvString(w, 2, "us_english", "");
        w.Token(0xAD, t => // LOGINACK: SQL_TSQL, TDS 7.4, program name and version 16.0.1000
        {
            t.U8(1); t.Bytes([0x74, 0x00, 0x00, 0x04]);
            t.BVarChar("Microsoft SQL Server");
            t.Bytes([16, 0, 0x03, 0xE8]);
        });
        EnvString(w, 4, negotiatedPacketSize.ToString(), "4096");
        w.Done(Done, 0, 0, 0);
        return true;
    }

    // ---- RPC ----

    async Task RpcAsync(TdsReader r, TdsWriter w)
    {
        r.SkipAllHeaders();
        while (!r.AtEnd)
        {
            string name;
            var ps = new List<RpcParam>();
            try
            {
                int nameLen = r.U16(), procId = nameLen == 0xFFFF ? r.U16() : 0;
                name = procId == 10 ? "sp_executesql" : nameLen == 0xFFFF ? $"ProcID {procId}" : r.Unicode(nameLen);
                r.U16(); // option flags
                while (!r.AtEnd && r.Peek() is not (0x80 or 0xFF or 0xFE))
                {
                    string pname = r.BVarChar();
                    byte flags = r.U8();
                    var type = TdsType.Read(r);
                    int start = r.Pos;
                    string? text = type.ReadAsText(r);
                    ps.Add(new RpcParam(ps.Count, pname, flags, type, text, r.Slice(start, r.Pos)));
                }
                if (nameLen == 0xFFFF && procId != 10)
                    throw new TdsException($"The stand-in only supports stored procedure calls by name and sp_executesql, not by {name} (use CommandType.StoredProcedure).");
            }
            catch (Exception e) when (e is TdsException or IndexOutOfRangeException or ArgumentException)
            {
                Error(w, e.Message, "");
                w.Done(DoneProc, DoneError, CmdExecute, 0);
                return; // the rest of the request cannot be parsed reliably
            }
            bool more = !r.AtEnd;
            if (more) r.U8(); // batch separator
            if (Functions.MapName(name).Name == "sp_executesql") await ExecuteSqlAsync(ps, w, more ? DoneMore : 0);
            else await ExecuteRpcAsync(name, ps, w, more ? DoneMore : 0);
        }
    }

    async Task ExecuteRpcAsync(string name, List<RpcParam> ps, TdsWriter w, int more)
    {
        int mark = w.Length;
        try
        {
            if (inTx) await RunAsync("SAVEPOINT tds_rpc");
            var (schema, fname) = Functions.MapName(name);
            try { await CallAsync(name, schema, fname, ps, w); }
            catch (PostgresException e) when (e.SqlState is "42883" or "42725" or "42P13")
            {
                // the cached signature may be stale (function re-created): look it up again once
                w.Truncate(mark);
                if (inTx) await RunAsync("ROLLBACK TO SAVEPOINT tds_rpc");
                Functions.Forget(schema, fname);
                await CallAsync(name, schema, fname, ps, w);
            }
            if (inTx) await RunAsync("RELEASE SAVEPOINT tds_rpc");
            w.Done(DoneProc, more, CmdExecute, 0);
        }
        catch (Exception e)
        {
            w.Truncate(mark);
            await UndoAsync();
            Error(w, e is PostgresException pe ? pe.MessageText : e.Message, name);
            w.Done(DoneProc, DoneError | more, CmdExecute, 0);
        }
    }

    async Task CallAsync(string name, string schema, string fname, List<RpcParam> ps, TdsWriter w)
    {
        var overloads = await Functions.LookupAsync(pg!, schema, fname);
        if (overloads.Length == 0)
            throw new TdsException($"Could not find stored procedure '{name}' (PostgreSQL function {schema}.{fname}).");
        var f = Functions.Choose(overloads, ps);
        await using var cmd = Functions.BuildCall(pg!, f, ps, name);
        Dictionary<string, object?>? outRow = null;
        running = cmd;
        try
        {
            if (f.IsVoid) await cmd.ExecuteNonQueryAsync();
            else if (f.IsRowCount)
            {
                object? count = await cmd.ExecuteScalarAsync();
                w.Done(DoneInProc, DoneMore | DoneCount, CmdUpdate, count is null or DBNull ? 0 : Convert.ToInt64(count));
            }
            else
            {
                await using var reader = await cmd.ExecuteReaderAsync();
                if (f.HasOutArgs && !f.ReturnsSet)
                {
                    outRow = new(StringComparer.OrdinalIgnoreCase);
                    if (await reader.ReadAsync())
                        for (int i = 0; i < reader.FieldCount; i++) outRow[reader.GetName(i)] = reader.GetValue(i);
                }
                else if (reader.FieldCount > 0)
                {
                    long rows = await WriteResultSetAsync(reader, w);
                    w.Done(DoneInProc, DoneMore | DoneCount, CmdSelect, rows);
                }
            }
        }
        finally { running = null; }

        // The return status is always 0, unlike SQL Server, which sends the value the procedure
        // returned, so a client reading a return value parameter sees 0 here.
        w.U8(0x79); w.I32(0); // RETURNSTATUS 0
        foreach (var p in ps.Where(p => p.IsOutput))
        {
            w.U8(0xAC); // RETURNVALUE
            w.U16(p.Ordinal);
            w.BVarChar(p.Name);
            w.U8(0x01); // output parameter
            w.U32(0);   // user type
            w.U16(0x0001); // nullable
            p.Type.Write(w);
            if (outRow != null && outRow.TryGetValue(p.Key, out var value)) p.Type.WriteValue(w, value);
            else if (p.Type.CanEchoRaw) w.Bytes(p.RawValue);
            else p.Type.WriteValue(w, p.Text);
        }
    }

    async Task<long> WriteResultSetAsync(NpgsqlDataReader reader, TdsWriter w)
    {
        int n = reader.FieldCount;
        var rows = new List<object?[]>();
        while (await reader.ReadAsync())
        {
            var row = new object?[n];
            reader.GetValues(row!);
            rows.Add(row);
        }
        var types = Enumerable.Range(0, n).Select(i => Values.ColumnType(reader, i, rows)).ToArray();
        w.U8(0x81); // COLMETADATA
        w.U16(n);
        for (int i = 0; i < n; i++)
        {
            // Every column is sent as nullable with user type 0, whatever the PostgreSQL column
            // allows, while SQL Server marks NOT NULL columns as not nullable.
            w.U32(0); w.U16(0x0001); types[i].Write(w);
            string colName = reader.GetName(i);
            w.BVarChar(colName.Length > 128 ? colName[..128] : colName);
        }
        foreach (var row in rows)
        {
            w.U8(0xD1); // ROW
            for (int i = 0; i < n; i++) types[i].WriteValue(w, row[i]);
        }
        return rows.Count;
    }

    // ---- SQL batch ----

    async Task BatchAsync(TdsReader r, TdsWriter w)
    {
        r.SkipAllHeaders();
        // The batch text goes to PostgreSQL unchanged, with no T-SQL translation, so it must be
        // valid PostgreSQL SQL, unlike SQL Server, which parses T-SQL.
        string sql = r.Unicode(r.Remaining / 2);
        int mark = w.Length;
        try
        {
            if (string.IsNullOrWhiteSpace(sql)) { w.Done(Done, 0, 0, 0); return; }
            if (inTx) await RunAsync("SAVEPOINT tds_rpc");
            await using var cmd = new NpgsqlCommand(sql, pg);
            int affected = await RunSqlAsync(cmd, w, Done);
            if (inTx) await RunAsync("RELEASE SAVEPOINT tds_rpc");
            w.Done(Done, affected >= 0 ? DoneCount : 0, 0, Math.Max(affected, 0));
        }
        catch (Exception e)
        {
            w.Truncate(mark);
            await UndoAsync();
            Error(w, e is PostgresException pe ? pe.MessageText : e.Message, "");
            w.Done(Done, DoneError, 0, 0);
        }
    }

    /// <summary>sp_executesql (a text command with parameters): the statement, the parameter declarations, then the
    /// parameters by name. Each declared @name outside quotes becomes $n, cast to the type the client sent.</summary>
    async Task ExecuteSqlAsync(List<RpcParam> ps, TdsWriter w, int more)
    {
        int mark = w.Length;
        try
        {
            if (inTx) await RunAsync("SAVEPOINT tds_rpc");
            await using var cmd = new NpgsqlCommand { Connection = pg };
            // Only the @names are taken from the declaration list and the declared types are
            // ignored; each parameter is cast by the type the client sent (PgCast), whereas SQL
            // Server types the parameters by the declaration.
            var declared = Regex.Matches(ps.ElementAtOrDefault(1)?.Text ?? "", @"@\w+").Select(m => m.Value.ToLowerInvariant()).ToHashSet();
            var args = new Dictionary<string, string>();
            cmd.CommandText = Regex.Replace(ps.ElementAtOrDefault(0)?.Text ?? "", @"'[^']*'|""[^""]*""|@@?\w+", m =>
            {
                string key = m.Value.ToLowerInvariant();
                if (!declared.Contains(key)) return m.Value;
                if (!args.TryGetValue(key, out var arg))
                {
                    var p = ps.Skip(2).FirstOrDefault(q => q.Name.ToLowerInvariant() == key)
                        ?? throw new TdsException($"The parameterized query expects the parameter '{m.Value}', which was not supplied.");
                    cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = (object?)p.Text ?? DBNull.Value });
                    args[key] = arg = $"${cmd.Parameters.Count}{PgCast(p.Type)}";
                }
                return arg;
            });
            int affected = await RunSqlAsync(cmd, w, DoneInProc);
            if (inTx) await RunAsync("RELEASE SAVEPOINT tds_rpc");
            if (affected >= 0) w.Done(DoneInProc, DoneMore | DoneCount, CmdUpdate, affected);
            w.U8(0x79); w.I32(0); // RETURNSTATUS 0
            w.Done(DoneProc, more, CmdExecute, 0);
        }
        catch (Exception e)
        {
            w.Truncate(mark);
            await UndoAsync();
            Error(w, e is PostgresException pe ? pe.MessageText : e.Message, "");
            w.Done(DoneProc, DoneError | more, CmdExecute, 0);
        }
    }

    /// <summary>The cast that gives a parameter's text the type the client sent (none for strings: typed from context, like a quoted literal).</summary>
    static string PgCast(TdsType t) => t.Id switch
    {
        TdsType.IntN => t.Length == 8 ? "::bigint" : "::integer",
        TdsType.BitN => "::boolean",
        TdsType.FltN => t.Length == 4 ? "::real" : "::double precision",
        TdsType.DecimalN or TdsType.NumericN or TdsType.MoneyN => "::numeric",
        TdsType.DateTimN or TdsType.DateTime2N => "::timestamp",
        TdsType.DateN => "::date",
        TdsType.TimeN => "::time",
        TdsType.DateTimeOffsetN => "::timestamptz",
        TdsType.Guid => "::uuid",
        TdsType.BigVarBinary or TdsType.BigBinary => "::bytea",
        _ => "",
    };

    /// <summary>Runs SQL text, writing each result set followed by <paramref name="doneToken"/>; returns the rows changed (-1: no statement changes rows).</summary>
    async Task<int> RunSqlAsync(NpgsqlCommand cmd, TdsWriter w, byte doneToken)
    {
        running = cmd;
        try
        {
            await using var reader = await cmd.ExecuteReaderAsync();
            do
            {
                if (reader.FieldCount == 0) continue;
                long rows = await WriteResultSetAsync(reader, w);
                w.Done(doneToken, DoneMore | DoneCount, CmdSelect, rows);
            } while (await reader.NextResultAsync());
            return reader.RecordsAffected;
        }
        finally { running = null; }
    }

    // ---- transaction manager ----

    async Task TransactionAsync(TdsReader r, TdsWriter w)
    {
        r.SkipAllHeaders();
        int request = r.U16();
        try
        {
            switch (request)
            {
                case 0: break; // TM_GET_DTC_ADDRESS: no DTC here, answer with an empty DONE
                case 5: // TM_BEGIN_XACT
                {
                    byte isolation = r.U8();
                    if (inTx) throw new TdsException("A transaction is already active on this connection.");
                    // Isolation level 5 (snapshot) becomes PostgreSQL REPEATABLE READ, which also
                    // reads from one snapshot; any unknown level begins with PostgreSQL's default.
                    await RunAsync("BEGIN" + isolation switch
                    {
                        1 => " ISOLATION LEVEL READ UNCOMMITTED",
                        2 => " ISOLATION LEVEL READ COMMITTED",
                        3 or 5 => " ISOLATION LEVEL REPEATABLE READ",
                        4 => " ISOLATION LEVEL SERIALIZABLE",
                        _ => "",
                    });
                    inTx = true;
                    txId++;
                    EnvBytes(w, 8, BitConverter.GetBytes(txId), []);
                    break;
                }
                case 7: // TM_COMMIT_XACT
                    if (inTx)
                    {
                        inTx = false;
                        try { await RunAsync("COMMIT"); }
                        catch { EnvBytes(w, 10, [], BitConverter.GetBytes(txId)); throw; }
                    }
                    EnvBytes(w, 9, [], BitConverter.GetBytes(txId));
                    break;
                case 8: // TM_ROLLBACK_XACT, optionally to a savepoint
                {
                    string savepoint = r.AtEnd ? "" : r.BVarChar();
                    if (savepoint != "" && inTx) { await RunAsync($"ROLLBACK TO SAVEPOINT \"{savepoint.Replace("\"", "\"\"")}\""); break; }
                    if (inTx) { inTx = false; await RunAsync("ROLLBACK"); }
                    EnvBytes(w, 10, [], BitConverter.GetBytes(txId));
                    break;
                }
                case 9: // TM_SAVE_XACT
                {
                    string savepoint = r.BVarChar();
                    if (!inTx) throw new TdsException("No transaction is active.");
                    await RunAsync($"SAVEPOINT \"{savepoint.Replace("\"", "\"\"")}\"");
                    break;
                }
                default: throw new TdsException($"The stand-in does not support transaction manager request {request}.");
            }
            w.Done(Done, 0, 0, 0);
        }
        catch (Exception e)
        {
            Error(w, e is PostgresException pe ? pe.MessageText : e.Message, "");
            w.Done(Done, DoneError, 0, 0);
        }
    }

    // ---- helpers ----

    async Task RunAsync(string sql)
    {
        await using var cmd = new NpgsqlCommand(sql, pg);
        await cmd.ExecuteNonQueryAsync();
    }

    /// <summary>After a failed call inside a transaction: go back to the savepoint so the transaction stays usable.</summary>
    async Task UndoAsync()
    {
        if (!inTx || pg?.State != ConnectionState.Open) return;
        try { await RunAsync("ROLLBACK TO SAVEPOINT tds_rpc; RELEASE SAVEPOINT tds_rpc"); }
        catch (Exception e) { Console.Error.WriteLine($"connection {spid}: could not roll back to savepoint: {e.Message}"); }
    }

    static void EnvString(TdsWriter w, byte type, string newValue, string oldValue) =>
        w.Token(0xE3, t => { t.U8(type); t.BVarChar(newValue); t.BVarChar(oldValue); });

    static void EnvBytes(TdsWriter w, byte type, byte[] newValue, byte[] oldValue) =>
        w.Token(0xE3, t => { t.U8(type); t.U8((byte)newValue.Length); t.Bytes(newValue); t.U8((byte)oldValue.Length); t.Bytes(oldValue); });

    static void Error(TdsWriter w, string text, string proc) => Message(w, 0xAA, 50000, 16, text, proc);

    /// <summary>ERROR (0xAA) or INFO (0xAB) token.</summary>
    static void Message(TdsWriter w, byte token, int number, byte severity, string text, string proc) => w.Token(token, t =>
    {
        t.I32(number); t.U8(1); t.U8(severity);
        t.UsVarChar(text.Length > 4000 ? text[..4000] : text);
        t.BVarChar(ServerName);
        t.BVarChar(proc.Length > 128 ? proc[..128] : proc);
        t.I32(1);
    });
}
