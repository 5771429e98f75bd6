using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class SeriesStoreTests
    {
        [Fact]
        public void Attribute_series_are_written_replaced_and_read_back_by_id()
        {
            var database = TestWorkspace.Create();
            var ids = SqliteSeriesStore.InsertAndGetIds(database, 2);
            SqliteSeriesStore.InsertDetailRows(database, new List<Tuple<long, IEnumerable<Tuple<string, string>>>>
            {
                Tuple.Create(ids[0], (IEnumerable<Tuple<string, string>>)new[] { Tuple.Create("Colour", "red"), Tuple.Create("Width", "2") }),
                Tuple.Create(ids[1], (IEnumerable<Tuple<string, string>>)new[] { Tuple.Create("Colour", "blue") }),
            });

            SqliteSeriesStore.ReplaceSeries(database, ids[0], new[] { "Width" }, new[] { Tuple.Create("Width", "it's 3") });
            var series = SqliteSeriesStore.LoadSecondarySeries(database, ids).ToList();

            Assert.Equal(ids, series.Select(s => s.Item1).ToList());
            Assert.Equal(new[] { "Colour=red", "Width=it's 3" }, series[0].Item2.Select(p => p.Item1 + "=" + p.Item2).OrderBy(p => p));
            Assert.Equal("blue", series[1].Item2.Single().Item2);

            using (var connection = new SQLiteConnection(database.dbConnection, true))
            using (var command = new SQLiteCommand("UPDATE MapLayerComponentData SET DoubleData = @value WHERE MapLayerComponentId = @id", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@value", 2.5);
                command.Parameters.AddWithValue("@id", ids[1]);
                command.ExecuteNonQuery();
            }
            Assert.Equal("2.5", SqliteSeriesStore.LoadTertiarySeries(database, new[] { ids[1] }).Single().Item2.Single().Item2);
        }
    }
}
