using System;
using System.Diagnostics;
using System.IO;
using ProtoBuf;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// The working folders of a mosaic grid export and the chart compiler run that tiles it.
    /// </summary>
    public static class MosaicPaths
    {
        /// <summary>
        /// A new temp folder with an images subfolder for the rendered mosaic.
        /// </summary>
        public static void CreateWorkingDirectories(out string workingDir, out string imageDir)
        {
            workingDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            imageDir = Path.Combine(workingDir, "images") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(imageDir);
        }

        /// <summary>
        /// Writes the raster settings into the working folder and returns the compiler's process,
        /// not started: it tiles the images of imageDir, cut to the region file, between the two
        /// resolutions.
        /// </summary>
        public static Process CreateTilingProcess(string toolPath, string workingDir, string imageDir, float minResolution, float maxResolution, string regionFile, global::imc.imc_options.eAtlasVersion version)
        {
            var options = new global::imc.imc_options
            {
                ProcessingMode = global::imc.imc_options.eProcessingMode.ePM_Raster,
                WorkFolder = workingDir,
                RasterMinResolution = minResolution,
                RasterMaxResolution = maxResolution,
                RasterFilterShapefile = regionFile,
                RasterFilterOutput = true,
                AtlasVersion = version
            };
            options.RasterSourceFolders.Add(imageDir);
            var settingsFile = Path.Combine(workingDir, "rasterSettings.imc");
            using (var file = File.Create(settingsFile))
            {
                // The same header and length-prefixed message as the other compiler settings files.
                file.Write(new byte[] { 71, 80, 66, 50 }, 0, 4);
                Serializer.SerializeWithLengthPrefix(file, options, PrefixStyle.Base128);
            }
            return new Process
            {
                StartInfo =
                {
                    FileName = toolPath,
                    WindowStyle = ProcessWindowStyle.Minimized,
                    WorkingDirectory = Path.GetDirectoryName(toolPath),
                    Arguments = " --imcfile \"" + settingsFile + "\" --imcmode 1"
                }
            };
        }
    }
}
