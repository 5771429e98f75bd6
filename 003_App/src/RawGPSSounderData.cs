/*
 * Reads a binary sounder recording as a sequence of SonarRecord packets and can pull a start
 * timestamp from its header. The enumerator skips an 8-byte header and builds packets one after
 * another with RecordParser. It drops packets whose channel jumps too far from the last accepted
 * one, fills zero depths with the last non-zero depth and reports read progress. SpotKey and
 * DrawingVisualBase are small standalone types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using LorroZo;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Utils;
using LorroZo.Database;
using LorroZo.Models;
using eProjectMapLayerType = LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType;

public sealed class SounderFileReader2 : ProfileSourceBase
{
    private readonly string _filePath;
    private readonly GPSSounderProfile _profile;

    public SounderFileReader2(string filePath, GPSSounderProfile profile)
    {
        _filePath = filePath;
        _profile = profile;
    }

    /// <summary>
    /// Skips eight bytes, then reads a 32-bit size; only when that size equals the current offset
    /// (8) or is 0 does it skip 36 more bytes and read a Unix-seconds timestamp. A missing or
    /// out-of-range stamp gives DateTimeOffset.MinValue.
    /// </summary>
    public static DateTimeOffset ReadFileTimestamp(string file_path)
    {
        using (BinaryReader file = new BinaryReader(new FileStream(file_path, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            file.ReadInt64();
            var position = file.BaseStream.Position;
            var chk_size = file.ReadInt32();
            if (position == chk_size || chk_size == 0)
            {
                file.ReadBytes(36);
                var time = DateTimeOffset.FromUnixTimeSeconds(file.ReadInt32());
                // Accepted only between a fixed early lower bound and ten days past now, so values
                // outside that window are not treated as a timestamp.
                if (time > new DateTimeOffset(new DateTime(2012, 1, 1)) && time < DateTimeOffset.Now + new TimeSpan(10, 0, 0, 0))
                {
                    return time;
                }
            }
        }
        return DateTimeOffset.MinValue;
    }

    public override IEnumerator<SonarRecord> GetEnumerator()
    {
        using (var file = new BinaryReader(new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            file.ReadInt64();

            int last_channel = -1;
            var parser = new RecordParser();
            var last_depth = 0d;

            while (file.BaseStream.Position < file.BaseStream.Length)
            {
                SonarRecord packet = parser.build_packet(file, 0L);

                // Rejected packets leave last_channel unchanged, so the next packet is compared
                // with the last accepted one. For example, with a last channel of 5000, a new
                // channel of 130000 differs by 125000 and is skipped. int.MinValue on either side
                // disables the check.
                if (packet == null ||
                    (last_channel != -1 && last_channel != int.MinValue && packet.GetChannel() != int.MinValue && Math.Abs(packet.GetChannel() - last_channel) >= 120000))
                {
                    continue;
                }

                try
                {
                    // The absolute value is stored (the no-channel value is kept as it is), so a
                    // negative channel is compared by magnitude on the next packet.
                    last_channel = packet.GetChannel() == int.MinValue ? int.MinValue : Math.Abs(packet.GetChannel());

                    // A depth within 1e-7 of zero takes the last non-zero depth, so packets before
                    // the first real depth stay at zero.
                    if (MathUtils.within_epsilon(packet.GetDepth(), 0, 0.0000001))
                    {
                        if (!MathUtils.within_epsilon(last_depth, 0, 0.0000001))
                        {
                            packet.SetDepth(last_depth);
                        }
                    }
                    else
                    {
                        last_depth = packet.GetDepth();
                    }

                    // record progress
                    ReportProgress((100 * file.BaseStream.Position) / (double)file.BaseStream.Length);
                }
                catch (Exception)
                {
                    // An exception from any step in this block drops only the current packet and
                    // reading continues.
                    continue;
                }

                yield return packet;
            }
        }
    }
}

/// <summary>
/// Holds an index, a position and a 0/1 validity flag; last_fixtype is always 0.
/// </summary>
public struct SpotKey
{
    public int position;
    public int dbg_idx;
    public int isValid;
    private readonly int last_fixtype;

    public SpotKey(int index, int position, bool isValid)
    {
        dbg_idx = index;
        this.position = position;
        this.isValid = isValid ? 1 : 0;
        last_fixtype = 0;
    }
}

/// <summary>
/// Base for visuals that draw themselves into a RenderContext through Render.
/// </summary>
public abstract class DrawingVisualBase : DrawingVisual
{
    public abstract void Render(Views.RenderContext context);
}
