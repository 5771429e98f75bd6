using System;
using System.Data.SQLite;
using LorroZo.Models;
using LorroZo.Models.Serialization;
using Xunit;

namespace LorroZo.Tests.Model
{
    public class UserTidePointTests
    {
        [Fact]
        public void A_user_tide_point_is_stored_replaced_at_its_time_and_deleted()
        {
            var db = TestWorkspace.Create();
            var repository = new TideStationRepository(db);
            long setId = TidePointStore.CreateSet(db);
            var noon = new DateTimeOffset(2020, 6, 1, 12, 0, 0, TimeSpan.Zero);

            repository.InsertTidePoint(setId, new TideOffsetPoint { Time = noon, Depth_cm = 20 });
            repository.InsertTidePoint(setId, new TideOffsetPoint { Time = noon, Depth_cm = 35 });
            var stored = Read(db, setId);
            repository.DeleteTidePoint(setId, new TideOffsetPoint { Time = noon, Depth_cm = 35 });

            Assert.Equal(35, Assert.Single(stored).Depth_cm);
            Assert.Empty(Read(db, setId));
        }

        static System.Collections.Generic.List<TideOffsetPoint> Read(LorroZo.Database.SQLiteDatabase db, long setId)
        {
            using (var cnn = new SQLiteConnection(db.dbConnection, true))
            {
                cnn.Open();
                return new TidePointStore(db).ReadPoints(setId, cnn);
            }
        }
    }
}
