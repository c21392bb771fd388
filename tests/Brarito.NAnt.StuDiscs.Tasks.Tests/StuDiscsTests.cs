/*
 * Tests a task that pairs the rule's disc list with title names from the kiosk database and writes
 * one CSV line per title. The static constructor builds the fixtures once, so all three facts
 * share one rule XML and one Title table.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Brarito.NAnt.StuDiscs.Tasks.Tests
{
    // One working folder for the process, laid out as the fixed Windows paths fall on Linux:
    // the rule assembly loads once, from there.
    public class StuDiscsTests
    {
        static StuDiscsTests()
        {
            // A fresh temporary folder each run keeps File.Copy, which fails on an existing
            // target, from meeting a copy left by an earlier run.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "StuRule.dll"), @"C:\Program Files\Brarito\StuRule.dll");
            File.WriteAllText(@"C:\Program Files\Brarito\StuRule.xml", "<Discs>"
                + "<Disc><TitleID>12</TitleID><OnHandCount>3</OnHandCount></Disc>"
                + "<Disc><TitleID>7</TitleID><OnHandCount>5</OnHandCount></Disc>"
                + "<Disc><TitleID>12</TitleID><OnHandCount>3</OnHandCount></Disc>"
                + "<Disc><TitleID>30</TitleID></Disc></Discs>");
            using (SqliteConnection connection = new SqliteConnection(@"Data Source=drivers\r27ded100d.sys"))
            {
                connection.Open();
                // Title 30 has a NULL name and title 99 has no row, the two cases that
                // GetTitleName must answer with N/A.
                new SqliteCommand("CREATE TABLE Title (TitleID INTEGER, Long_title_name TEXT);"
                    + "INSERT INTO Title VALUES (7, 'Heat'), (12, 'Up, Up and Away'), (30, NULL)", connection).ExecuteNonQuery();
            }
        }

        [Fact]
        public void GetTitleNameReadsTheKioskDatabase()
        {
            ClientDatabase db = new ClientDatabase(new StuDiscsTask());
            Assert.Equal("Up, Up and Away", db.GetTitleName(12));
            Assert.Equal("N/A", db.GetTitleName(30));
            Assert.Equal("N/A", db.GetTitleName(99));
        }

        [Fact]
        public void ExecuteRuleReturnsTheRulesDiscs()
        {
            StuClient client = new StuClient();
            DataTable discs = client.ExecuteRule().Tables[0];
            // Rows come back flattened in file order, with the duplicate title 12 row kept and
            // title 30's absent OnHandCount read as DBNull.
            Assert.Equal(new object[] { 12L, 3, 7L, 5, 12L, 3, 30L, DBNull.Value }, discs.Rows.Cast<DataRow>().SelectMany(row => row.ItemArray));
            Assert.Equal("Rule: StuRule Version: 1.0.0.0", client.RuleVersion);
        }

        [Fact]
        public void TaskWritesOneLinePerTitle()
        {
            StuDiscsTask task = new StuDiscsTask();
            task.KioskId = 42;
            task.Execute();
            // Title 12's two rows give ForSaleCount 2, and its name loses its comma so that each
            // line keeps four fields.
            Assert.Equal("KioskId,Title,ForSaleCount,OnHandCount\n42,Heat,1,5\n42,Up  Up and Away,2,3\n42,N/A,1,1\n", File.ReadAllText(@"C:\stuDiscs.txt"));
        }
    }
}
