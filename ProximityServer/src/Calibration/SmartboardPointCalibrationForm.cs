using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using ProximityToolkit;
using ProximityToolkit.Presence;

namespace ProximityServer.Calibration
{
	public partial class SmartboardPointCalibrationForm : Form, IDisplayCalibrationWizard
	{
		public class CalibrationCoordinate
		{
			public Vector3 World = new Vector3();
			public Point Screen = new Point();
			public Vector3 Reference = new Vector3();

			public CalibrationCoordinate(Vector3 world, Point screen, Vector3 reference)
			{
				this.World = world;
				this.Screen = screen;
				this.Reference = reference;
			}
		}

		private DisplayPlane display;
		private IPointer pointer;
		private PresenceBase presence;

		private Vector3[] corners = new Vector3[4];
		private List<CalibrationCoordinate> coords = new List<CalibrationCoordinate>();
		public event EventHandler Finished;
		public event CalibrationUpdatedHandler CalibrationUpdated;

		/// <summary>
		/// Initializes a new instance of the SmartboardPointCalibrationForm class.
		/// </summary>
		public SmartboardPointCalibrationForm()
		{
			InitializeComponent();

			//Disable running till at least a display has been selected
			btnNext1.Enabled = false;
		}

		/// <summary>
		/// Initializes a new instance of the SmartboardPointCalibrationForm class.
		/// </summary>
		/// <param name="pointer">The pointer that will be used to provide input during 
		/// this calibration wizard.</param>
		public SmartboardPointCalibrationForm(IPointer pointer)
		{
			InitializeComponent();

			this.pointer = pointer;
			this.presence = PresenceProperty.GetPresenceRoot((IPresenceNode)pointer);
		}

		/// <summary>
		/// Finishes the wizard and raises the Finished event.
		/// </summary>
		private void Finish()
		{
			this.DialogResult = DialogResult.OK;
			Hide();

			if (Finished != null)
				Finished(this, new EventArgs());
		}

		/// <summary>
		/// Ends the wizard without updating the calibration.  Raises the Finished event.
		/// </summary>
		private void CancelOut()
		{
			this.DialogResult = DialogResult.Cancel;
			Hide();

			if (Finished != null)
				Finished(this, new EventArgs());
		}

		/// <summary>
		/// Clears any points that are given in the wizard.
		/// </summary>
		private void ClearPoints()
		{
			lock (coords)
				coords.Clear();

			Invalidate();
		}

		/// <summary>
		/// Computes the calibration using the point data provided to the wizard.
		/// </summary>
		/// <returns>True if the calibration was successful and raised the 
		/// CalibrationUpdated event, otherwise a message is posted to the user with
		/// the reason why it could not be done.</returns>
		private bool ComputeCalibration()
		{
			int count = 0;
			Vector3 normAv = new Vector3(), xAxAv = new Vector3(), yAxAv = new Vector3(), oriAv = new Vector3();
			double focalLength = 0;

			// Each run of three consecutive touches is one sample, so N touches give at most N - 2
			// samples and fewer than three give none.
			for (int i = 0; i < coords.Count - 2; i++)
			{
				// Pairs less than 10 pixels apart in X or in Y are skipped because GetXAxis
				// divides by those screen differences, and near-zero values make its result blow
				// up.
				if (Math.Abs(coords[i].Screen.X - coords[i + 1].Screen.X) < 10 ||
					Math.Abs(coords[i].Screen.Y - coords[i + 1].Screen.Y) < 10)
				{
					continue;
				}

				Vector3 vL = coords[i].World - coords[i + 1].World;
				vL.Normalize();
				Vector3 vR = coords[i + 2].World - coords[i + 1].World;
				vR.Normalize();
				Vector3 normal1 = vL.CrossProduct(vR);

				// The two world edges are unit length, so the cross product magnitude is the sine
				// of the angle between them. Below 0.25 (about 14.5 degrees) the three points are
				// too close to a line to give a usable normal.
				if (!(normal1.Magnitude < 0.25))
				{
					CalibrationCoordinate[] tr = new CalibrationCoordinate[3]
					{
						coords[i],
						coords[i + 1],
						coords[i + 2]
					};

					// World units per pixel, as the terms below use it, from one pair: 0.5 world
					// units apart over 100 pixels on screen gives 0.005.
					double fL = (coords[i].World - coords[i + 1].World).Magnitude /
						(Math.Sqrt(Math.Pow(coords[i + 1].Screen.X - coords[i].Screen.X, 2) +
						Math.Pow(coords[i + 1].Screen.Y - coords[i].Screen.Y, 2)));
					Vector3 normal2 = GetNormal(tr);
					Vector3 xAxi = GetXAxis(tr);
					Vector3 yAxi = normal2.CrossProduct(xAxi);
					// Steps back from the first touch along both axes by its screen offset to
					// estimate where screen pixel (0, 0) sits in world space.
					Vector3 ori = coords[i].World - fL * coords[i].Screen.X * xAxi -
						fL * coords[i].Screen.Y * yAxi;

					normAv += normal2;
					xAxAv += xAxi;
					yAxAv += yAxi;
					oriAv += ori;
					focalLength += fL;
					
					count++;
				}
			}

			if (count > 0)
			{
				// Each sample is summed and then divided by the count, so every accepted triple
				// has equal weight. The axes are re-normalized because an average of unit vectors
				// is shorter than one.
				normAv /= count;
				normAv.Normalize();
				xAxAv /= count;
				xAxAv.Normalize();
				oriAv /= count;
				focalLength /= count;

				// The y axis is rebuilt from the averaged normal and x axis rather than taken from
				// yAxAv, which keeps it at right angles to both.
				yAxAv = normAv.CrossProduct(xAxAv);
				yAxAv.Normalize();

				// The corners come from the client size at compute time, so the form must still be
				// at the size used while the points were taken.
				corners[0] = oriAv;
				corners[1] = oriAv + xAxAv * focalLength * ClientRectangle.Width;
				corners[2] = oriAv + yAxAv * focalLength * ClientRectangle.Height;
				corners[3] = oriAv + xAxAv * focalLength * ClientRectangle.Width +
					yAxAv * focalLength * ClientRectangle.Height;


				if (CalibrationUpdated != null)
					CalibrationUpdated(corners);
			}

			// False here means no triple passed both filters, and the corners and listeners have
			// not been touched.
			return (count > 0);
		}

		/// <summary>
		/// Retrieves the normal vector of calibiration coordinates.
		/// </summary>
		/// <param name="coords">The coordinates.</param>
		/// <returns>The normal vector given the coords representing a rectangle.</returns>
		private Vector3 GetNormal(CalibrationCoordinate[] coords)
		{
			Vector3 vL = coords[0].World - coords[1].World;
			vL.Normalize();
			Vector3 vR = coords[2].World - coords[1].World;
			vR.Normalize();
			Vector3 normal = vL.CrossProduct(vR);
			// The reference point lies opposite the pointer direction, so this vector points back
			// toward the user. The normal is flipped whenever it makes less than 90 degrees with
			// that vector, so it always faces away from the pointer.
			Vector3 toref = coords[0].Reference - coords[0].World;
			if (normal.AnglePS(toref).Radians < Math.PI / 2.0)
				normal *= -1;

			normal.Normalize();

			return normal;
		}

		/// <summary>
		/// Retrieves the x axis the calibration coordinates.
		/// </summary>
		/// <param name="coords">The coordinates.</param>
		/// <returns>The x-axis of the plane calculated given the coordinates.</returns>
		private Vector3 GetXAxis(CalibrationCoordinate[] coords)
		{
			// Screen edges are taken from the middle point, matching the world edges below, so one
			// solution can be applied to both.
			PointF pt1 = new PointF(coords[0].Screen.X - coords[1].Screen.X, coords[0].Screen.Y -
				coords[1].Screen.Y);
			PointF pt2 = new PointF(coords[2].Screen.X - coords[1].Screen.X, coords[2].Screen.Y -
				coords[1].Screen.Y);

			float k, p;

			// Solves k*pt1 + p*pt2 = (1, 0), the screen x direction written as a mix of the two
			// edges. The same mix of the world edges gives the world x axis. Infinite if pt1.Y is
			// zero or the edges are parallel on screen.
			float denom = (1 / (pt2.X + (-1 * pt1.X / pt1.Y * pt2.Y)));
			p = denom;
			k = (1 - pt2.X * denom) / pt1.X;
			Vector3 worldV1 = coords[0].World - coords[1].World;
			Vector3 worldV2 = coords[2].World - coords[1].World;
			Vector3 xAxi = k * worldV1 + p * worldV2;
			xAxi.Normalize();

			return xAxi;
		}

		#region Event Handlers
		/// <summary>
		/// Called when the user presses the "Next" button on the second panel.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void pnlStep2_Click(object sender, EventArgs e)
		{
			pnlStep2.Visible = false;
			this.FormBorderStyle = FormBorderStyle.None;
			pnlStep3.Visible = true;
		}

		/// <summary>
		/// Called when the user presses the cancel button on the first panel.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void btnCancel2_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Hide();

			if (Finished != null)
				Finished(this, new EventArgs());
		}

		/// <summary>
		/// Called when the user presses the "Next" button at the bottom of the first 
		/// panel.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void btnNext2_Click(object sender, EventArgs e)
		{
			pnlStep1.Visible = false;

			if (display != null && display.DisplayScreen != null)
			{
				Screen displayScreen = display.DisplayScreen;
				// Centers the form on the chosen display before it is maximized so that maximizing
				// happens on that screen.
				Location = new Point(displayScreen.Bounds.Left +
					(displayScreen.Bounds.Width - Width) / 2, displayScreen.Bounds.Top +
					(displayScreen.Bounds.Height - Height) / 2);
				WindowState = FormWindowState.Maximized;
				this.FormBorderStyle = FormBorderStyle.None;
				pnlStep3.Visible = true;
			}
			else
			{
				// No display screen is known, so the user sizes the window over the area to
				// calibrate by hand.
				this.FormBorderStyle = FormBorderStyle.Sizable;
				pnlStep2.Visible = true;
			}
		}

		/// <summary>
		/// Called when the mouse enters the calibrating panel.  This allows the user to
		/// flip through different corners of the window to make sure that they are not
		/// getting in the way of the smartboard.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void pnlStep3_MouseEnter(object sender, EventArgs e)
		{
			// Moves the panel to the opposite corner whenever the pointer enters it, so it never
			// covers a spot the user wants to touch.
			if (pnlStep3.Anchor.Equals((AnchorStyles.Bottom | AnchorStyles.Right)))
			{
				pnlStep3.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
				pnlStep3.Top = 20;
				pnlStep3.Left = 20;
			}
			else
			{
				pnlStep3.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
				pnlStep3.Top = Height - pnlStep3.Height - 20;
				pnlStep3.Left = Width - pnlStep3.Width - 20;
			}
		}

		/// <summary>
		/// Handles the KeyDown event of the DisplayPlanePointCalibrationForm control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs"/> instance
		/// containing the event data.</param>
		private void DisplayPlanePointCalibrationForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (pnlStep3.Visible)
			{
				if (e.KeyCode == Keys.Space)
				{
					e.Handled = true;
					e.SuppressKeyPress = true;

					// At least three points are needed for a single triple in ComputeCalibration.
					if (coords.Count < 3)
					{
						MessageBox.Show("You must specify at least 3 points to complete calibration!", "More Points Needed", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					}
					else
					{
						pnlStep3.Visible = false;
						// TopMost is dropped so the message box can show above the form. It is
						// restored if the user has to try again.
						this.TopMost = false;
						if (!ComputeCalibration())
						{
							MessageBox.Show("The points provided could not be used to calibrate the display.  Please try again with a larger variety of positions.", "Different Points Needed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							pnlStep3.Visible = true;
							this.TopMost = true;
						}
						else
						{
							Finish();
						}
					}
				}
				else if (e.KeyCode == Keys.Escape)
				{
					e.Handled = true;
					e.SuppressKeyPress = true;

					CancelOut();
				}
				else if (e.KeyCode == Keys.C)
				{
					e.Handled = true;
					e.SuppressKeyPress = true;

					ClearPoints();
				}
			}
		}

		/// <summary>
		/// Handles the Paint event of the DisplayPlanePointCalibrationForm control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.PaintEventArgs"/> instance
		/// containing the event data.</param>
		private void DisplayPlanePointCalibrationForm_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			lock (coords)
			{
				for (int i = 0; i < coords.Count - 1; i++)
				{
					g.DrawLine(SystemPens.ControlDark, coords[i].Screen, coords[i + 1].Screen);
				}

				foreach (CalibrationCoordinate coord in coords)
				{
					g.DrawEllipse(Pens.Red, new Rectangle(coord.Screen.X - 15, coord.Screen.Y - 15, 30, 30));
					g.FillEllipse(Brushes.Red, new Rectangle(coord.Screen.X - 7, coord.Screen.Y - 7, 14, 14));
					g.DrawString("(" + coord.Screen.X + ", " + coord.Screen.Y + ")", this.Font, Brushes.Red, new PointF(coord.Screen.X + 15, coord.Screen.Y + 15));
					g.DrawString("(" + coord.World.X.ToString("N1") + ", " + coord.World.Y.ToString("N1") + ", " + coord.World.Z.ToString("N1") + ")", this.Font, SystemBrushes.ControlDarkDark, new PointF(coord.Screen.X + 15, coord.Screen.Y + 30));
				}
			}
		}

		/// <summary>
		/// Handles the MouseDown event of the DisplayPlanePointCalibrationForm control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance
		/// containing the event data.</param>
		private void DisplayPlanePointCalibrationForm_MouseDown(object sender, MouseEventArgs e)
		{
			// A touch is only recorded while step 3 shows and the tracker sees the pointer.
			// Because the check is <= 30, up to 31 points are kept.
			if (pnlStep3.Visible && pointer.IsVisible && coords.Count <= 30)
			{
				Vector3 worldPoint = pointer.Location;
				// One unit back along the pointer direction, which GetNormal uses to orient the
				// normal.
				Vector3 refPoint = worldPoint + -1 * pointer.Direction;

				CalibrationCoordinate coordinate = new CalibrationCoordinate(worldPoint, e.Location, refPoint);
				lock (coords)
					coords.Add(coordinate);

				Invalidate();
			}
		}

		/// <summary>
		/// Completes the wizard.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void btnFinish_Click(object sender, EventArgs e)
		{
			Finish();
		}

		/// <summary>
		/// Handles the FormClosing event of the SmartboardPointCalibrationForm control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"/> 
		/// instance containing the event data.</param>
		private void SmartboardPointCalibrationForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The close is cancelled and the form is only hidden, so the owner can still read
			// DialogResult and Corners after Finished is raised.
			e.Cancel = true;
			this.DialogResult = DialogResult.Cancel;
			Hide();

			if (Finished != null)
				Finished(this, new EventArgs());
		}
		#endregion

		#region IDisplayCalibrationWizard Members

		/// <summary>
		/// The corners of the calibrated plane.
		/// </summary>
		public Vector3[] Corners
		{
			// Returns the live array, which ComputeCalibration overwrites in place on every
			// success.
			get { return corners; }
		}

		/// <summary>
		/// Sets the display that will be calibrated by this wizard.
		/// </summary>
		public DisplayPlane Display
		{
			set { display = value; }
		}

		/// <summary>
		/// Gets the result of running the calibration wizard.  If the form was canceled
		/// then this is DialogResult.Cancel otherwise it is DialogResult.OK;
		/// </summary>
		/// <value></value>
		DialogResult IDisplayCalibrationWizard.DialogResult
		{
			get { return this.DialogResult; }
		}

		/// <summary>
		/// Shows the form and begins the calibration process.
		/// </summary>
		void IDisplayCalibrationWizard.Show() { this.Show(); }

		#endregion
	}
}
