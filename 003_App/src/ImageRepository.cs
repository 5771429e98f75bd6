/*
 * Stores background image records in the background_images table and rebuilds them from it. Insert
 * writes the row first, then, for an untiled image, copies its file into a workspace folder named
 * after the new row id and points the row at the copy by a relative path. LoadAll reads every id
 * and loads each row through Load, reporting progress as it goes. The Update methods each rewrite
 * one group of columns for the row matching the record's Id, and Delete removes rows one record at
 * a time.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using LorroZo.Database;
using LorroZo.Models;
using LorroZo.Core.Geo.Geometry;

internal sealed class ImageRepository : RepositoryBase
{
    /// <summary>
    /// Holds the dictionary passed to the most recent LoadAll call.
    /// </summary>
    private Dictionary<Type, List<NamedRecord>> _newCache;

    public ImageRepository(SQLiteDatabase db)
        : base(db)
    {
    }

    public override long Insert(NamedRecord obj)
    {
        var t = obj as BackgroundImage;
        // Numbers use the invariant culture so the decimal separator is a period in any locale;
        // Tiled is stored as 1 or 0, which Load reads back by comparing with 1.
        var parms = new Dictionary<string, string>
        {
            ["name"] = TextEscaper.Sanitize(t.Name),
            ["originalFileName"] = TextEscaper.Sanitize(t.OriginalFilename),
            ["lat1"] = t.Extent.MinLatitude.ToString(CultureInfo.InvariantCulture),
            ["lat2"] = t.Extent.MaxLatitude.ToString(CultureInfo.InvariantCulture),
            ["long1"] = t.Extent.MinLongitude.ToString(CultureInfo.InvariantCulture),
            ["long2"] = t.Extent.MaxLongitude.ToString(CultureInfo.InvariantCulture),
            ["tiled"] = t.Tiled ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture)
        };

        Database.Insert("background_images", parms);

        // The new row's id, which is returned to the caller and also names the folder for the
        // copied file.
        var dbid = Database.LastInsertedID("background_images");

        if (!t.Tiled)
            try
            {
                // For id 7 and an original file chart.png this gives folder "007" under the
                // workspace directory and a stored path of "007\chart.png".
                var id = "00" + dbid.ToString(CultureInfo.InvariantCulture);
                System.IO.Directory.CreateDirectory(WorkspaceManager.Instance.CurrentWorkspaceDirectory + @"\" + id);
                var newfile = id + @"\" + Path.GetFileName(t.OriginalFilename);
                File.Copy(t.OriginalFilename, WorkspaceManager.Instance.CurrentWorkspaceDirectory + @"\" + newfile);
                var d2 = new Dictionary<string, string>
                {
                    ["originalFileName"] = TextEscaper.Sanitize(newfile),
                };
                Database.Update("background_images", d2, string.Format("id = {0}", dbid.ToString(CultureInfo.InvariantCulture)));
            }
            catch (Exception ex)
            {
                // A failed copy or update is reported and swallowed, so the row keeps the original
                // full path and the new id is still returned.
                ExceptionReporter.ReportException(ex);
            }

        return dbid;
    }

    public override List<NamedRecord> LoadAll(Dictionary<Type, List<NamedRecord>> previouslyLoaded)
    {
        _newCache = previouslyLoaded;
        var progressMessage = "Loading export images..";
        if (ProgressChanged != null)
            ProgressChanged(this, new ProgressChangedEventArgs(0, progressMessage));
        var l = new List<NamedRecord>();
        var a = Database.GetDataTable("SELECT id FROM background_images");

        var i = 0;
        foreach (var dr in a.Rows)
        {
            // Progress is the share of rows loaded so far: after the initial 0, four rows give 25,
            // 50, 75 and 100.
            l.Add(Load((long) (dr as DataRow)[@"id"]));
            if (ProgressChanged != null)
                ProgressChanged(this,
                    new ProgressChangedEventArgs((int) ((++i * 100.0) / a.Rows.Count), progressMessage));
        }

        return l;
    }

    public override NamedRecord Load(long id)
    {
        var dt = Database.GetDataTable(string.Format("SELECT * FROM background_images where id = {0}",
            id.ToString(CultureInfo.InvariantCulture)));

        // Anything other than exactly one row, including none for an unknown id, ends the load
        // with an exception.
        if (dt.Rows.Count != 1)
            throw new Exception(string.Format(@"Error retrieving ID", dt.Rows.Count, id));

        // The casts require lat1 to long2 to come back as double and tiled as a 64-bit integer;
        // lat1 and lat2 become the minimum and maximum latitude and long1 and long2 the
        // longitudes, as Insert and UpdateExtent write them.
        var retVal = new BackgroundImage(dt.Rows[0]["name"] as string, dt.Rows[0]["originalFileName"] as string,
            new GeographicExtent
            {
                MinLatitude = (double) dt.Rows[0]["lat1"],
                MaxLatitude = (double) dt.Rows[0]["lat2"],
                MinLongitude = (double) dt.Rows[0]["long1"],
                MaxLongitude = (double) dt.Rows[0]["long2"]
            }, id
            , (long) dt.Rows[0]["tiled"] == 1);

        return retVal;
    }

    public override void Delete(IEnumerable<NamedRecord> objects)
    {
        // Issues one DELETE statement per record; no files are touched here.
        foreach (var bi in objects)
            Delete2(bi);
    }

    private void Delete2(NamedRecord bi)
    {
        Database.ExecuteNonQuery(
            string.Format("DELETE FROM background_images WHERE id = {0} ", (bi as BackgroundImage).Id), false);
    }


    public void UpdateName(BackgroundImage t)
    {
        var parms = new Dictionary<string, string>
        {
            ["name"] = TextEscaper.Sanitize(t.Name)
        };

        Database.Update("background_images", parms, string.Format("id = {0}", t.Id.ToString(CultureInfo.InvariantCulture)));
    }

    public void UpdateOriginalFilename(BackgroundImage t)
    {
        var parms = new Dictionary<string, string>
        {
            ["originalFileName"] = TextEscaper.Sanitize(t.OriginalFilename)
        };

        Database.Update("background_images", parms, string.Format("id = {0}", t.Id.ToString(CultureInfo.InvariantCulture)));
    }

    public void UpdateExtent(BackgroundImage t)
    {
        var parms = new Dictionary<string, string>
        {
            ["lat1"] = t.Extent.MinLatitude.ToString(CultureInfo.InvariantCulture),
            ["lat2"] = t.Extent.MaxLatitude.ToString(CultureInfo.InvariantCulture),
            ["long1"] = t.Extent.MinLongitude.ToString(CultureInfo.InvariantCulture),
            ["long2"] = t.Extent.MaxLongitude.ToString(CultureInfo.InvariantCulture)
        };

        Database.Update("background_images", parms, string.Format("id = {0}", t.Id.ToString(CultureInfo.InvariantCulture)));
    }
}
