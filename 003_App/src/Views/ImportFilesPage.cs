/*
 * Wizard page that, when finished, replaces the shared context's selected files with the list from
 * its import view model and then calls csh.
 */
namespace Views {
    
    
    public sealed class ImportFilesPage : DialogBase {
        
        public ImportFilesPage(DialogOptions context) : 
                base(context) {
            this.cux = context;
            this.ShowPreviousButton = false;
        }

        protected override void OnFinish()
        {
            string[] strArray = this.cux.ImportAssetsVM.hwi();
            // A null or empty list leaves the earlier selection in place and skips csh.
            if ((strArray != null) 
                        && (strArray.Length > 0))
            {
                this.cux.SelectedFiles.Clear();
                this.cux.SelectedFiles.AddRange(strArray);
                this.cux.csh();
            }
        }
    }
}
