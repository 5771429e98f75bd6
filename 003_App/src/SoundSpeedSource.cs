/*
 * Reads sonar records from a file, using a sound speed taken either from a sounder profile's water
 * temperature and type, or from a calibration sample. Both constructors go through Init. Init
 * stores the path and speed, picks a format code by matching fixed substrings in the path, and
 * tries to open an OffsetIndexReader. Each enumeration opens the file again, reports progress as
 * the share of bytes consumed, and yields every non-null record that SonarRecordReader reads for
 * this source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LorroZo.Models;

public sealed partial class SoundSpeedSource : ProfileSourceBase
{
    private int typeCode;
    private double speed;
    private string path;
    private OffsetIndexReader parsedFile;

    public SoundSpeedSource(string path, GPSSounderProfile profile)
    {
        Init(path, CalculateSoundSpeed(profile.WaterTemperature, profile.WaterType));
    }

    public SoundSpeedSource(string path, SonarSample sample)
    {
        Init(path, CalculateFromCalibration(sample));
    }

    public int GetFileFormat() => typeCode;

    private void SetFileFormat(int value) => typeCode = value;

    public double GetSoundSpeed() => speed;

    private void SetSoundSpeed(double value) => speed = value;

    public OffsetIndexReader GetParsedFile() => parsedFile;

    private void SetParsedFile(OffsetIndexReader value) => parsedFile = value;

    private void Init(string path, double speed)
    {
        this.path = path;
        SetSoundSpeed(speed);
        SetFileFormat(GetSoftwareType(path));
        try
        {
            // Any exception while opening the index leaves the parsed file null, so GetParsedFile
            // can return null.
            SetParsedFile(new OffsetIndexReader(path));
        }
        catch (Exception)
        {
            SetParsedFile(null);
        }
    }

    public static double CalculateFromCalibration(SonarSample sample)
    {
        // The default, a 20 degree fresh-water speed, is returned when no sample is given.
        var depth = CalculateSoundSpeed(20d, eWaterType.Fresh);
        if (sample != null)
        {
            depth = 76923d / (sample.SoundSpeed / sample.Velocity);
        }
        return depth;
    }
    
    private int GetSoftwareType(string fi)
    {
        // The checks run in order, are case-sensitive, and the first match wins. A path containing
        // "RTK Port .jsf" gives 8, and a path with no match gives 0.
        if (fi.Contains("DeepVision Sounder .jsf"))
        {
            return 7;
        }
        if (fi.Contains("RTK Port .jsf"))
        {
            return 8;
        }
        if (fi.Contains("TSS Port 50hz .jsf"))
        {
            return 9;
        }
        if (fi.Contains("TSS Stbd 50hz .jsf"))
        {
            return 10;
        }
        if (fi.Contains("GeoPlotter Sounder .jsf"))
        {
            return 12;
        }
        return 0;
    }

    public override IEnumerator<SonarRecord> GetEnumerator()
    {
        // FileShare.Read lets other readers keep the file open. The using block closes the file
        // when enumeration ends or the enumerator is disposed.
        using (var br = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            var t = new SonarRecordReader(this);
            while (br.BaseStream.Position < br.BaseStream.Length)
            {
                // Progress is a percentage of the file length. For example, at byte 250 of 1000 it
                // reports 25.
                ReportProgress((100.0 * br.BaseStream.Position) / br.BaseStream.Length);
                var result = t.ReadRecord(br, 0);
                if (result != null)
                {
                    yield return result;
                }
            }
        }
    }
}
