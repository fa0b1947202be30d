/*
 * Sends raw SQL to the seeded database through the web service's ExecutePackedDataSet, logged in
 * as the seeded operator, and unpacks the returned DataSet. ConnectionString and GetDataSet take
 * their ports from environment variables and use defaults when these are missing. One test checks
 * which navigator nodes the user sees. The other runs a whole batch in one call so that a
 * procedure can read a temporary table that the batch creates.
 */
using System;
using System.Data;
using System.Linq;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSPrimary;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// SQL sent through the web service (EPD: SqlCommon.ExecutePackedDataSet) with the client's proxy, as
    /// CommonUtils.GetDataSet does, to the SQL Server stand-in and the seeded database. Needs `./run.sh db`
    /// and `./run.sh service` (SMARTBUDGET_SERVICE_PORT, SMARTBUDGET_SQL_PORT).
    /// </summary>
    public class DatabaseTests
    {
        private static string ConnectionString(string user, string password)
        {
            // Without SMARTBUDGET_SQL_PORT the default port 14330 is used; the string always
            // targets the local smartbudget catalog.
            string port = Environment.GetEnvironmentVariable("SMARTBUDGET_SQL_PORT") ?? "14330";
            return "Data Source=127.0.0.1," + port + ";Initial Catalog=smartbudget;User ID=" + user + ";Password=" + password + ";Connect Timeout=30";
        }

        private static DataSet GetDataSet(string sql)
        {
            string port = Environment.GetEnvironmentVariable("SMARTBUDGET_SERVICE_PORT") ?? "8080";
            KSSmartService service = new KSSmartService("http://127.0.0.1:" + port + "/KSSmartService.asmx");
            // The SQL text is serialized and compressed before sending; the connection string
            // tells the service which database login runs it.
            KSCommon.Services.ServerQueryResult result = service.ExecutePackedDataSet(ConnectionString("operator", "operator"), Misc.SerializeAndCompress(sql));
            Assert.True(result.S, result.L);
            return Misc.UnPackData<DataSet>(result.D as byte[]);
        }

        [Fact]
        public void NavigatorReturnsTheSeededNodesOfTheUser()
        {
            // The seeded operator must see the budget schedule node and must not see the
            // administration node.
            DataSet ds = GetDataSet("exec [dbo].[Navigator] @nCut = 1");

            string[] names = ds.Tables[0].Rows.Cast<DataRow>().Select(r => r["name"].ToString()).ToArray();
            Assert.Contains("Бюджетная роспись расходов", names);
            Assert.DoesNotContain("Администрирование", names);
        }

        [Fact]
        public void ProcedureReadsTheTempTableOfTheBatch()
        {
            // The table, the insert, the procedure call and the drop go in one batch, because a #
            // temporary table is visible only in the session that created it. The procedure gets
            // the table's name as an argument.
            DataSet ds = GetDataSet(
                "create table #temp_links (corr2 int, account2 int, baccount int) " +
                "insert #temp_links (account2) select top 1 account2 from v_docbr (noexpand) " +
                "exec DocBR_GetAcc 'DOCUMENTS_7700022', '#temp_links' " +
                "drop table #temp_links");

            // The seeded documents 5001 and 5002 of the account: 120000 + 60000 + 480000.
            Assert.Single(ds.Tables[0].Rows);
            Assert.Equal(660000m, Convert.ToDecimal(ds.Tables[0].Rows[0]["summa"]));
        }
    }
}
