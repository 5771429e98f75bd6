/*
 * Sets up temporary folders for an export and builds a not-yet-started Process that runs the
 * program returned by AppState.GetIMCLocation() in raster or vector mode. CreateExportDirectories
 * creates a unique temp folder with an "output" subfolder, plus an optional subfolder named after
 * a cleaned outType. Each Create*ExportProcess method fills one imcOptions message with atlas,
 * mode and settings entries. It writes that message to "rasterSettings.imc" as a fixed four-byte
 * header followed by a Base128 length-prefixed protobuf body. The returned Process points at that
 * file, so the caller must start it while the file still exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ProtoBuf;
using LorroZo.FileHandling.IMC.Protobuf;

public class ExportProcessBuilder
{
  public static void CreateExportDirectories(out string gsfTempDir2, out string lstTempDir2,
    out string outputDirectory, string outType)
  {
    // The folder name is the temp path joined directly to a new GUID, so each call gets its own
    // folder. lstTempDir2 falls back to this same folder when outType gives no subfolder.
    gsfTempDir2 = Path.GetTempPath() + Guid.NewGuid();
    lstTempDir2 = gsfTempDir2;
    Directory.CreateDirectory(gsfTempDir2);
    // CreateDirectory does not throw if the folder already exists, so this check is the point
    // where a failed setup becomes a plain Exception.
    if (!Directory.Exists(gsfTempDir2))
    {
      throw new Exception("Problem setting up environment! Cannot make directory: " + gsfTempDir2);
    }

    outputDirectory =
      Path.Combine(gsfTempDir2, "output");
    Directory.CreateDirectory(outputDirectory);
    if (!Directory.Exists(outputDirectory))
    {
      throw new Exception("Problem setting up environment! Cannot make directory: " + outputDirectory);
    }

    // The type subfolder is added only for a non-empty outType. Its name is passed through
    // LegalFilename first, so a value such as "a:b" becomes the folder "a-b" on Windows.
    if (!String.IsNullOrEmpty(outType))
    {
      outType = LegalFilename(outType);

      if (!String.IsNullOrEmpty(outType))
      {
        lstTempDir2 = Path.Combine(gsfTempDir2, outType);
        Directory.CreateDirectory(lstTempDir2);

        if (!Directory.Exists(lstTempDir2))
        {
          throw new Exception("Problem setting up environment! Cannot make directory: ");
        }
      }
    }
  }

  /// <summary>
  /// Folds over every invalid file-name character and replaces each occurrence with '-'.
  /// Replacement never shortens the string, so only an empty input gives an empty result.
  /// </summary>
  static string LegalFilename(string filename)
  {
    return Path.GetInvalidFileNameChars()
      .Aggregate(filename, (current, c) => current.Replace(c, '-'));
  }

  internal static Process CreateRasterExportProcess(string tempProcessingDirectory,
    string rasterOutputDirectory, string settingsFilesDirectory, float northing, float easting,
    atlasOptions.eAtlasVersion version, bool TIFF, string MapName,
    rasterOptions.eCustomMapType customMapType, string xmlControlFile
  )
  {
    var iMCOptions = new imcOptions
    {
      ProcessingMode = imcOptions.eProcessingMode.ePM_Raster
    };
    var atlasSetting = new atlasOptions()
    {
      Version = version,
      ProjectBasedNaming = TIFF
    };
    if (!string.IsNullOrEmpty(MapName))
    {
      // MapName is carried to the tool inside the atlas Description as "touchbar=<name>".
      atlasSetting.Description = "touchbar=" + MapName;
    }

    // RNC maps for versions 12 or 13 get a "simpleFileV1" flag in the Description. With MapName
    // "Bay" the result is "touchbar=Bay&simpleFileV1"; with no name it is just "simpleFileV1".
    if (customMapType == rasterOptions.eCustomMapType.eCMT_RNC)
    {
      if (version == atlasOptions.eAtlasVersion.eAV_12 || version == atlasOptions.eAtlasVersion.eAV_13)
      {
        atlasSetting.Description = string.IsNullOrEmpty(MapName)
          ? "simpleFileV1"
          : atlasSetting.Description + "&simpleFileV1";
      }
    }

    iMCOptions.AtlasOptions.Add(atlasSetting);
    var customRasterOptions = new rasterOptions()
    {
      RasterMapType = customMapType,
      FilterOutput = xmlControlFile != null,
    };
    if (xmlControlFile != null)
    {
      customRasterOptions.FilterShapefile = xmlControlFile;
    }

    iMCOptions.RasterOptions.Add(customRasterOptions);

    var temporaryProcessingDirectory = rasterOutputDirectory;
    // Adds a trailing backslash, so "C:\out" becomes "C:\out\". An empty or null directory is left
    // as it is.
    if (!string.IsNullOrEmpty(temporaryProcessingDirectory) &&
        temporaryProcessingDirectory[temporaryProcessingDirectory.Length - 1] != '\\')
    {
      temporaryProcessingDirectory += "\\";
    }

    // The northing and easting arguments become the minimum and maximum resolution.
    // settingsFilesDirectory is the only source entry.
    var rasterSettings = new rasterSettings
    {
      WorkFolder = temporaryProcessingDirectory,
      MinResolution = northing,
      MaxResolution = easting
    };
    rasterSettings.SourceFiles.Add(settingsFilesDirectory);
    iMCOptions.RasterSettings.Add(rasterSettings);

    var filePath = Path.Combine(rasterOutputDirectory, "rasterSettings.imc");
    using (var file = File.Create(filePath))
    {
      // The header goes in first, then the length-prefixed message, so the file is a header, a
      // varint length and the body.
      file.Write(new byte[] { 71, 80, 66, 50 }, 0, 4);
      Serializer.SerializeWithLengthPrefix(file, iMCOptions, PrefixStyle.Base128);
    }

    // The process is only configured here. Its working directory is the folder that holds the
    // executable, and the options file path is quoted so spaces survive.
    var mcsProcess = new Process()
    {
      StartInfo =
      {
        FileName = AppState.GetIMCLocation(),
        WindowStyle = ProcessWindowStyle.Minimized,
        WorkingDirectory = Path.GetDirectoryName(AppState.GetIMCLocation()),
        Arguments = " --imcfile \"" + filePath + "\" --imcmode 1"
      }
    };
    return mcsProcess;
  }

  internal static Process CreateVectorExportProcess(string tempProcessingDirectory,
    string gsfTempDir2,
    string vectorOutputDirectory2, IEnumerable<string> customShapeFiles,
    atlasOptions.eAtlasVersion version, bool TIFF,
    string MapName)
  {
    var iMCOptions = new imcOptions
    {
      ProcessingMode = imcOptions.eProcessingMode.ePM_Vector
    };
    var atlasSetting = new atlasOptions()
    {
      Version = version,
      ProjectBasedNaming = TIFF
    };
    if (!string.IsNullOrEmpty(MapName))
    {
      atlasSetting.Description = "touchbar=" + MapName;
    }

    iMCOptions.AtlasOptions.Add(atlasSetting);
    iMCOptions.VectorOptions.Add(new vectorOptions()
    {
      AutoCreateXml = true
    });

    var settingsFilesDirectory = gsfTempDir2;
    if (!string.IsNullOrEmpty(settingsFilesDirectory) &&
        settingsFilesDirectory[settingsFilesDirectory.Length - 1] != '\\')
    {
      settingsFilesDirectory += "\\";
    }

    var vectorSetting = new vectorSettings()
    {
      WorkFolder = settingsFilesDirectory
    };
    // Only files directly inside vectorOutputDirectory2 are scanned, not subfolders. The extension
    // test ignores case, so ".GSF" also matches. These files are listed before the custom shape
    // files.
    foreach (var file in Directory.GetFiles(vectorOutputDirectory2).Where(a =>
               Path.GetExtension(a).ToLower() == ".gsf"))
    {
      vectorSetting.SourceFiles.Add(file);
    }

    foreach (var f in customShapeFiles)
    {
      vectorSetting.SourceFiles.Add(f);
    }

    iMCOptions.VectorSettings.Add(vectorSetting);

    // The vector options reuse the "rasterSettings.imc" file name, but here it is written into
    // gsfTempDir2 rather than the output directory.
    var filePath = Path.Combine(gsfTempDir2, "rasterSettings.imc");
    using (var file2 = File.Create(filePath))
    {
      file2.Write(new byte[] { 71, 80, 66, 50 }, 0, 4);
      Serializer.SerializeWithLengthPrefix(file2, iMCOptions, PrefixStyle.Base128);
    }

    var mcsProcess = new Process()
    {
      StartInfo =
      {
        FileName = AppState.GetIMCLocation(),
        WindowStyle = ProcessWindowStyle.Minimized,
        WorkingDirectory = Path.GetDirectoryName(AppState.GetIMCLocation()),
        Arguments = " --imcfile \"" + filePath + "\" --imcmode 1"
      }
    };
    return mcsProcess;
  }
}
