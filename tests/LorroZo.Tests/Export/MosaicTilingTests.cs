using System.IO;
using System.Linq;
using LorroZo.ViewModels.Mosaic;
using Xunit;

namespace LorroZo.Tests.Export
{
    public class MosaicTilingTests
    {
        [Fact]
        public void Tiling_run_reads_the_mosaic_images_and_region_from_its_settings_file()
        {
            MosaicPaths.CreateWorkingDirectories(out var working, out var images);

            var process = MosaicPaths.CreateTilingProcess(Path.Combine(working, "compiler.exe"), working, images, 0.125f, 16f, "region.wld", imc.imc_options.eAtlasVersion.eAV_12);

            string settings = Path.Combine(working, "rasterSettings.imc");
            Assert.Contains(settings, process.StartInfo.Arguments);
            using (var file = File.OpenRead(settings))
            {
                file.Seek(4, SeekOrigin.Begin);
                var options = ProtoBuf.Serializer.DeserializeWithLengthPrefix<imc.imc_options>(file, ProtoBuf.PrefixStyle.Base128);
                Assert.Equal(images, options.RasterSourceFolders.Single());
                Assert.Equal("region.wld", options.RasterFilterShapefile);
                Assert.Equal(16f, options.RasterMaxResolution);
            }
        }
    }
}
