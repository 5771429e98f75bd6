using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;
using LorroZo.Tests.Model;
using Xunit;

namespace LorroZo.Tests.Exporter
{
    [CollectionDefinition("Working directory", DisableParallelization = true)]
    public class WorkingDirectoryCollection
    {
    }

    /// <summary>
    /// The console exporter run through its own Main, in a working directory of the test's.
    /// </summary>
    [Collection("Working directory")]
    public class ExporterTests
    {
        private readonly string _directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lcm-" + System.Guid.NewGuid().ToString("N"))).FullName;

        private int Run(params string[] args)
        {
            var main = Assembly.Load("LCMExporter").GetType("LCMExporter.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            var previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(_directory);
            try
            {
                return (int)main.Invoke(null, new object[] { args });
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
        }

        [Fact]
        public void Without_arguments_the_dependency_check_refuses()
        {
            Assert.Equal((int)ErrorCodes.UNKNOWN_ERROR, Run());
            File.WriteAllText(Path.Combine(_directory, "LorroZo.exe"), "a rebuilt program");
            Assert.Equal((int)ErrorCodes.CORRUPTED_DEPENDENCIES, Run());
        }

        [Fact]
        public void Bad_arguments_and_a_missing_file_are_refused()
        {
            Assert.Equal((int)ErrorCodes.UNKNOWN_ERROR, Run("maps.lcm", "maps.csv"));
            Assert.Equal((int)ErrorCodes.UNKNOWN_ERROR, Run("maps.lcm", "maps.csv", "yes", "0"));
            Assert.Equal((int)ErrorCodes.FILE_NOT_FOUND, Run("maps.lcm", "maps.csv", "0", "0"));
        }

        [Fact]
        public void Writes_the_map_layers_of_a_workspace_all_or_those_named()
        {
            var database = TestWorkspace.Create();
            var path = new SQLiteConnectionStringBuilder(database.dbConnection).DataSource;
            var shore = new PolyLineMapLayer(new LineStyle2(), "Shore", MapLayer.eProjectMapLayerType.PolyLine, false,
                new[] { new PolyLineMapLayerComponent(new PolyLine(new[] { new Point(1, 2), new Point(3, 4) }), new LineStyle2()) });
            var contours = new ContourLayer(new LineStyle2(), "Contours", MapLayer.eProjectMapLayerType.MajorContour, true,
                new[] { new Contour(new PolyLine(new[] { new Point(5, 6), new Point(7, 8), new Point(9, 10) }), new LineStyle2(), 300f) });
            MapLayerRepositoryTests.Store(database, shore);
            MapLayerRepositoryTests.Store(database, contours);

            Assert.Equal((int)ErrorCodes.SUCCESS, Run(path, "all.csv", "0", "0"));
            var all = File.ReadAllLines(Path.Combine(_directory, "all.csv"));
            Assert.Equal(1 + 2 + 3, all.Length);
            Assert.Equal(2, all.Count(l => l.Contains(",Shore,")));
            Assert.Contains("1,Contours,9,10,3,", all);

            Assert.Equal((int)ErrorCodes.SUCCESS, Run(path, "one.csv", "1", "1", contours.Id.ToString()));
            Assert.Equal(1 + 3, File.ReadAllLines(Path.Combine(_directory, "one.csv")).Length);
        }
    }
}
