/*
 * Checks two model conversions. DataTableExtensionsHelper.ToDataTable turns a list into one row
 * per item, with a column per property. CEFAppInfoModel.toAppInfoModel maps its fields onto an
 * AppInfoModel whose LocalPath sits in the folder above the application's base directory.
 */
using System.Collections.Generic;
using System.IO;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using Xunit;

namespace Tests
{
    public class ModelAndControlsTests
    {
        private class Row
        {
            public string Name { get; set; }
            public int? Count { get; set; }
        }

        [Fact]
        public void PagerTableHoldsOneRowPerItemAndNullsAsDBNull()
        {
            var dt = DataTableExtensionsHelper.ToDataTable(new List<Row> { new Row { Name = "a", Count = 2 }, new Row { Name = null } });
            Assert.Equal(2, dt.Rows.Count);
            // The property is int?, yet the column is typed int, so the nullable wrapper is
            // unwrapped. The second row's unset Count is stored as DBNull.
            Assert.Equal(typeof(int), dt.Columns["Count"].DataType);
            Assert.Equal(2, dt.Rows[0]["Count"]);
            Assert.Equal(System.DBNull.Value, dt.Rows[1]["Name"]);
            Assert.Null(DataTableExtensionsHelper.ToDataTable<Row>(null));
        }

        [Fact]
        public void CefAppInfoBecomesAnInstallableAppBesideTheClientFolder()
        {
            var cef = new CEFAppInfoModel { productId = "p1", productInstallpath = "Tax", isTaxDisc = "1" };
            AppInfoModel app = cef.toAppInfoModel();
            string parent = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory).Parent.FullName;
            Assert.Equal(parent + "\\Tax", app.LocalPath);
            Assert.Equal("1", app.isTaxDisc);
            Assert.Equal("p1", app.AppID);
        }
    }
}
