/*
 * Pairs a horizontal and a vertical WinForms DockStyle.
 */
namespace GarlaLio.PtzAutotracking.Overlay
{
    using System.Windows.Forms;

    public class DockingData
    {
        public DockStyle Horizontal { get; set; }

        public DockStyle Vertical { get; set; }
    }
}
