/*
 * Event arguments carrying integer roll and pitch calibration values.
 */
using System;

namespace PelreTro.Client.Forms
{
	class CalibrationArgs : EventArgs
	{
		public CalibrationArgs()
		{

		}

		public int Roll { get; set; }

		public int Pitch { get; set; }
	}
}
