using System;
using ProximityToolkit;
using ProximityToolkit.Presence;
using System.Windows.Forms;

namespace ProximityServer.Calibration
{
	public delegate void CalibrationUpdatedHandler(Vector3[] corners);

	/// <summary>
	/// Defines a wizard that can be used to calibrate a plane.
	/// </summary>
	public interface IDisplayCalibrationWizard
	{
		/// <summary>
		/// Raised when the calibration wizard has finished. 
		/// </summary>
		event EventHandler Finished;
		/// <summary>
		/// Raised with the four computed corners each time a calibration succeeds, before the
		/// wizard finishes.
		/// </summary>
		event CalibrationUpdatedHandler CalibrationUpdated;

		/// <summary>
		/// The corners of the calibrated plane.  Element 0 is the upper-left corner of
		/// the plane, and the following corners are obtained in counter-clockwise 
		/// direction from there.
		/// </summary>
		Vector3[] Corners { get; }

		/// <summary>
		/// Sets the display that will be calibrated by this wizard.
		/// </summary>
		DisplayPlane Display { set; }

		/// <summary>
		/// Gets the result of running the calibration wizard.  If the form was canceled
		/// then this is DialogResult.Cancel otherwise it is DialogResult.OK; 
		/// </summary>
		DialogResult DialogResult { get; }

		/// <summary>
		/// Shows the form and begins the calibration process.
		/// </summary>
		void Show();

		/// <summary>
		/// Explicitly disposes of a form when the IDisplayCalibrationWizard object is
		/// disposed.
		/// </summary>
		void Dispose();
	}
}
