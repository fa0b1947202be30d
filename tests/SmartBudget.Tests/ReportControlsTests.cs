/*
 * Builds a settings DataSet by hand in the shape ReportControls reads: objects, props, one O<link>
 * table of chosen records per filter, and DictParam. The tests then check the ReportOtbor filters
 * built from it: their order, dictionary, required and own flags, and chosen records. They also
 * check that SetUserValue moves a user filter's records onto the filter it points to. No service
 * is involved.
 */
using System.Data;
using System.Linq;
using Allabex.Reports;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// The report's settings as the service sends them (GNRpSs) and the filters built from them.
    /// </summary>
    public class ReportControlsTests
    {
        /// <summary>
        /// Gives Allabex.Loggers.Logger.Current a log4net logger before any test here runs.
        /// </summary>
        static ReportControlsTests()
        {
            log4net.Config.BasicConfigurator.Configure();
            Allabex.Loggers.Logger.Current.Log = log4net.LogManager.GetLogger("tests");
        }

        private static DataSet Settings()
        {
            DataSet ds = new DataSet();
            DataTable objects = ds.Tables.Add("objects");
            foreach (string c in new[] { "link", "name", "obj_code", "class_code", "orders", "link_self", "link_state", "users" })
                objects.Columns.Add(c);
            objects.Rows.Add("10", "Отчет", "SQUERY_REPORT", "SQUERY_CLASS", "0", "0", "0", null);
            // Filter 12 is added before filter 11 but has orders 2, so the expected order 11, 12
            // comes from the orders column, not from row order.
            objects.Rows.Add("12", "Получатели", "SQUERY_OTBOR", "", "2", "10", "0", null);
            objects.Rows.Add("11", "Счета", "SQUERY_OTBOR", "", "1", "10", "0", null);
            DataTable props = ds.Tables.Add("props");
            foreach (string c in new[] { "link_up", "prop_code", "value", "users" })
                props.Columns.Add(c);
            // Props attach to a filter through link_up: 11 gets DICT_LS and required, 12 gets
            // DICT_ORG and own.
            props.Rows.Add("11", "SQUERY_OTBOR_DICTIONARY", "DICT_LS", null);
            props.Rows.Add("11", "SQUERY_OTBOR_REQUIRED", "1", null);
            props.Rows.Add("12", "SQUERY_OTBOR_DICTIONARY", "DICT_ORG", null);
            props.Rows.Add("12", "SQUERY_OTBOR_OWN", "1", null);
            // Only O11 gets rows, so filter 12 is expected to have empty SelectedLinks.
            foreach (string link in new[] { "11", "12" })
            {
                DataTable records = ds.Tables.Add("O" + link);
                records.Columns.Add("link_up");
                records.Columns.Add("record");
            }
            ds.Tables["O11"].Rows.Add("11", "501");
            ds.Tables["O11"].Rows.Add("11", "502");
            DataTable dict = ds.Tables.Add("DictParam");
            dict.Columns.Add("link");
            dict.Columns.Add("closecode");
            dict.Columns.Add("opencode");
            dict.Rows.Add("11", "DICT_LS_CLOSE", "");
            dict.Rows.Add("12", "", "");
            return ds;
        }

        [Fact]
        public void FiltersAreBuiltInOrderWithTheirDictionaryAndChosenRecords()
        {
            ReportControls rc = new ReportControls(Settings(), "1", "20240101", "20241231", "20240315");

            ReportOtbor[] otbors = rc.Otbors().Cast<ReportOtbor>().ToArray();

            Assert.True(rc.ReportType);
            Assert.Equal(new[] { 11, 12 }, otbors.Select(o => o.Link));
            Assert.Equal("DICT_LS", otbors[0].DictCode);
            // The two records of O11 are joined with a comma in row order.
            Assert.Equal("501,502", otbors[0].SelectedLinks);
            Assert.Equal(1, otbors[0].Required);
            Assert.Equal("DICT_ORG", otbors[1].DictCode);
            Assert.Equal("", otbors[1].SelectedLinks);
            // Filter 12 has no SQUERY_OTBOR_REQUIRED prop, and the test expects -1 for that case,
            // while filter 11's "1" gives 1.
            Assert.Equal(-1, otbors[1].Required);
            Assert.Equal(1, otbors[1].Own);
        }

        [Fact]
        public void UserFilterSetsWhereTheChoiceIsSaved()
        {
            DataSet ds = Settings();
            // User filter 30 has link_state 12 and users 1. After SetUserValue, filter 12 is
            // expected to take 30 as SelectedUserSquery and 30's record 700 as SelectedLinks.
            ds.Tables["objects"].Rows.Add("30", "Пользовательский", "SQUERY_USER_OTBOR", "", "1", "10", "12", "1");
            DataTable records = ds.Tables.Add("O30");
            records.Columns.Add("link_up");
            records.Columns.Add("record");
            records.Rows.Add("30", "700");
            ReportControls rc = new ReportControls(ds, "1", "20240101", "20241231", "20240315");

            rc.SetUserValue(ds);

            ReportOtbor otbor = rc.Otbors().Cast<ReportOtbor>().Single(o => o.Link == 12);
            Assert.Equal(30, otbor.SelectedUserSquery);
            Assert.Equal("700", otbor.SelectedLinks);
        }
    }
}
