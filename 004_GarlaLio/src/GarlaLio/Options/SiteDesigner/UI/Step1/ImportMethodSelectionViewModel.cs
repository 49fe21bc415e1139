/*
 * Step-one view model offering two import sources: an access code typed by the user, or a local
 * design file read into shared wizard data. Each source clears the other. Typing a code empties
 * the file name and content, and opening a file resets the code. IsValid checks the code format
 * when a code is entered and otherwise requires file content, and IsValidChanged tells the wizard
 * to re-read it. SharedData must be set before either input changes.
 */
namespace GarlaLio.Options.SiteDesigner.UI.Step1
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Text.RegularExpressions;
    using Telvonex.OptimizerCommon.Util;
    using GarlaLio.Options.SiteDesigner.Api;
    using Microsoft.Win32;

    #endregion Using Directives

    internal class ImportMethodSelectionViewModel : INotifyPropertyChanged
    {
        [Localizable(false)]
        private const string RegexPattern = "^[\\d|A-Z]{4}-[\\d|A-Z]{4}-[\\d|A-Z]{4}$";

        private string accessCodeInput;
        private string fileNameTextBoxInput;

        #region Event Handling

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler IsValidChanged;

        #endregion Event Handling

        public static string DocumentationUrl => OptimizerUserGuide.GetOnlineGuideUrl();

        /// <summary>
        /// A non-empty code decides on its own: "AB12-CD34-EF56" is valid, while "ab12-cd34-ef56"
        /// is not. An empty code falls back to whether file content was loaded.
        /// </summary>
        public bool IsValid =>
            !string.IsNullOrEmpty(this.AccessCodeInput)
            ? Regex.Match(accessCodeInput, RegexPattern).Success
            : !string.IsNullOrEmpty(this.SharedData.SiteDesignerFileContent);

        public string AccessCodeInput
        {
            get => this.accessCodeInput ?? string.Empty;
            set
            {
                if (value != null)
                {
                    this.accessCodeInput = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AccessCodeInput"));
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsValid"));

                    // Clearing the file import means a typed code replaces any loaded file.
                    this.ClearImport();

                    // The shared access code holds the input only while it matches the pattern;
                    // otherwise it is empty.
                    this.SharedData.AccessCode = this.IsValid ? this.accessCodeInput : string.Empty;
                    this.IsValidChanged(this, EventArgs.Empty);
                }
            }
        }

        public string FileNameTextBoxInput
        {
            get => this.fileNameTextBoxInput ?? string.Empty;
            set
            {
                if (value != null)
                {
                    this.fileNameTextBoxInput = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FileNameTextBoxInput"));
                }
            }
        }

        public SdRoot SiteDesign { get; set; }

        public SiteDesignImportWizardData SharedData { get; set; }

        public void OpenLocalDesignFile()
        {
            var fileDialog = new OpenFileDialog
            {
                InitialDirectory = "c:\\",
                Filter = "Contoso Site Designer project settings (*.asds)|*.asds",
                FilterIndex = 1,
                RestoreDirectory = true
            };

            if (fileDialog.ShowDialog() == true)
            {
                this.ClearImport();
                // Resetting the code also runs ClearImport and raises IsValidChanged while the
                // content is still empty. For this reason the file name is assigned after it and
                // the event is raised again once the file is read.
                this.AccessCodeInput = string.Empty;
                this.FileNameTextBoxInput = fileDialog.SafeFileName;

                // The whole file is read as text into the shared data.
                using (var streamReader = new StreamReader(fileDialog.OpenFile()))
                {
                    this.SharedData.SiteDesignerFileContent = streamReader.ReadToEnd();
                }

                this.IsValidChanged(this, EventArgs.Empty);
            }
        }

        private void ClearImport()
        {
            this.SharedData.SiteDesign = null;
            this.FileNameTextBoxInput = string.Empty;
            this.SharedData.SiteDesignerFileContent = string.Empty;
        }
    }
}
