// Stand-in for the outside PhotometryExport library: exports the LDC files of articles as they
// are stored (conversion to other formats and rotation are not rebuilt), behind a plain WinForms
// folder dialog.

using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Dial.Data.OleDatabases;
using Structure;
using File = Structure.File;

namespace PhotometryExport
{
    public enum PhotometryType
    {
        Original
    }

    /// <summary>
    /// A FolderBrowserDialog behind the members of the export dialog; the texts of its other
    /// controls are kept but not shown.
    /// </summary>
    public class PhotometricFolderBrowser
    {
        public bool AllowFolderCreation { get; set; }
        public string CancelText { get; set; }
        public string ExportFormatText { get; set; }
        public string NoConvTex { get; set; }
        public string OKText { get; set; }
        public string TitleText { get; set; }
        public string InitialFolder { get; set; }
        public string FolderPath { get; private set; }
        public PhotometryType PhotometryType { get; set; }
        public bool RotateBy90 { get; set; }

        public DialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = TitleText, ShowNewFolderButton = AllowFolderCreation, SelectedPath = InitialFolder })
            {
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                    FolderPath = dialog.SelectedPath;
                return result;
            }
        }
    }

    public class PhotometryExporter
    {
        private readonly DBA _catalogue;

        public PhotometryExporter(string catalogue)
        {
            _catalogue = new DBA(catalogue);
        }

        /// <summary>
        /// Writes the LDC file of each light emitting surface of the articles into the folder.
        /// </summary>
        /// <returns>How many files were written</returns>
        public int ExportPhotometries(List<int> articleNodeIds, int languageId, string folder, string manufacturer, PhotometryType type, bool rotateBy90)
        {
            int written = 0;
            foreach (int articleNodeId in articleNodeIds)
            {
                Article article = _catalogue.GetLuminaireUsingFileCache(articleNodeId, languageId);
                if (article == null) continue;

                foreach (LEO leo in article.LEOList)
                {
                    File ldc = leo.LightEmittingSurface.LDC;
                    if (ldc == null) continue;

                    Helper.Bytes2File(ldc.BinaryContent, Path.Combine(folder, ldc.FileName));
                    written++;
                }
            }
            return written;
        }
    }
}
