/*
 * Wraps one design item offered as a pairing choice, tracking whether some device has it chosen
 * and exposing a localized group label derived from that flag, so WPF views can sort and group
 * candidates by paired state.
 */
namespace GarlaLio.Options.SiteDesigner.UI.DevicePairing
{
    #region Using Directives

    using Properties;
    using System.ComponentModel;

    using GarlaLio.Options.SiteDesigner.Api;

    #endregion Using Directives

    [Localizable(false)]
    public class CandidateDevice : INotifyPropertyChanged
    {
        private bool isSelected;

        public CandidateDevice(SdItem designDevice)
        {
            this.Device = designDevice;
        }

        #region Event Handling

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Event Handling

        public SdItem Device { get; }

        public bool IsSelected
        {
            get => this.isSelected;
            set
            {
                this.isSelected = value;
                // Group is computed from IsSelected, so it is announced too; otherwise bindings
                // and grouping on Group would keep the old label. Both events fire even when the
                // value is unchanged.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Group"));
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }

        public string Name => this.Device?.Name;

        public string Group
        {
            get
            {
                if (!this.IsSelected)
                {
                    return Resources.SiteDesignerDeviceGroupNotPaired;
                }

                return Resources.SiteDesignerDeviceGroupPaired;
            }
        }

        public override string ToString()
        {
            // With a null Device, both null parts concatenate as empty strings, giving just " - ".
            return this.Device?.Name + " - " + this.Device?.ProductVariantName;
        }
    }
}
