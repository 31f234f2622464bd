/*
 * A wizard form that locates a display in 3D space. It pairs screen points the user clicks with
 * world positions read from a tracked pointer. Panel 1 sets the timer options. Panel 2 lets the
 * window be sized by hand when no target screen is known. Panel 3 collects clicks into coords.
 * Panel 4 walks selcoord through those points and records the pointer for each one. After the last
 * point, ComputeCalibration fits a plane, fills Corners and raises CalibrationUpdated. Finished
 * fires when the wizard finishes, cancels or closes. Only the IPointer constructor sets the
 * pointer that the capture steps read.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ProximityToolkit;
using ProximityToolkit.Presence;

namespace ProximityServer.Calibration {
	public class DisplayPointCalibrationForm:Form, IDisplayCalibrationWizard {
		public event EventHandler Finished;
		/// <summary>
		/// Handlers receive the corners field itself, the same array that Corners returns.
		/// </summary>
		public event CalibrationUpdatedHandler CalibrationUpdated;
		
		/// <summary>
		/// Screen is set when the point is clicked in step 3. World and Reference keep their
		/// constructed values until NextCoordinate fills them in step 4.
		/// </summary>
		public class CalibrationCoordinate {
			public Vector3 World = new Vector3();
			public Point Screen = new Point();
			public Vector3 Reference = new Vector3();
			
			public CalibrationCoordinate(Vector3 world, Point screen, Vector3 reference) {
				this.World = world;
				this.Screen = screen;
				this.Reference = reference;
			}
		}
		
		/// <summary>
		/// Four world-space corners, in the order ComputeCalibration assigns them. They change only
		/// when a calibration succeeds.
		/// </summary>
		private Vector3[] corners = new Vector3[4];
		/// <summary>
		/// Returns the live array, so a later calibration changes what earlier callers hold.
		/// </summary>
		public Vector3[] Corners {
			get {
				return this.corners;
			}
		}
		
		private List<CalibrationCoordinate> coords = new List<CalibrationCoordinate>();
		
		/// <summary>
		/// The point currently waiting for capture in step 4. It is null before the first
		/// NextCoordinate call and after the last point.
		/// </summary>
		private CalibrationCoordinate selcoord = null;
		private ProximityToolkit.Presence.DisplayPlane display = null;
		public ProximityToolkit.Presence.DisplayPlane Display {
			set {
				this.display = value;
			}
		}
		
		/// <summary>
		/// Seconds left before tmrNext captures the current point.
		/// </summary>
		private int countdown = 0;
		
		private IPointer pointer;
		private PresenceBase presence;
		
		public DisplayPointCalibrationForm() {
			InitializeComponent();
			
			btnNext1.Enabled = false;
		}

		/// <summary>
		/// The presence root is resolved from the pointer, so the pointer must also be an
		/// IPresenceNode.
		/// </summary>
		public DisplayPointCalibrationForm(IPointer pointer) {
			InitializeComponent();
			
			this.pointer = pointer;
			// The cast throws when the pointer is not an IPresenceNode.
			this.presence = PresenceProperty.GetPresenceRoot((IPresenceNode)pointer);
		}
		
		/// <summary>
		/// The event lists are cleared so subscribers are not kept reachable through this form.
		/// </summary>
		protected override void Dispose(bool disposing) {
			Finished = null;
			CalibrationUpdated = null;
			
			if(disposing)
				if(components != null)
					components.Dispose();
			
			base.Dispose(disposing);
		}

		/// <summary>
		/// Hides rather than closes. Callers read DialogResult and Corners after Finished fires.
		/// </summary>
		private void Finish() {
			this.DialogResult = DialogResult.OK;
			Hide();
			if(Finished != null)
				Finished(this, new EventArgs());
		}
		
		/// <summary>
		/// Cancelling leaves Corners as they were and raises Finished just as Finish does.
		/// </summary>
		private void CancelOut() {
			this.DialogResult = DialogResult.Cancel;
			Hide();
			if(Finished != null)
				Finished(this, new EventArgs());
		}
	
		/// <summary>
		/// Invalidate runs after the lock is released, and Paint takes the same lock when it
		/// redraws the list.
		/// </summary>
		private void ClearPoints() {
			lock(coords) {
				coords.Clear();
			}
			Invalidate();
		}
		
		/// <summary>
		/// Needs at least three points. With fewer, the loop body never runs and the method returns
		/// false.
		/// </summary>
		private bool ComputeCalibration() {
			int count = 0;

			// These are running sums over every usable window. They are divided by count only when
			// count is positive.
			Vector3 normal = new Vector3();
			Vector3 xaxis = new Vector3();
			Vector3 yaxis = new Vector3();
			Vector3 origin = new Vector3();
			double scale = 0;
			
			// Each window of three consecutive points is tried. A window is used only when its
			// first two points are at least 10 px apart in both X and Y. That keeps GetXAxis from
			// dividing by a zero screen delta. Each usable window adds its own axes, origin and
			// scale to the running sums, which are averaged below.
			for(int i = 0 ; i < coords.Count -2 ; i++) {
				if(Math.Abs(coords[i].Screen.X - coords[i+1].Screen.X) >= 10 && Math.Abs(coords[i].Screen.Y - coords[i+1].Screen.Y) >= 10) {
					Vector3 v1 = coords[i].World - coords[i+1].World;
					v1.Normalize();
					Vector3 v2 = coords[i+2].World - coords[i+1].World;
					v2.Normalize();
					Vector3 crs = v1.CrossProduct(v2);
					// all 3 points are too colinear to use to calibrate
					if(crs.Magnitude < 0.25)
						continue;
				
					// Worked example: screen points (100,100) and (400,500) are 500 px apart. If
					// the pointer positions captured for them differ by 0.5 world units, s is
					// 0.001 units per pixel.
					CalibrationCoordinate[] c = new CalibrationCoordinate[3];
					c[0] = coords[i];
					c[1] = coords[i+1];
					c[2] = coords[i+2];
					
					// world units per pixel
					double s = (coords[i].World - coords[i+1].World).Magnitude / Math.Sqrt(Math.Pow((coords[i+1].Screen.X - coords[i].Screen.X), 2)+Math.Pow((coords[i+1].Screen.Y - coords[i].Screen.Y), 2));

					Vector3 n = GetNormal(c);
					Vector3 x = GetXAxis(c);
					// The sign of this axis follows the orientation GetNormal picks from the
					// reference point.
					Vector3 y = n.CrossProduct(x);
					// The origin is found by stepping back from this point's world position by its
					// pixel offsets times s. With s = 0.001 and screen (100,100), that is 0.1
					// units back along x and 0.1 along y.
					Vector3 o = coords[i].World - s*coords[i].Screen.X*x - s*coords[i].Screen.Y*y; // yes, we subtract here, as we want the inverse transformation...
					
					normal += n;
					xaxis += x;
					yaxis += y;
					origin += o;
					scale += s;
					
					count++;
				}
			}

			// The summed unit axes are normalized again after dividing. Origin and scale are plain
			// means.
			if(count > 0) {
				normal /= count;
				normal.Normalize();
				xaxis /= count;
				xaxis.Normalize();
				origin /= count;
				scale /= count;
				
				// The Y axis is rebuilt from the averaged normal and X axis so the three axes stay
				// perpendicular. The sum of the per-window Y axes is not used.
				yaxis = normal.CrossProduct(xaxis);
				yaxis.Normalize();
				
				// Corner order is origin, +X edge, +Y edge, then the far corner. Screen Y grows
				// downward, so the Y axis points toward the bottom edge.
				corners[0] = origin;
				// The size of the client area at the moment of computing sets the extent. With
				// width 1920 and scale 0.001, corner 1 lies 1.92 units along xaxis from the
				// origin.
				corners[1] = origin + xaxis*scale*ClientRectangle.Width;
				corners[2] = origin + yaxis*scale*ClientRectangle.Height;
				corners[3] = origin + xaxis*scale*ClientRectangle.Width + yaxis*scale*ClientRectangle.Height;
				
				if(CalibrationUpdated != null)
					CalibrationUpdated(corners);
			}
			
			// False means no window qualified. Corners and CalibrationUpdated are then left
			// untouched.
			return count > 0;
		}
		
		/// <summary>
		/// The plane normal comes from the three world points. It is flipped whenever it falls
		/// within 90 degrees of the vector toward Reference, so it always ends up pointing away
		/// from the side where Reference lies.
		/// </summary>
		private Vector3 GetNormal(CalibrationCoordinate[] c) {
			// Both edge vectors are normalized before the cross product, so the result's length
			// depends only on the angle between them.
			Vector3 v1 = c[0].World - c[1].World;
			v1.Normalize();
			Vector3 v2 = c[2].World - c[1].World;
			v2.Normalize();
			Vector3 norm = v1.CrossProduct(v2);
			Vector3 toref = c[0].Reference - c[0].World;
			if(norm.AnglePS(toref).Radians < Math.PI/2.0)
				norm *= -1;
			norm.Normalize();
			return norm;
		}

		/// <summary>
		/// Finds weights f2 and f1 so that f2*sv12 + f1*sv23 = (1, 0) in pixels. Applying the same
		/// weights to the matching world vectors gives the world direction of +1 pixel in X. This
		/// relies on sv12.X and sv12.Y being nonzero.
		/// </summary>
		private Vector3 GetXAxis(CalibrationCoordinate[] c) {
			PointF sv12 = new PointF(c[0].Screen.X - c[1].Screen.X, c[0].Screen.Y - c[1].Screen.Y);
			PointF sv23 = new PointF(c[2].Screen.X - c[1].Screen.X, c[2].Screen.Y - c[1].Screen.Y);
			
			// Worked example: with sv12 = (100,100) and sv23 = (100,-100), f1 = 1/(100+100) =
			// 0.005 and f2 = (1 - 0.5)/100 = 0.005. The weighted sum is then (1,0) in pixels.
			float f1 = 1 / ((sv23.X +  -1 * sv12.X / sv12.Y * sv23.Y));
			float f2 = (1 - sv23.X * f1) / sv12.X;
			
			Vector3 v12 = c[0].World - c[1].World;
			Vector3 v23 = c[2].World - c[1].World;
			
			// Normalizing keeps only the direction. ComputeCalibration supplies the length through
			// the separate scale s.
			Vector3 x = new Vector3(f2*v12.X + f1*v23.X, f2*v12.Y + f1*v23.Y, f2*v12.Z + f1*v23.Z);
			x.Normalize();

			return x;
		}
		
		// returns whether to continue or not
		private bool NextCoordinate() {
			// The first call only selects coords[0] and captures nothing. Each later call stores
			// the pointer for selcoord and then advances. It returns false only after a successful
			// calibration, which tells the caller to call Finish. coords must not be empty here,
			// and the key handler guarantees at least three points.
			if(selcoord == null) {
				selcoord = coords[0];
			} else {
				if(pointer.IsVisible) {
					Vector3 p1 = pointer.Location;
					// The reference point lies one direction-length behind the pointer tip.
					// GetNormal uses it to choose the normal's sign.
					Vector3 p2 = p1 + (-1) * pointer.Direction;
					
					selcoord.World = p1;
					selcoord.Reference = p2;
				} else {
					// Nothing is recorded and selcoord stays put, so the next click, key press or
					// tick retries the same target.
					return true;
				}

				// IndexOf finds selcoord by reference, since CalibrationCoordinate does not
				// override Equals.
				int next = coords.IndexOf(selcoord) + 1;
				if(next < coords.Count) {
					selcoord = coords[next];
					Invalidate();
				} else {
					selcoord = null;
					Invalidate();
					// On failure, every point is discarded and the wizard returns to the clicking
					// step.
					if(!ComputeCalibration()) {
						System.Windows.Forms.MessageBox.Show("The points provided could not be used to calibrate the display.  Please try again with a larger variety of positions.", "Different Points Needed", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
						lock(coords) {
							coords.Clear();
						}
						pnlStep4.Visible = false;
						pnlStep3.Visible = true;
						return true;
					}
					return false;
				}
			}
			
			// The 40 px box matches the outer target circle drawn in Paint. The instruction panel
			// jumps to the opposite corner whenever it would cover that box.
			Rectangle cursorbounds = new Rectangle(selcoord.Screen.X - 20, selcoord.Screen.Y - 20, 40, 40);
			if(pnlStep4.Bounds.Contains(cursorbounds) || pnlStep4.Bounds.IntersectsWith(cursorbounds)) {
				if(pnlStep4.Anchor.Equals(AnchorStyles.Bottom | AnchorStyles.Right)) {
					pnlStep4.Anchor = AnchorStyles.Top | AnchorStyles.Left;
					pnlStep4.Top = 20;
					pnlStep4.Left = 20;
				} else {
					pnlStep4.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
					pnlStep4.Top = this.Height - pnlStep4.Height - 20;
					pnlStep4.Left = this.Width - pnlStep4.Width - 20;
				}
			}
			
			return true;
		}

		/// <summary>
		/// Wired to the Next button on panel 2. Dropping the border keeps the window where the user
		/// placed and sized it, so clicks map to that area.
		/// </summary>
		private void pnlStep2_Click(object sender, EventArgs e) {
			pnlStep2.Visible = false;
			this.FormBorderStyle = FormBorderStyle.None;
			pnlStep3.Visible = true;
		}

		/// <summary>
		/// Wired to the Cancel button on panel 1.
		/// </summary>
		private void btnCancel2_Click(object sender, EventArgs e) {
			this.DialogResult = DialogResult.Cancel;
			Hide();
			if(Finished != null)
				Finished(this, new EventArgs());
		}

		/// <summary>
		/// Wired to the Next button on panel 1. With a known screen, the wizard goes straight to
		/// full-screen point entry. Otherwise it shows panel 2 with a sizable border so the user
		/// can cover the area by hand.
		/// </summary>
		private void btnNext2_Click(object sender, EventArgs e) {
			pnlStep1.Visible = false;
			if(display != null && display.DisplayScreen != null) {
				Screen screen = display.DisplayScreen;
				// The form is centred on the target screen before it is maximized, so it maximizes
				// on that screen.
				this.Location = new Point(screen.Bounds.Left + (screen.Bounds.Width - Width)/2, screen.Bounds.Top + (screen.Bounds.Height - Height)/2);
				WindowState = FormWindowState.Maximized;
				this.FormBorderStyle = FormBorderStyle.None;
				pnlStep3.Visible = true;
			} else {
				this.FormBorderStyle = FormBorderStyle.Sizable;
				pnlStep2.Visible = true;
			}
		}

		/// <summary>
		/// The panel jumps between the bottom-right and top-left corners, 20 px in, whenever the
		/// mouse enters it. This keeps it from blocking clicks on the area behind it.
		/// </summary>
		private void pnlStep3_MouseEnter(object sender, EventArgs e) {
			if(pnlStep3.Anchor.Equals(AnchorStyles.Bottom | AnchorStyles.Right)) {
				pnlStep3.Anchor = AnchorStyles.Top | AnchorStyles.Left;
				pnlStep3.Top = 20;
				pnlStep3.Left = 20;
			} else {
				pnlStep3.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				pnlStep3.Top = this.Height - pnlStep3.Height - 20;
				pnlStep3.Left = this.Width - pnlStep3.Width - 20;
			}
		}

		/// <summary>
		/// KeyPreview is set, so the form sees keys before its child controls. In step 3, Space
		/// starts capture, Esc cancels and C clears the points. In step 4, Space advances and Esc
		/// cancels.
		/// </summary>
		private void DisplayPlanePointCalibrationForm_KeyDown(object sender, KeyEventArgs e) {
			if(pnlStep3.Visible) {
				if(e.KeyCode == Keys.Space) {
					e.Handled = true;
					e.SuppressKeyPress = true;
					if(coords.Count < 3) {
						MessageBox.Show("You must specify at least 3 points to complete calibration!", "More Points Needed", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					pnlStep3.Visible = false;
					pnlStep4.Visible = true;
					// This first call only selects the first target. No point is captured yet.
					NextCoordinate();
					if(cbTimer.Checked) {
						// The first point gets 10 extra seconds, giving the user time to reach the
						// display before capture starts.
						countdown = (int)(nudInterval.Value) + 10;
						lblAdvancePoint.Text = "Acquiring next point in "+countdown+" seconds...";
						lblAdvancePoint.ForeColor = Color.Red;
						tmrNext.Start();
					} else {
						lblAdvancePoint.Text = "Click a Mouse Button or press SPACEBAR to continue...";
						lblAdvancePoint.ForeColor = Color.Black;
					}
					Invalidate();
				} else if(e.KeyCode == Keys.Escape) {
					e.Handled = true;
					e.SuppressKeyPress = true;
					CancelOut();
				} else if(e.KeyCode == Keys.C) {
					e.Handled = true;
					e.SuppressKeyPress = true;
					ClearPoints();
				}
			} else if(pnlStep4.Visible) {
				if(e.KeyCode == Keys.Space) {
					if(!NextCoordinate())
						Finish();
				} else if(e.KeyCode == Keys.Escape) {
					e.Handled = true;
					e.SuppressKeyPress = true;
					CancelOut();
				}
			}
		}

		/// <summary>
		/// Outside step 4, the points are joined in click order. Consecutive triples of that order
		/// are the windows ComputeCalibration uses. Each point is labelled with its screen
		/// coordinates and its stored world position.
		/// </summary>
		private void DisplayPlanePointCalibrationForm_Paint(object sender, PaintEventArgs e) {
			Graphics g = e.Graphics;
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			// While touching points, only the current target is drawn, so the user's attention
			// stays on one position.
			if(pnlStep4.Visible == true) {
				if(selcoord != null) {
					g.DrawEllipse(Pens.Red, new Rectangle(selcoord.Screen.X - 20, selcoord.Screen.Y - 20, 40, 40));
					g.FillEllipse(Brushes.Red, new Rectangle(selcoord.Screen.X - 15, selcoord.Screen.Y - 15, 30, 30));
				}
				return;
			}
			lock(coords) {
				for(int i = 0 ; i < coords.Count - 1 ; i++) {
					g.DrawLine(SystemPens.ControlDark, coords[i].Screen, coords[i+1].Screen);
				}
				
				foreach(CalibrationCoordinate c in coords) {
					g.DrawEllipse(Pens.Red, new Rectangle(c.Screen.X - 15, c.Screen.Y - 15, 30, 30));
					g.FillEllipse(Brushes.Red, new Rectangle(c.Screen.X - 7, c.Screen.Y - 7, 14, 14));
					g.DrawString("("+c.Screen.X+", "+c.Screen.Y+")", Font, Brushes.Red, new PointF(c.Screen.X + 15, c.Screen.Y + 15));
					g.DrawString("("+c.World.X.ToString("N1")+", "+c.World.Y.ToString("N1")+", "+c.World.Z.ToString("N1")+")", Font, SystemBrushes.ControlDarkDark, new PointF(c.Screen.X + 15, c.Screen.Y + 30));
				}
			}
		}

		private void DisplayPlanePointCalibrationForm_MouseDown(object sender, MouseEventArgs e) {
			if(pnlStep3.Visible) {
				// Clicks are ignored while the pointer is not tracked. Once the list holds more
				// than 30 points, no more are added, so it holds at most 31.
				if(pointer.IsVisible && coords.Count <= 30) {
					// World and Reference start empty and are filled only when the point is
					// captured in step 4.
					CalibrationCoordinate c = new CalibrationCoordinate(new Vector3(), e.Location, new Vector3());
					lock(coords) {
						coords.Add(c);
					}

					// Each new click restarts the countdown from the full interval.
					if(cbTimer.Checked) {
						tmrNext.Stop();
						countdown = (int)nudInterval.Value;
						tmrNext.Start();
					}
					Invalidate();
				} else {
					return;
				}
			} else if(pnlStep4.Visible) {
				// Any mouse button advances capture in step 4.
				if(!NextCoordinate())
					Finish();
			}
		}

		private void btnFinish_Click(object sender, EventArgs e) {
			Finish();
		}

		private void tmrNext_Tick(object sender, EventArgs e) {
			// The timer is stopped and restarted on every tick, so NextCoordinate and any message
			// box it shows never overlap another tick.
			tmrNext.Stop();
			if(!pnlStep4.Visible)
				return;

			Invalidate();
			// Worked example: with an interval of 5, the label shows 5, 4, 3, 2 and then 1, and
			// the fifth tick captures the point. The first point starts at 15.
			countdown--;
			// The label shows countdown+1, so it reads 1 on the tick that captures the point.
			lblAdvancePoint.Text = "Acquiring next point in "+(countdown+1)+" seconds...";
			if(countdown <= 0) {
				if(!NextCoordinate()) {
					Finish();
				} else {
					countdown = (int)nudInterval.Value;
					tmrNext.Start();
				}
			} else {
				tmrNext.Start();
			}
		}

		/// <summary>
		/// Closing is always cancelled and the form is only hidden, so the same instance can be
		/// shown again. Callers learn of the cancel through Finished.
		/// </summary>
		private void SmartboardPointCalibrationForm_FormClosing(object sender, FormClosingEventArgs e) {
			// Stopping the timer keeps ticks from arriving while the form is hidden.
			if(tmrNext.Enabled)
				tmrNext.Stop();
			e.Cancel = true;
			this.DialogResult = DialogResult.Cancel;
			Hide();
			if(Finished != null)
				Finished(this, new EventArgs());
		}

		/// <summary>
		/// The interval spinner is usable only while timed capture is on. The designer starts it
		/// disabled.
		/// </summary>
		private void cbTimer_CheckedChanged(object sender, EventArgs e) {
			nudInterval.Enabled = cbTimer.Checked;
		}
		
		#region Generated by Windows Forms Designer
		private System.ComponentModel.IContainer components = null;
		private Label lblStep;
		private Label lblInstructions;
		private Panel pnlStep2;
		private Panel pnlStep1;
		private Button btnNext1;
		private Button btnNext2;
		private Button btnCancel1;
		private Panel pnlStep3;
		private Label label3;
		private Label label4;
		private Label label8;
		private Label lblAdvancePoint;
		private Label label7;
		private Panel pnlStep4;
		/// <summary>
		/// Ticks every 1000 ms, so countdown is measured in seconds.
		/// </summary>
		private System.Windows.Forms.Timer tmrNext;
		private CheckBox cbTimer;
		/// <summary>
		/// Ranges from 3 to 60 seconds, with a default of 5.
		/// </summary>
		private NumericUpDown nudInterval;
		private PictureBox pbIcon;
		private Label label2;

		/// <summary>
		/// Only pnlStep1 starts visible. Designer event wiring crosses names: btnNext1 calls
		/// btnNext2_Click, btnNext2 calls pnlStep2_Click, and btnCancel1 calls btnCancel2_Click.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplayPointCalibrationForm));
			this.lblStep = new System.Windows.Forms.Label();
			this.lblInstructions = new System.Windows.Forms.Label();
			this.pnlStep2 = new System.Windows.Forms.Panel();
			this.btnNext2 = new System.Windows.Forms.Button();
			this.pnlStep1 = new System.Windows.Forms.Panel();
			this.cbTimer = new System.Windows.Forms.CheckBox();
			this.nudInterval = new System.Windows.Forms.NumericUpDown();
			this.btnCancel1 = new System.Windows.Forms.Button();
			this.btnNext1 = new System.Windows.Forms.Button();
			this.pnlStep3 = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.lblAdvancePoint = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.pnlStep4 = new System.Windows.Forms.Panel();
			this.tmrNext = new System.Windows.Forms.Timer(this.components);
			this.pbIcon = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.pnlStep2.SuspendLayout();
			this.pnlStep1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudInterval)).BeginInit();
			this.pnlStep3.SuspendLayout();
			this.pnlStep4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
			this.SuspendLayout();
			//
			// lblStep
			//
			this.lblStep.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblStep.Location = new System.Drawing.Point(3, 0);
			this.lblStep.Name = "lblStep";
			this.lblStep.Size = new System.Drawing.Size(97, 72);
			this.lblStep.TabIndex = 0;
			this.lblStep.Text = "Step 2:";
			this.lblStep.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// lblInstructions
			//
			this.lblInstructions.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.lblInstructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblInstructions.Location = new System.Drawing.Point(106, 0);
			this.lblInstructions.Name = "lblInstructions";
			this.lblInstructions.Size = new System.Drawing.Size(454, 69);
			this.lblInstructions.TabIndex = 0;
			this.lblInstructions.Text = "Position and expand this window to encompass the desired area of the display.";
			this.lblInstructions.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// pnlStep2
			//
			this.pnlStep2.Anchor = AnchorStyles.None;
			this.pnlStep2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlStep2.Controls.Add(this.btnNext2);
			this.pnlStep2.Controls.Add(this.lblStep);
			this.pnlStep2.Controls.Add(this.lblInstructions);
			this.pnlStep2.Location = new System.Drawing.Point(12, 64);
			this.pnlStep2.Name = "pnlStep2";
			this.pnlStep2.Size = new System.Drawing.Size(562, 116);
			this.pnlStep2.TabIndex = 1;
			this.pnlStep2.Visible = false;
			//
			// btnNext2
			//
			this.btnNext2.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.btnNext2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnNext2.Location = new System.Drawing.Point(418, 74);
			this.btnNext2.Name = "btnNext2";
			this.btnNext2.Size = new System.Drawing.Size(138, 37);
			this.btnNext2.TabIndex = 36;
			this.btnNext2.Text = "Next >>";
			this.btnNext2.UseVisualStyleBackColor = true;
			this.btnNext2.Click += new System.EventHandler(this.pnlStep2_Click);
			//
			// pnlStep1
			//
			this.pnlStep1.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.pnlStep1.Controls.Add(this.pbIcon);
			this.pnlStep1.Controls.Add(this.label2);
			this.pnlStep1.Controls.Add(this.cbTimer);
			this.pnlStep1.Controls.Add(this.nudInterval);
			this.pnlStep1.Controls.Add(this.btnCancel1);
			this.pnlStep1.Controls.Add(this.btnNext1);
			this.pnlStep1.Location = new System.Drawing.Point(12, 12);
			this.pnlStep1.Name = "pnlStep1";
			this.pnlStep1.Size = new System.Drawing.Size(562, 226);
			this.pnlStep1.TabIndex = 2;
			//
			// cbTimer
			//
			this.cbTimer.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.cbTimer.AutoSize = true;
			this.cbTimer.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cbTimer.Location = new System.Drawing.Point(8, 194);
			this.cbTimer.Name = "cbTimer";
			this.cbTimer.Size = new System.Drawing.Size(150, 24);
			this.cbTimer.TabIndex = 41;
			this.cbTimer.Text = "Capture on Timer";
			this.cbTimer.UseVisualStyleBackColor = true;
			this.cbTimer.CheckedChanged += new System.EventHandler(this.cbTimer_CheckedChanged);
			//
			// nudInterval
			//
			this.nudInterval.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.nudInterval.Enabled = false;
			this.nudInterval.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.nudInterval.Location = new System.Drawing.Point(164, 191);
			this.nudInterval.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
			this.nudInterval.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
			this.nudInterval.Name = "nudInterval";
			this.nudInterval.Size = new System.Drawing.Size(56, 29);
			this.nudInterval.TabIndex = 40;
			this.nudInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.nudInterval.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
			this.nudInterval.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
			//
			// btnCancel1
			//
			this.btnCancel1.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.btnCancel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnCancel1.Location = new System.Drawing.Point(275, 186);
			this.btnCancel1.Name = "btnCancel1";
			this.btnCancel1.Size = new System.Drawing.Size(138, 37);
			this.btnCancel1.TabIndex = 36;
			this.btnCancel1.Text = "Cancel";
			this.btnCancel1.UseVisualStyleBackColor = true;
			this.btnCancel1.Click += new System.EventHandler(this.btnCancel2_Click);
			//
			// btnNext1
			//
			this.btnNext1.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.btnNext1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnNext1.Location = new System.Drawing.Point(419, 186);
			this.btnNext1.Name = "btnNext1";
			this.btnNext1.Size = new System.Drawing.Size(138, 37);
			this.btnNext1.TabIndex = 35;
			this.btnNext1.Text = "Next >>";
			this.btnNext1.UseVisualStyleBackColor = true;
			this.btnNext1.Click += new System.EventHandler(this.btnNext2_Click);
			//
			// pnlStep3
			//
			this.pnlStep3.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.pnlStep3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlStep3.Controls.Add(this.label3);
			this.pnlStep3.Controls.Add(this.label4);
			this.pnlStep3.Location = new System.Drawing.Point(-44, 63);
			this.pnlStep3.Name = "pnlStep3";
			this.pnlStep3.Size = new System.Drawing.Size(618, 169);
			this.pnlStep3.TabIndex = 3;
			this.pnlStep3.Visible = false;
			this.pnlStep3.MouseEnter += new System.EventHandler(this.pnlStep3_MouseEnter);
			//
			// label3
			//
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(3, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(97, 167);
			this.label3.TabIndex = 36;
			this.label3.Text = "Step 3:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label3.MouseEnter += new System.EventHandler(this.pnlStep3_MouseEnter);
			//
			// label4
			//
			this.label4.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label4.Location = new System.Drawing.Point(106, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(508, 167);
			this.label4.TabIndex = 35;
			this.label4.Text = "Use the mouse to set 3 or more varied calibration points.  More points with more variation will result in more accuracy.\r\n\r\nPress SPACEBAR to continue, press ESC to cancel.";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label4.MouseEnter += new System.EventHandler(this.pnlStep3_MouseEnter);
			//
			// label8
			//
			this.label8.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label8.Location = new System.Drawing.Point(106, 0);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(508, 90);
			this.label8.TabIndex = 35;
			this.label8.Text = "Bring the marker to touch the screen at the highlighted position.";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// lblAdvancePoint
			//
			this.lblAdvancePoint.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.lblAdvancePoint.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblAdvancePoint.Location = new System.Drawing.Point(109, 94);
			this.lblAdvancePoint.Name = "lblAdvancePoint";
			this.lblAdvancePoint.Size = new System.Drawing.Size(508, 40);
			this.lblAdvancePoint.TabIndex = 35;
			this.lblAdvancePoint.Text = "Click a Mouse Button or press SPACEBAR to continue...";
			this.lblAdvancePoint.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// label7
			//
			this.label7.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
			this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label7.Location = new System.Drawing.Point(3, 0);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(97, 134);
			this.label7.TabIndex = 36;
			this.label7.Text = "Step 4:";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// pnlStep4
			//
			this.pnlStep4.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.pnlStep4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlStep4.Controls.Add(this.label7);
			this.pnlStep4.Controls.Add(this.lblAdvancePoint);
			this.pnlStep4.Controls.Add(this.label8);
			this.pnlStep4.Location = new System.Drawing.Point(-44, 96);
			this.pnlStep4.Name = "pnlStep4";
			this.pnlStep4.Size = new System.Drawing.Size(618, 136);
			this.pnlStep4.TabIndex = 37;
			this.pnlStep4.Visible = false;
			//
			// tmrNext
			//
			this.tmrNext.Interval = 1000;
			this.tmrNext.Tick += new System.EventHandler(this.tmrNext_Tick);
			//
			// pbIcon
			//
			this.pbIcon.Image = global::ProximityServer.Properties.Resources.task;
			this.pbIcon.Location = new System.Drawing.Point(4, 3);
			this.pbIcon.Name = "pbIcon";
			this.pbIcon.Size = new System.Drawing.Size(64, 64);
			this.pbIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbIcon.TabIndex = 43;
			this.pbIcon.TabStop = false;
			//
			// label2
			//
			this.label2.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(74, 3);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(483, 178);
			this.label2.TabIndex = 42;
			this.label2.Text = "Welcome to the Display Calibration wizard.\r\n\r\nThis wizard will guide you through the steps necessary to define the position of a Display within your capture volume.";
			//
			// DisplayPointCalibrationForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(586, 244);
			this.Controls.Add(this.pnlStep1);
			this.Controls.Add(this.pnlStep3);
			this.Controls.Add(this.pnlStep4);
			this.Controls.Add(this.pnlStep2);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "DisplayPointCalibrationForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Smartboard Calibration";
			this.TopMost = true;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.DisplayPlanePointCalibrationForm_Paint);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DisplayPlanePointCalibrationForm_MouseDown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SmartboardPointCalibrationForm_FormClosing);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DisplayPlanePointCalibrationForm_KeyDown);
			this.pnlStep2.ResumeLayout(false);
			this.pnlStep1.ResumeLayout(false);
			this.pnlStep1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudInterval)).EndInit();
			this.pnlStep3.ResumeLayout(false);
			this.pnlStep4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#region IDisplayCalibrationWizard Members

		/// <summary>
		/// Callers that hold only the interface read the result here after Finished fires.
		/// </summary>
		DialogResult IDisplayCalibrationWizard.DialogResult {
			get {
				return this.DialogResult;
			}
		}

		void IDisplayCalibrationWizard.Show() {
			this.Show();
		}
		#endregion
	}
}
