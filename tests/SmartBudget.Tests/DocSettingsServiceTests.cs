using System;
using System.Linq;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSPrimary;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// Document settings through the web service (DocSettingsService) with the client's proxy, on the settings
    /// seeded for DOCUMENTS_7700022 (db/docsettings.sql). Needs `./run.sh db` and `./run.sh service`
    /// (SMARTBUDGET_SERVICE_PORT, SMARTBUDGET_SQL_PORT).
    /// </summary>
    public class DocSettingsServiceTests
    {
        private const string DocCode = "DOCUMENTS_7700022";
        private const string OperProperty = "NASTR_AUTO_OPER";

        private static string ConnectionString(string user, string password)
        {
            string port = Environment.GetEnvironmentVariable("SMARTBUDGET_SQL_PORT") ?? "14330";
            return "Data Source=127.0.0.1," + port + ";Initial Catalog=smartbudget;User ID=" + user + ";Password=" + password + ";Connect Timeout=30";
        }

        private static KSSmartService Service()
        {
            string port = Environment.GetEnvironmentVariable("SMARTBUDGET_SERVICE_PORT") ?? "8080";
            return new KSSmartService("http://127.0.0.1:" + port + "/KSSmartService.asmx");
        }

        private static T Unpack<T>(KSCommon.Services.ServerQueryResult result)
        {
            Assert.True(result.S, result.L);
            return Misc.UnPackData<T>(result.D as byte[]);
        }

        /// <summary>
        /// The automat's tree: rows of (link, text, type, parent link, kind, values, state).
        /// </summary>
        private static string[][] OperTree(KSSmartService service, string cs, out string automat)
        {
            string[][][] data = Unpack<string[][][]>(service.GetOperData(cs, DocCode, OperProperty));
            automat = data[0][0][0];
            return data[2];
        }

        [Fact]
        public void SimpleSettingSavedForUserReadsBackAndResetsToDefault()
        {
            string cs = ConnectionString("operator", "operator");
            KSSmartService service = Service();
            string[] param = { DocCode, "PRINT_OBJECT_METHOD", "6" };

            Assert.True(service.SaveParamValue(cs, param, "2#Excel#HTML").S);
            string[] row = Unpack<string[][][]>(service.GetSettingsParams(cs, DocCode, "6", new[] { "NULL", "5", "6" }))[0]
                .Single(r => r[1] == "PRINT_OBJECT_METHOD");
            Assert.Contains("6", row[3].Split(';'));
            Assert.Equal(new[] { "2", "Excel", "HTML" }, row.Skip(5));

            // The description after the reset: no own value of the user, the default "1#Excel#HTML".
            string[] reset = Unpack<string[]>(service.ResetPropertyValue(cs, param));
            Assert.Equal("", reset[3]);
            Assert.Equal(new[] { "1", "Excel", "HTML" }, reset.Skip(5));
        }

        [Fact]
        public void AutomatConditionIsInsertedUpdatedAndDeleted()
        {
            string cs = ConnectionString("admin", "admin");
            KSSmartService service = Service();
            string automat;
            string[][] tree = OperTree(service, cs, out automat);
            string operation = tree.First(r => r[2] == "OPERATION" && r[1].StartsWith("2 - "))[0];
            // The personal account chosen in the seeded condition of operation 2.
            string seeded = tree.Single(r => r[1] == "Лицевой счет = 03301000010")[0];
            string account = Unpack<string[]>(service.GetConditionCheckedCodes(cs, DocCode, automat, seeded)).Single();

            KSCommon.Services.ServerQueryResult inserted = service.InsertCondition(cs, new[] { "Числовое значение", ">", "", "500", "summa" }, null, operation);
            Assert.True(inserted.S, inserted.L);
            string condition = (string)inserted.D;
            Assert.Equal(new[] { condition, "Сумма > 500", "AUTO_EXPR", operation }, OperTree(service, cs, out automat).Single(r => r[0] == condition).Take(4));

            Assert.True(service.UpdateCondition(cs, condition, new[] { "Справочник", "<>", "DICTIONARY_PERSONAL_ACCOUNT", "03301000010", "account2" },
                new[] { account }, operation).S);
            Assert.Equal("Лицевой счет <> 03301000010", OperTree(service, cs, out automat).Single(r => r[0] == condition)[1]);
            Assert.Equal(new[] { account }, Unpack<string[]>(service.GetConditionCheckedCodes(cs, DocCode, automat, condition)));

            Assert.True(service.DeleteOperItem(cs, condition).S);
            Assert.DoesNotContain(OperTree(service, cs, out automat), r => r[0] == condition);
        }

        [Fact]
        public void AutomatExportedThenImportedHasTheSameOperations()
        {
            string cs = ConnectionString("admin", "admin");
            KSSmartService service = Service();
            string automat;
            string[][] before = OperTree(service, cs, out automat);

            string script = Unpack<string>(service.ExportAutomat(cs, automat, OperProperty, null, true));
            KSCommon.Services.ServerQueryResult imported = service.ImportAutomat(cs, automat, OperProperty, script, true);
            Assert.True(imported.S, imported.L);
            string[][] after = OperTree(service, cs, out automat);

            // Same texts, types and shape; the rows are new (new links).
            Func<string[][], string[]> shape = rows => rows.Select(r =>
                r[1] + "|" + r[2] + "|" + (r[3] == null ? "" : rows.Single(p => p[0] == r[3])[1]) + "|" + r[4] + "|" + r[5]).ToArray();
            Assert.Equal(shape(before), shape(after));
            Assert.Empty(after.Select(r => r[0]).Intersect(before.Select(r => r[0])));
        }
    }
}
