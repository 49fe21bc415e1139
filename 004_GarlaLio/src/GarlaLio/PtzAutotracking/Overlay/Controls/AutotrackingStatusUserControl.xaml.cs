/*
 * WPF user control that shows autotracking status by binding its markup to a single
 * AutotrackingStatusVM instance.
 */
using System.Windows.Controls;

namespace GarlaLio.PtzAutotracking.Overlay.Controls
{
    /// <summary>
    /// Interaction logic for AutotrackingStatusUserControl.xaml
    /// </summary>
    internal partial class AutotrackingStatusUserControl : UserControl
    {
        private AutotrackingStatusVM vm;

        public AutotrackingStatusUserControl()
        {
            InitializeComponent();
            // Reading VM here creates the model, so later changes made through VM reach the same
            // object that the bindings observe.
            DataContext = VM;
        }

        public AutotrackingStatusVM VM
        {
            get
            {
                if (vm == null)
                {
                    vm = new AutotrackingStatusVM();
                }
                return vm;
            }
        }
    }
}
