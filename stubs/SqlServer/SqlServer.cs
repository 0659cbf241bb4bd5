// A stand-in for SQL Server, for trying and testing SAFTv2 where no SQL Server runs: it answers the
// part of TDS 7.4 that Mono's SqlClient uses (login, SQL batch, sp_executesql, rows, errors) and
// hands every statement to SQLite, after rewriting the T-SQL that SQLite lacks.
// Usage: SqlServer PORT USER PASSWORD FILE.db [SCRIPT.sql ...]; FILE.db is made anew from the scripts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

static class SqlServer
{
    static string User, Password, Database;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    static void Main(string[] args)
    {
        User = args[1];
        Password = args[2];
        File.Delete(args[3]);
        Database = "Data Source=" + args[3];
        using (var c = new SqliteConnection(Database))
        {
            c.Open();
            foreach (var script in args.Skip(4))
                new SqliteCommand(Rewrite(File.ReadAllText(script)), c).ExecuteNonQuery();
        }
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (var db = new SqliteConnection(Database))
        {
            db.Open();
            var s = client.GetStream();
            try
            {
                for (byte[] msg; (msg = Read(s, out int type)) != null;)
                {
                    var r = new MemoryStream();
                    var w = new BinaryWriter(r);
                    bool open = true;
                    if (type == 0x12) PreLogin(w);
                    else if (type == 0x10) open = Login(msg, w);
                    else if (type == 0x01) Execute(db, Unicode(msg, BitConverter.ToInt32(msg, 0), msg.Length - BitConverter.ToInt32(msg, 0)), new List<SqliteParameter>(), w, false);
                    else if (type == 0x03) Rpc(db, msg, w);
                    else Done(w, 0xFD, 0x20, 0);
                    Send(s, r.ToArray());
                    if (!open) return;
                }
            }
            catch (IOException) { }
        }
    }

    static byte[] Read(Stream s, out int type)
    {
        var msg = new MemoryStream();
        var h = new byte[8];
        type = 0;
        do
        {
            if (!Fill(s, h)) return null;
            type = h[0];
            var body = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(s, body)) return null;
            msg.Write(body, 0, body.Length);
        } while ((h[1] & 1) == 0);
        return msg.ToArray();
    }

    static bool Fill(Stream s, byte[] b)
    {
        for (int n = 0, k; n < b.Length; n += k)
            if ((k = s.Read(b, n, b.Length - n)) == 0) return false;
        return true;
    }

    // Replies go out as packets of type 4 of at most 4096 bytes, the size that the login announces.
    static void Send(Stream s, byte[] data)
    {
        int off = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(4096 - 8, data.Length - off);
            var p = new byte[n + 8];
            p[0] = 4;
            p[1] = (byte)(off + n == data.Length ? 1 : 0);
            p[2] = (byte)((n + 8) >> 8);
            p[3] = (byte)(n + 8);
            p[6] = id++;
            Array.Copy(data, off, p, 8, n);
            s.Write(p, 0, p.Length);
            off += n;
        } while (off < data.Length);
    }

    // VERSION, ENCRYPTION (2: not supported), INSTOPT, THREADID and MARS.
    static void PreLogin(BinaryWriter w)
    {
        var options = new[] { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[1], new byte[4], new byte[1] };
        int off = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            w.Write(new[] { (byte)i, (byte)(off >> 8), (byte)off, (byte)0, (byte)options[i].Length });
            off += options[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (var o in options) w.Write(o);
    }

    static bool Login(byte[] msg, BinaryWriter w)
    {
        string user = Unicode(msg, BitConverter.ToUInt16(msg, 40), BitConverter.ToUInt16(msg, 42) * 2);
        var pwd = msg.Skip(BitConverter.ToUInt16(msg, 44)).Take(BitConverter.ToUInt16(msg, 46) * 2)
            .Select(b => (byte)((b ^ 0xA5) << 4 & 0xF0 | (b ^ 0xA5) >> 4)).ToArray();
        // Only the one user and password given on the command line are accepted, unlike SQL
        // Server, which checks each request against its own logins.
        if (user != User || Encoding.Unicode.GetString(pwd) != Password)
        {
            Error(w, 18456, 14, "Login failed for user '" + user + "'.");
            Done(w, 0xFD, 2, 0);
            return false;
        }
        // The database named in the login request is never read, so every connection uses the one
        // SQLite file, unlike SQL Server, which switches to the named database.
        Token(w, 0xE3, b => { b.Write((byte)4); BVarChar(b, "4096"); BVarChar(b, "4096"); });
        Token(w, 0xAD, b => { b.Write(new byte[] { 1, 0x74, 0, 0, 4 }); BVarChar(b, "SqlServer"); b.Write(new byte[] { 16, 0, 0, 0 }); });
        Token(w, 0xE3, b => { b.Write(new byte[] { 7, 5 }); b.Write(Collation); b.Write((byte)0); });
        Done(w, 0xFD, 0, 0);
        return true;
    }

    // sp_executesql: the statement, its declarations, then the values (NVARCHAR or INTN).
    static void Rpc(SqliteConnection db, byte[] msg, BinaryWriter w)
    {
        int p = BitConverter.ToInt32(msg, 0) + 6;
        var values = new List<SqliteParameter>();
        while (p < msg.Length)
        {
            string name = Unicode(msg, p + 1, msg[p] * 2);
            p += msg[p] * 2 + 2;
            byte type = msg[p++];
            object v;
            if (type == 0xE7)
            {
                int n = BitConverter.ToUInt16(msg, p + 7);
                v = n == 0xFFFF ? DBNull.Value : Unicode(msg, p + 9, n);
                p += 9 + (n == 0xFFFF ? 0 : n);
            }
            else if (type == 0x26)
            {
                int n = msg[p + 1];
                v = n == 0 ? DBNull.Value : n == 8 ? BitConverter.ToInt64(msg, p + 2) : n == 4 ? BitConverter.ToInt32(msg, p + 2) : n == 2 ? BitConverter.ToInt16(msg, p + 2) : msg[p + 2];
                p += 2 + n;
            }
            else throw new NotSupportedException("parameter type " + type);
            values.Add(new SqliteParameter(name, v));
        }
        // The procedure name in the request is never read, so any RPC is run as sp_executesql,
        // unlike SQL Server, which calls the procedure it names.
        Execute(db, (string)values[0].Value, values.Skip(2).ToList(), w, true);
    }

    static void Execute(SqliteConnection db, string sql, List<SqliteParameter> parameters, BinaryWriter w, bool rpc)
    {
        byte done = (byte)(rpc ? 0xFF : 0xFD);
        try
        {
            var cmd = new SqliteCommand(Rewrite(sql), db);
            cmd.Parameters.AddRange(parameters);
            var rows = new List<object[]>();
            string[] names;
            int affected;
            using (var r = cmd.ExecuteReader())
            {
                names = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
                while (r.Read())
                {
                    var row = new object[names.Length];
                    r.GetValues(row);
                    rows.Add(row);
                }
                affected = r.RecordsAffected;
            }
            if (names.Length > 0)
                Rows(w, names, rows);
            Done(w, done, 0x10, names.Length > 0 ? rows.Count : affected);
        }
        catch (SqliteException e)
        {
            // Every SQLite failure is reported as error 50000 at severity 16 with SQLite's
            // message, unlike SQL Server, which gives each error its own number and severity.
            Error(w, 50000, 16, e.Message);
            Done(w, done, 2, 0);
        }
        if (rpc)
        {
            w.Write((byte)0x79);
            w.Write(0);
            // The return status is always 0 here, whatever the statement did.
            Done(w, 0xFE, 0, 0);
        }
    }

    // Each column is sent as INTN 8 when all its values are integers, FLTN 8 when they are numbers,
    // else as NVARCHAR.
    static void Rows(BinaryWriter w, string[] names, List<object[]> rows)
    {
        var types = new byte[names.Length];
        w.Write((byte)0x81);
        w.Write((ushort)names.Length);
        for (int i = 0; i < names.Length; i++)
        {
            var values = rows.Select(x => x[i]).Where(v => v != DBNull.Value).ToList();
            // The type is inferred from the values fetched, not from the declared column type as
            // SQL Server reports it, so a column with no rows or only NULLs goes out as NVARCHAR.
            types[i] = values.Count == 0 || !values.All(v => v is long || v is double) ? (byte)0xE7 : values.All(v => v is long) ? (byte)0x26 : (byte)0x6D;
            w.Write(0);
            w.Write((ushort)1);
            w.Write(types[i]);
            if (types[i] == 0xE7)
            {
                w.Write((ushort)8000);
                w.Write(Collation);
            }
            else w.Write((byte)8);
            BVarChar(w, names[i]);
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < names.Length; i++)
            {
                if (types[i] == 0xE7)
                {
                    var bytes = row[i] == DBNull.Value ? null : Encoding.Unicode.GetBytes(Convert.ToString(row[i], CultureInfo.InvariantCulture));
                    w.Write((ushort)(bytes == null ? 0xFFFF : bytes.Length));
                    if (bytes != null) w.Write(bytes);
                }
                else if (row[i] == DBNull.Value) w.Write((byte)0);
                else
                {
                    w.Write((byte)8);
                    if (types[i] == 0x26) w.Write((long)row[i]);
                    else w.Write(Convert.ToDouble(row[i]));
                }
            }
        }
    }

    // ISNULL( becomes IFNULL(, LEN( becomes LENGTH(, and CONVERT(DateTime, x, 120) becomes x,
    // as the dates are kept as yyyy-MM-dd text.
    static string Rewrite(string sql)
    {
        sql = Regex.Replace(sql, @"\bISNULL\(", "IFNULL(", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bLEN\(", "LENGTH(", RegexOptions.IgnoreCase);
        for (int a; (a = sql.IndexOf("CONVERT(DateTime,", StringComparison.OrdinalIgnoreCase)) >= 0;)
        {
            int e = a + 7, depth = 0, comma = 0;
            for (; sql[e] != ')' || --depth > 0; e++)
            {
                if (sql[e] == '(') depth++;
                else if (sql[e] == ',' && depth == 1) comma = e;
            }
            int x = a + "CONVERT(DateTime,".Length;
            sql = sql.Substring(0, a) + sql.Substring(x, comma - x) + sql.Substring(e + 1);
        }
        return sql;
    }

    static void Error(BinaryWriter w, int number, byte level, string text)
    {
        Token(w, 0xAA, b =>
        {
            b.Write(number);
            b.Write(new byte[] { 1, level });
            b.Write((ushort)text.Length);
            b.Write(Encoding.Unicode.GetBytes(text));
            BVarChar(b, "SqlServer");
            BVarChar(b, "");
            b.Write(1);
        });
    }

    static void Done(BinaryWriter w, byte token, ushort status, long count)
    {
        w.Write(token);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(count);
    }

    static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
    {
        var m = new MemoryStream();
        body(new BinaryWriter(m));
        w.Write(token);
        w.Write((ushort)m.Length);
        w.Write(m.ToArray());
    }

    static void BVarChar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }

    static string Unicode(byte[] b, int at, int count) => Encoding.Unicode.GetString(b, at, count);
}
