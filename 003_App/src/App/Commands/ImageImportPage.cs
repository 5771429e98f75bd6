/*
 * Lets the user pick image files and turns each into a photo asset in the waypoint's shared asset
 * collection. CreateNewAsset opens a multi-select dialog, then loads, time-stamps, adds and
 * selects each file in turn. An exception stops the loop, but images added before it stay, and the
 * exception goes to the reporter.
 */
using Microsoft.Win32;
using System;
using System.Windows.Media.Imaging;
using LorroZo.Models;
using Views;

namespace App.Commands
{
    public sealed class ImageImportPage : WaypointAssetViewModel
    {
        private long contentId;

        public ImageImportPage(Waypoint info, NotifyingCollection<AssetBase> assets) : base(info, assets)
        {
            contentId = info.Id;
        }

        public string TabHeaderImageSource
        {
            get => "pack://application:,,,/Resources/Icons/b1946ac92492d2347c6235b4d2611184_image-sharp_34011-34011-removebg-preview-sm.png";
        }

        public string TabHeaderText
        {
            get => "Images";
        }

        protected override void CreateNewAsset()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    foreach(var fileName in openFileDialog.FileNames)
                    {
                        BitmapImage bmi = new BitmapImage();
                        bmi.BeginInit();
                        // OnLoad reads the whole file during EndInit, so the file is not held open
                        // afterwards, and an unreadable file throws here inside the try.
                        bmi.CacheOption = BitmapCacheOption.OnLoad;
                        bmi.UriSource = new Uri(fileName);
                        bmi.EndInit();
                    
                        var vm = new PhotoItem(bmi);
                        vm.Time = System.DateTime.Now;
                        assets.Add(vm);
                        // Selection follows each added image, so after the loop the last file
                        // chosen is selected.
                        SelectedAsset = vm;
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionReporter.ReportException(ex);
                }
            }
        }
    }
}
