/*
 * Checks that the packed DataSet format refuses bad input: a buffer cut to half its length must
 * throw from Misc.UnPackData, and an empty array must make ObjectSerializer.Deserialize throw
 * ArgumentException.
 */
using System;
using System.Data;
using VALSANO.Web.SmartBudget.KSPrimary;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// The packed wire format that the client and the service exchange.
    /// </summary>
    public class PackingTests
    {
        /// <summary>
        /// One filled row and one row with DBNull in the string column and a zero sum.
        /// </summary>
        private static DataSet SampleDataSet()
        {
            DataSet ds = new DataSet("DS");
            DataTable t = ds.Tables.Add("data");
            t.Columns.Add("link", typeof(int));
            t.Columns.Add("name", typeof(string));
            t.Columns.Add("summa", typeof(decimal));
            t.Columns.Add("dt", typeof(DateTime));
            t.Rows.Add(1, "Бюджет", 12.5m, new DateTime(2024, 3, 15));
            t.Rows.Add(2, DBNull.Value, 0m, new DateTime(2024, 12, 31));
            return ds;
        }

        [Fact]
        public void DamagedBufferIsRefused()
        {
            byte[] packed = Misc.SerializeAndCompress(SampleDataSet());
            // Integer division: a 101-byte buffer keeps its first 50 bytes.
            byte[] damaged = new byte[packed.Length / 2];
            Array.Copy(packed, damaged, damaged.Length);

            Assert.ThrowsAny<Exception>(() => Misc.UnPackData<DataSet>(damaged));
            Assert.Throws<ArgumentException>(() => ObjectSerializer.Deserialize(new byte[0], typeof(DataSet)));
        }
    }
}
