using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using BruTile;
using BruTile.Wmts;

namespace Views
{
    /// <summary>
    /// A WMTS server to add: its name and capabilities URL. OK reads the server's layers, and the
    /// dialog closes only once they were read.
    /// </summary>
    public sealed class AddWmtsServerData : ViewModelBase
    {
        public string FriendlyName { get; set; }

        public string URL { get; set; }

        /// <summary>The server's layers; null until they were read.</summary>
        public List<ITileSource> TileSources { get; private set; }

        protected override bool CanApplyChanges() => !string.IsNullOrEmpty(URL);

        protected override void ApplyChanges()
        {
            try
            {
                using (var client = new HttpClient())
                using (var stream = client.GetStreamAsync(URL).Result)
                {
                    TileSources = WmtsParser.Parse(stream).ToList();
                }
            }
            catch (Exception exc)
            {
                ExceptionReporter.ReportException(exc);
                return;
            }
            base.ApplyChanges();
        }
    }
}
