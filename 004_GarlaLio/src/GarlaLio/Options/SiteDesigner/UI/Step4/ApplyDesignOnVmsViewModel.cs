/*
 * Step-four view model holding the design data being applied (devices, maps, schedules and
 * pairings) and the progress state shown meanwhile. Changing IsLoading sets a green done image.
 * UnlockStep5 marks the step valid and raises IsValidChanged so the wizard can move on.
 */
namespace GarlaLio.Options.SiteDesigner.UI.Step4
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Media;

    using Telvonex.OptimizerCommon.UI.Util;
    using Telvonex.OptimizerCommon.UI.Wpf;

    using GarlaLio.Options.SiteDesigner.Api;

    #endregion Using Directives

    internal class ApplyDesignOnVmsViewModel : INotifyPropertyChanged
    {
        private ImageSource resultImage;
        private bool isLoading;
        private string progressHeaderLabelText;

        #region Event Handling

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler IsValidChanged;

        #endregion Event Handling

        public ImageSource ResultImage
        {
            get => this.resultImage;
            set
            {
                if (value != this.resultImage)
                {
                    this.resultImage = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ResultImage"));
                }
            }
        }

        public IEnumerable<SdItem> DesignDevices { get; set; }

        public List<SdMap> Maps { get; set; }

        public List<SdSchedule> Schedules { get; set; }

        public List<PairedDevice> PairedDevices { get; set; }

        public bool IsLoading
        {
            get => this.isLoading;
            set
            {
                if (value != this.IsLoading)
                {
                    this.isLoading = value;
                    // Every change of IsLoading, to true or to false, assigns the same green done
                    // image.
                    this.ResultImage = ImageHelper.ToBitmapImage(Properties.Resources.Done_64x64.Colorize(BrandColors.Green));
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsLoading"));
                }
            }
        }

        public string ProgressHeaderLabelText
        {
            get => this.progressHeaderLabelText ?? string.Empty;

            set
            {
                if (value != null)
                {
                    this.progressHeaderLabelText = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProgressHeaderLabelText"));
                }
            }
        }

        /// <summary>
        /// Set only by UnlockStep5 and never reset in this class.
        /// </summary>
        public bool IsValid { get; private set; }

        public void UnlockStep5()
        {
            this.IsValid = true;
            // Invoked without a null check, so a handler must be attached before this is called.
            this.IsValidChanged(this, EventArgs.Empty);
        }
    }
}
