/*
 * Connections live in a static table keyed by integer handles, so every CDBManager instance shares
 * them and a handle opened through one instance works through any other. The query and execute
 * paths resolve the handle and an (EX, SP) code pair to a connection and SQL text in MakeCommand,
 * then bind the list values to @p0, @p1 and so on in order. All exceptions are swallowed and
 * turned into a return code, so callers must check that code or the output table rather than catch
 * errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace DBManager
{
    /// <summary>
    /// The program's database access: numbered commands over SQLite. OpenDB gives an index, SelectCmd and
    /// ExcuteCmd run the statement of an (EX code, SP code) pair with positional parameters, CloseDB ends it.
    /// Each returns 1 on success and 0 on failure.
    /// </summary>
    public class CDBManager
    {
        /// <summary>
        /// Callers compare against the literal values; frmMain, for example, checks OpenDB(...) ==
        /// 1.
        /// </summary>
        const int SUCCESS = 1;
        const int FAILED = 0;

        /// <summary>
        /// Statements by EX code and SP code; parameter i is @p{i}.
        /// </summary>
        static readonly Dictionary<Tuple<uint, uint>, string> m_dicCommand = new Dictionary<Tuple<uint, uint>, string>()
        {
            // Scales of one link type.
            { Tuple.Create(1006001u, 2u), "SELECT * FROM Scale WHERE CommType = @p0 ORDER BY rowid" },
            // One scale, in the column order of ScaleConfig's save.
            { Tuple.Create(1006002u, 3u), "INSERT INTO Scale (CommType, IPAddress, TCPPort, SerialPort, ScaleName, Speed, Parity, DataBit, StopBit, Timeout, Retry, Model, ModelType, Ver1, Ver2, Reserve1, Reserve2, Country, Reserve3, Reserve4, Reserve5, Reserve6, Category, ID) " +
                                          "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17, @p18, @p19, @p20, @p21, @p22, @p23)" },
            // All scales of one link type.
            { Tuple.Create(1006003u, 4u), "DELETE FROM Scale WHERE CommType = @p0" },
            // Direct nutrition of one PLU: department, PLU number.
            { Tuple.Create(1007001u, 1u), "SELECT * FROM DirectNutrition WHERE DeptNo = @p0 AND PluNo = @p1" },
            // All rows of one master-data table, for a transfer.
            { Tuple.Create(1007001u, 10u), "SELECT * FROM PLU ORDER BY rowid" },
            { Tuple.Create(1007001u, 11u), "SELECT * FROM Department ORDER BY rowid" },
            { Tuple.Create(1007001u, 12u), "SELECT * FROM \"Group\" ORDER BY rowid" },
            { Tuple.Create(1007001u, 13u), "SELECT * FROM Tax ORDER BY rowid" },
            { Tuple.Create(1007001u, 14u), "SELECT * FROM Tare ORDER BY rowid" },
            { Tuple.Create(1007001u, 15u), "SELECT * FROM Origin ORDER BY rowid" },
            { Tuple.Create(1007001u, 16u), "SELECT * FROM Ingredient ORDER BY rowid" },
            { Tuple.Create(1007001u, 17u), "SELECT * FROM Barcode ORDER BY rowid" },
            { Tuple.Create(1007001u, 18u), "SELECT * FROM Discount ORDER BY rowid" },
            { Tuple.Create(1007001u, 19u), "SELECT * FROM ScrollMsg ORDER BY rowid" },
            { Tuple.Create(1007001u, 20u), "SELECT * FROM ScannerMap ORDER BY rowid" },
            { Tuple.Create(1007001u, 21u), "SELECT * FROM LabelCaption ORDER BY rowid" },
            { Tuple.Create(1007001u, 22u), "SELECT * FROM Nutrition ORDER BY rowid" },
            { Tuple.Create(1007001u, 40u), "SELECT * FROM SaleMsg ORDER BY rowid" },
            { Tuple.Create(1007001u, 41u), "SELECT * FROM Symbol ORDER BY rowid" },
            { Tuple.Create(1007001u, 42u), "SELECT * FROM DiscountKey ORDER BY rowid" },
            { Tuple.Create(1007001u, 43u), "SELECT * FROM Country ORDER BY rowid" },
            { Tuple.Create(1007001u, 44u), "SELECT * FROM Traceability ORDER BY rowid" },
            { Tuple.Create(1007001u, 45u), "SELECT * FROM SlaughterHouse ORDER BY rowid" },
            { Tuple.Create(1007001u, 46u), "SELECT * FROM CuttingHall ORDER BY rowid" },
            { Tuple.Create(1007001u, 47u), "SELECT * FROM KTraceability ORDER BY rowid" },
            { Tuple.Create(1007001u, 48u), "SELECT * FROM KTraceGrade ORDER BY rowid" },
            { Tuple.Create(1007001u, 49u), "SELECT * FROM KTracePart ORDER BY rowid" },
            { Tuple.Create(1007001u, 50u), "SELECT * FROM KTraceUse ORDER BY rowid" },
            { Tuple.Create(1007001u, 51u), "SELECT * FROM KTraceSlaughterHouse ORDER BY rowid" },
            { Tuple.Create(1007001u, 52u), "SELECT * FROM Clerk ORDER BY rowid" },
            { Tuple.Create(1007001u, 53u), "SELECT * FROM Customer ORDER BY rowid" },
            { Tuple.Create(1007001u, 54u), "SELECT * FROM Store ORDER BY rowid" },
            { Tuple.Create(1007001u, 56u), "SELECT * FROM SlideShow ORDER BY rowid" },
            { Tuple.Create(1007001u, 57u), "SELECT * FROM Movie ORDER BY rowid" },
            { Tuple.Create(1007001u, 58u), "SELECT * FROM CategoryName ORDER BY rowid" },
        };

        /// <summary>
        /// Every read or write of this table locks the dictionary itself, so opening, closing and
        /// command building stay consistent with one another.
        /// </summary>
        static readonly Dictionary<int, SqliteConnection> m_dicConnection = new Dictionary<int, SqliteConnection>();
        /// <summary>
        /// Handles start at 1 and only count up, so a closed handle's number is not handed out
        /// again.
        /// </summary>
        static int m_nNextIndex = 1;

        /// <summary>
        /// Opens the database file strConnectInfo; a missing file is created from the schema (.sql) beside it.
        /// </summary>
        public int OpenDB(byte btConnectionType, byte btDatabaseType, string strConnectInfo, ref int nIndex)
        {
            try
            {
                // Existence is checked before Open because opening a missing SQLite file creates
                // it empty, and after that it could no longer be told apart from an existing
                // database.
                bool bNew = !File.Exists(strConnectInfo);
                SqliteConnection conn = new SqliteConnection("Data Source=" + strConnectInfo);
                conn.Open();
                if (bNew)
                {
                    // The schema script must sit at the same path with a .sql extension; for
                    // example, data/main.db reads data/main.sql, and the whole script runs as one
                    // command.
                    using (SqliteCommand cmd = new SqliteCommand(File.ReadAllText(Path.ChangeExtension(strConnectInfo, ".sql")), conn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                // The number is taken and registered under one lock, so two concurrent opens
                // cannot receive the same handle.
                lock (m_dicConnection)
                {
                    nIndex = m_nNextIndex++;
                    m_dicConnection.Add(nIndex, conn);
                }
                return SUCCESS;
            }
            catch (Exception)
            {
                return FAILED;
            }
        }

        /// <summary>
        /// An unknown handle or code pair leaves dtResult null; a failure inside Fill leaves the
        /// new table, which may be empty or partly filled. Either way FAILED is returned.
        /// </summary>
        public int SelectCmd(int nIndex, uint nExCode, int nSPCode, ArrayList arrParam, out DataTable dtResult)
        {
            dtResult = null;
            try
            {
                // A negative SP code cast to uint becomes a value that no key has, so the lookup
                // throws and FAILED is returned.
                using (SqliteCommand cmd = MakeCommand(nIndex, nExCode, (uint)nSPCode, arrParam))
                using (SqliteDataAdapter adapter = new SqliteDataAdapter(cmd))
                {
                    dtResult = new DataTable();
                    adapter.Fill(dtResult);
                }
                return SUCCESS;
            }
            catch (Exception)
            {
                return FAILED;
            }
        }

        /// <summary>
        /// The affected-row count is discarded, so a delete that matches no rows still returns
        /// SUCCESS.
        /// </summary>
        public int ExcuteCmd(int nIndex, uint nExCode, uint nSPCode, ArrayList arrParam)
        {
            try
            {
                using (SqliteCommand cmd = MakeCommand(nIndex, nExCode, nSPCode, arrParam))
                {
                    cmd.ExecuteNonQuery();
                }
                return SUCCESS;
            }
            catch (Exception)
            {
                return FAILED;
            }
        }

        /// <summary>
        /// An unknown or already closed handle returns FAILED without throwing. The connection is
        /// disposed outside the lock, so closing it does not hold up lookups for other handles.
        /// </summary>
        public int CloseDB(int nIndex)
        {
            SqliteConnection conn;
            lock (m_dicConnection)
            {
                if (!m_dicConnection.TryGetValue(nIndex, out conn))
                {
                    return FAILED;
                }
                m_dicConnection.Remove(nIndex);
            }
            conn.Dispose();
            return SUCCESS;
        }

        /// <summary>
        /// Both lookups use the indexer, so an unknown handle or (EX, SP) pair throws
        /// KeyNotFoundException, which SelectCmd or ExcuteCmd turns into FAILED. The command is
        /// returned unexecuted, and the caller owns and disposes it.
        /// </summary>
        static SqliteCommand MakeCommand(int nIndex, uint nExCode, uint nSPCode, ArrayList arrParam)
        {
            SqliteConnection conn;
            lock (m_dicConnection)
            {
                conn = m_dicConnection[nIndex];
            }
            SqliteCommand cmd = new SqliteCommand(m_dicCommand[Tuple.Create(nExCode, nSPCode)], conn);
            // A null list is treated as having no parameters; otherwise element i binds @p{i}, so
            // the Scale insert needs its 24 values in column order.
            for (int i = 0; arrParam != null && i < arrParam.Count; i++)
            {
                // Values of the program's own types (version parts) go in as their text.
                object objValue = arrParam[i] == null || arrParam[i] is IConvertible ? arrParam[i] : arrParam[i].ToString();
                // A null element is bound as DBNull.Value, so SQLite stores NULL; for example, a
                // null arrParam[4] in the Scale insert leaves ScaleName NULL.
                cmd.Parameters.AddWithValue("@p" + i, objValue ?? DBNull.Value);
            }
            return cmd;
        }
    }
}
