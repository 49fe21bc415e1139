/*
 * A themed WPF view item that shows an error message in place of its normal content.
 */
using System.Windows.Controls;
using VideoOS.Platform.Client;
namespace GarlaLio.MicrophoneView
{
	public partial class ErrorMessageViewItemWpfUserControl : ViewItemWpfUserControl
	{
		public ErrorMessageViewItemWpfUserControl()
		{
			InitializeComponent();
			VideoOS.Platform.ClientControl.Instance.RegisterUIControlForAutoTheming(this);
		}
		public ErrorMessageViewItemWpfUserControl(string errorMessage) : this()
		{
			// Null or empty input keeps the text defined in the XAML.
			if (!string.IsNullOrEmpty(errorMessage))
			{
				ErrorText.Text = errorMessage;
			}
		}
	}
}
