/*
 * A paint window driven by tracked objects: the pencil's forward pointer draws into an off-screen
 * bitmap, its backward pointer erases or clears it, and the hat's distance and aim set the canvas
 * zoom and pan. Tracker events fill shared fields: the pointing handlers store the latest pointer
 * arguments, presenceManager1_OnUpdated feeds both side menus and computes zoom,
 * HatToDisplay_OnUpdated turns zoom and aim into canvassize and canvasloc, and
 * PencilToDisplay_OnUpdated maps pointer positions through those into bitmap coordinates.
 * Form1_Paint draws the scaled bitmap, the menus and hover rings. Menu selections set the pen
 * colour, and a colour choice recolours the shade menu.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Media;
using ProximityToolkit;

namespace ProximityPaint
{
	public partial class Form1 : Form
	{
		#region STANDARD VALUES
		
		/// <summary>
		/// Pixels the dark shadow rectangle is shifted right and down behind the canvas.
		/// </summary>
		private const int SHADOW_OFFSET = 5;
		/// <summary>
		/// Fraction of the hat's aim offset from centre by which the canvas moves the opposite way;
		/// aiming 500 px right of centre shifts it 100 px left.
		/// </summary>
		private const float LOOK_OFFSET_FACTOR = 0.2f;
		/// <summary>
		/// Pencil-front distance under which it draws and its hover ring brightens; same units as
		/// the pointer Distance.
		/// </summary>
		private const double WAND_FORE_HOVER = 400;
		/// <summary>
		/// Pencil-back distance under which it erases and its hover ring brightens.
		/// </summary>
		private const double WAND_BACK_HOVER = 650;
		private const float MIN_PEN_WIDTH = 3f;
		/// <summary>
		/// Width added at zero distance: width = 3 + (400 - d) / 400 * 150, so d = 200 gives 78.
		/// </summary>
		private const float PEN_VARIANCE = 150f;
		/// <summary>
		/// Hat horizontal distance of 700 or more gives zoom 1, 250 or less gives 3, linear in
		/// between.
		/// </summary>
		private const double ZOOM_MAX = 3d;
		private const double ZOOM_MIN = 1d;
		private const double ZOOM_FAR = 700d;
		private const double ZOOM_NEAR = 250d;
		
		#endregion
		
		#region LOCALS

		/// <summary>
		/// Null until Form1_Load creates it; the update handlers return early while it is null.
		/// </summary>
		private Bitmap canvas;
		/// <summary>
		/// centre is the client centre taken at load, canvasloc the top-left of the scaled canvas
		/// in client coordinates, lastpoint the previous stroke point in bitmap coordinates.
		/// </summary>
		private Point centre, lookoffset, canvasloc, lastpoint;
		/// <summary>
		/// Latest pointer states from the pointing handlers; null until their first update.
		/// </summary>
		private PointerArgs pencilfront, pencilback, hatfront;
		/// <summary>
		/// Empty until the first hat update, which the pencil handler checks before drawing.
		/// </summary>
		private Size canvassize;
		private double pencilfrontdist;
		private Pen drawingpen = new Pen(Brushes.Black, 20f);
		private double zoom = 1;
		/// <summary>
		/// True when the next drawn point starts a new stroke rather than joining the last one.
		/// </summary>
		private bool firstpoint = true;
		
		private readonly Color CANVAS_COLOR = Color.White;
		
		#endregion
		
		#region FORM LOAD/RENDER

		public Form1()
		{
			InitializeComponent();

			// build main color menu
			colorMenu.AddItem(new SideMenu.MenuItem("", Color.White, Color.Red));
			colorMenu.AddItem(new SideMenu.MenuItem("", Color.White, Color.Orange));
			colorMenu.AddItem(new SideMenu.MenuItem("", Color.White, Color.Yellow));
			colorMenu.AddItem(new SideMenu.MenuItem("", Color.White, Color.Lime));
			colorMenu.AddItem(new SideMenu.MenuItem("", Color.White, Color.Cyan));
			colorMenu.AddItem(new SideMenu.MenuItem("", Color.White, Color.Blue));
			colorMenu.AddItem(new SideMenu.MenuItem("", Color.White, Color.Fuchsia));
			colorMenu.AddItem(new SideMenu.MenuItem("", Color.White, Color.Gray));
			
			// build shades menu
			shadeMenu.AddItem(new SideMenu.MenuItem("", Color.Black, Color.White));

			// Items 1 to 3 and 5 to 7 are placeholders whose colours UpdateShades overwrites; only
			// items 0 and 8 keep the white and black given here.
			shadeMenu.AddItem(new SideMenu.MenuItem("", Color.Black, Color.LightGray));
			shadeMenu.AddItem(new SideMenu.MenuItem("", Color.Black, Color.Silver));
			shadeMenu.AddItem(new SideMenu.MenuItem("", Color.Black, Color.Silver));

			shadeMenu.AddItem(new SideMenu.MenuItem("", Color.White, Color.DarkGray));
			shadeMenu.AddItem(new SideMenu.MenuItem("", Color.White, Color.Gray));
			shadeMenu.AddItem(new SideMenu.MenuItem("", Color.White, Color.Gray));
			
			shadeMenu.AddItem(new SideMenu.MenuItem("", Color.White, Color.DimGray));
			shadeMenu.AddItem(new SideMenu.MenuItem("", Color.White, Color.Black));
			// UpdateShades below reads SelectedItem, so a colour is selected first.
			colorMenu.SelectedIndex = 0;
			// Index 4 is the slot UpdateShades fills with the unblended selected colour.
			shadeMenu.SelectedIndex = 4;

			UpdateShades();
			
			presenceManager1.OnConnectionDropped += presenceManager1_OnConnectionDropped;
			// Form1_Load tests IsStarted after this and closes the window when it is false.
			presenceManager1.Start();
		}
		
		/// <summary>
		/// blend is the weight of color1, the rest goes to color2; Black with Red at 0.25 gives R =
		/// 0 * 0.25 + 255 * 0.75 = 191 after the byte cast truncates.
		/// </summary>
		private Color BlendColor(Color color1, Color color2, float blend)
		{
			return Color.FromArgb(
				(byte)(color1.A * blend + color2.A * (1f - blend)),
				(byte)(color1.R * blend + color2.R * (1f - blend)),
				(byte)(color1.G * blend + color2.G * (1f - blend)),
				(byte)(color1.B * blend + color2.B * (1f - blend)));
		}
		
		/// <summary>
		/// Builds a light-to-dark ramp: items 1 to 3 mix white in at 0.75, 0.5 and 0.25, item 4 is
		/// the pure colour, items 5 to 7 mix black in at 0.25, 0.5 and 0.75. Needs a selected
		/// colour item.
		/// </summary>
		private void UpdateShades()
		{
			shadeMenu.Items[1].BackColor = BlendColor(Color.White, colorMenu.SelectedItem.BackColor, 0.75f);
			shadeMenu.Items[2].BackColor = BlendColor(Color.White, colorMenu.SelectedItem.BackColor, 0.5f);
			shadeMenu.Items[3].BackColor = BlendColor(Color.White, colorMenu.SelectedItem.BackColor, 0.25f);
			shadeMenu.Items[4].BackColor = colorMenu.SelectedItem.BackColor;
			shadeMenu.Items[5].BackColor = BlendColor(Color.Black, colorMenu.SelectedItem.BackColor, 0.25f);
			shadeMenu.Items[6].BackColor = BlendColor(Color.Black, colorMenu.SelectedItem.BackColor, 0.5f);
			shadeMenu.Items[7].BackColor = BlendColor(Color.Black, colorMenu.SelectedItem.BackColor, 0.75f);
		}
		
		private void Form1_Load(object sender, EventArgs e)
		{
			// Closes before the canvas exists, and Paint is only hooked after the canvas is
			// created, so painting never sees a null bitmap.
			// It is closed once shown: Application.Exit() here would dispose the form while Mono's
			// Application.Run is still showing it (ObjectDisposedException).
			if(!presenceManager1.IsStarted)
			{
				BeginInvoke(new MethodInvoker(Close));
				return;
			}
			
			// The bitmap has a fixed 1024 by 600 size whatever the window size; zoom only changes
			// how large it is drawn.
			canvas = new Bitmap(1024, 600);
			Graphics.FromImage(canvas).Clear(CANVAS_COLOR);
			
			// Computed once here, so later resizes do not move the canvas centre.
			centre = new Point(ClientRectangle.Width / 2, ClientRectangle.Height / 2);
			drawingpen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
			drawingpen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
			this.Paint += Form1_Paint;
		}

		void Form1_Paint(object sender, PaintEventArgs e)
		{
			// blit canvas
			e.Graphics.FillRectangle(SystemBrushes.ControlDarkDark, new Rectangle(new Point(canvasloc.X + SHADOW_OFFSET, canvasloc.Y + SHADOW_OFFSET), canvassize));
			// Scaling to canvassize happens here at draw time, so the stored bitmap keeps its
			// native resolution.
			e.Graphics.DrawImage(canvas, new Rectangle(canvasloc, canvassize));
			e.Graphics.DrawRectangle(Pens.Black, new Rectangle(canvasloc, canvassize));
			
			// draw UI stuff
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			// menus
			colorMenu.Render(e.Graphics);
			shadeMenu.Render(e.Graphics);
			
			// pencil
			if(pencilfront != null && pencilfront.PointsAt)
			{
				// Display coordinates are treated as screen coordinates and converted to client
				// coordinates.
				Point p = PointToClient(pencilfront.DisplayCoordinates.Value);
				RectangleF pencilhover = new RectangleF(new PointF(p.X - 25, p.Y - 25), new SizeF(50, 50));
				// The ring takes the pen colour, at alpha 64 while within drawing range and 32
				// beyond it.
				e.Graphics.DrawEllipse(new Pen(Color.FromArgb(pencilfront.Distance < WAND_FORE_HOVER ? 64 : 32, drawingpen.Color), 5f), pencilhover);
			}

			if(pencilback != null && pencilback.PointsAt)
			{
				Point p = PointToClient(pencilback.DisplayCoordinates.Value);
				Rectangle eraserhover = new Rectangle(new Point(p.X - 20, p.Y - 20), new Size(40, 40));
				e.Graphics.DrawEllipse(new Pen(Color.FromArgb(pencilback.Distance < WAND_BACK_HOVER ? 128 : 32, drawingpen.Color), 2f), eraserhover);
				// A translucent canvas-coloured fill previews what the eraser would cover.
				e.Graphics.FillEllipse(new SolidBrush(Color.FromArgb(pencilback.Distance < WAND_BACK_HOVER ? 64 : 16, CANVAS_COLOR)), eraserhover);
			}
		}

		#endregion

		#region FORM EVENTS

		private void colorMenu_SelectionChanged(object sender, EventArgs e)
		{
			UpdateShades();
			// The pen takes the shade menu's current item after recolouring, so the chosen shade
			// level carries over to the new colour.
			drawingpen.Color = shadeMenu.SelectedItem.BackColor;
			SoundPlayer sound = new SoundPlayer(Properties.Resources.pop);
			sound.Play();
		}

		private void shadeMenu_SelectionChanged(object sender, EventArgs e)
		{
			drawingpen.Color = shadeMenu.SelectedItem.BackColor;
			SoundPlayer sound = new SoundPlayer(Properties.Resources.pop);
			sound.Play();
		}
		
		private void shadeMenu_HoverChanged(object sender, EventArgs e)
		{
			SoundPlayer sound = new SoundPlayer(Properties.Resources.tap);
			sound.Play();
		}

		private void Form1_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Escape)
			{
				Application.Exit();
			}
		}

		private void presenceManager1_OnConnectionDropped(object sender, EventArgs e)
		{
			MessageBox.Show("Server connection was dropped.  The program will terminate now.", "Connection Dropped", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			Application.Exit();
		}
		
		private void presenceManager1_OnUpdated(object sender, EventArgs e)
		{
			// track pointing states
			// These test PointsAt, not PointsToward, which also holds when the pointer aims beside
			// the display, where DisplayCoordinates is null and .Value throws; so do the pencil's and
			// the hat's handlers below.
			Point pencilpos = pencilfront != null && pencilfront.PointsAt ? pencilfront.DisplayCoordinates.Value : new Point(int.MaxValue, int.MaxValue);
			// A pointer off the display is passed as an int.MaxValue point, far outside the
			// window.
			Point hattracker = hatfront != null && hatfront.PointsAt ? hatfront.DisplayCoordinates.Value : new Point(int.MaxValue, int.MaxValue);
			colorMenu.UpdatePoints(hattracker, pencilpos);
			shadeMenu.UpdatePoints(hattracker, pencilpos);
			
			// set zoom level
			if(HatToDisplay.Relation == RelationType.Proximity)
			{
				// Zoom is only recomputed while the relation reports Proximity; otherwise the last
				// value stays.
				if(HatToDisplay.ProxemicLocation.HorizontalDistance > ZOOM_FAR)
				{
					zoom = ZOOM_MIN;
				}
				else if(HatToDisplay.ProxemicLocation.HorizontalDistance < ZOOM_NEAR)
				{
					zoom = ZOOM_MAX;
				}
				else
				{
					// At a distance of 475: 3 - (225 / 450) * 2 = 2.
					zoom = (ZOOM_MAX) - ((HatToDisplay.ProxemicLocation.HorizontalDistance - ZOOM_NEAR) / (ZOOM_FAR - ZOOM_NEAR) * (ZOOM_MAX - ZOOM_MIN));
				}
			}
			
			// Repaints on every tracker update so rings, menus and canvas follow the objects.
			Invalidate();
		}
		
		private void PencilToDisplay_OnPointingUpdated(PointingRelationEventArgs args)
		{
			pencilfront = args["Forward"];
			pencilback = args["Backward"];
		}
		
		private void PencilToDisplay_OnUpdated(RelationEventArgs args)
		{
			// Updates that come before Form1_Load have no canvas to draw into, and those before the
			// hat's first update no canvasloc to draw at.
			if(canvas == null || canvassize.IsEmpty) return;
			// front of the wand is the pencil
			if(pencilfront != null && pencilfront.PointsToward)
			{
				if(pencilfront.Distance < WAND_FORE_HOVER && pencilfront.PointsAt)
				{
					Point scenecoords = PointToClient(pencilfront.DisplayCoordinates.Value);
					// Client point to bitmap point: subtract the canvas origin, divide by zoom;
					// canvasloc (100,50), zoom 2 and client point (300,250) give (100,100).
					Point truecoords = new Point((int)((scenecoords.X - canvasloc.X) / zoom),
					                             (int)((scenecoords.Y - canvasloc.Y) / zoom));
					drawingpen.Width = MIN_PEN_WIDTH + (float)((WAND_FORE_HOVER - pencilfront.Distance) / WAND_FORE_HOVER * PEN_VARIANCE);
					// On a stroke's first point lastpoint equals the current point, so DrawLine
					// leaves a round-capped dot.
					if(firstpoint) { lastpoint = truecoords; firstpoint = false; }
					
					using(Graphics g = Graphics.FromImage(canvas))
					{
						g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
						// Joining each point to the previous one makes consecutive updates form a
						// continuous stroke.
						g.DrawLine(drawingpen, truecoords, lastpoint);
					}
					lastpoint = truecoords;
				}
				else
				{
					// Leaving the drawing range, or the display, ends the stroke, so the next one
					// does not join it.
					firstpoint = true;
					drawingpen.Width = 0;
				}
			}
			
			// back of the wand is the eraser
			if(pencilback != null && pencilback.PointsToward)
			{
				if(args.ProxemicPointing["Backward"].Distance < WAND_BACK_HOVER && pencilback.PointsAt)
				{
					Point scenecoords = PointToClient(args.ProxemicPointing["Backward"].DisplayCoordinates.Value);
					Point truecoords = new Point((int)((scenecoords.X - canvasloc.X) / zoom),
					                             (int)((scenecoords.Y - canvasloc.Y) / zoom));
					// Same formula as the pen width with 650 as range; a distance of 325 gives
					// radius 3 + 0.5 * 150 = 78.
					int eraseradius = (int)(MIN_PEN_WIDTH + (float)((WAND_BACK_HOVER - args.ProxemicPointing["Backward"].Distance) / WAND_BACK_HOVER * PEN_VARIANCE));
					using(Graphics g = Graphics.FromImage(canvas))
					using(SolidBrush eraser = new SolidBrush(CANVAS_COLOR))
					{
						g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
						// Paints a circle in the canvas colour centred on the pointer, in bitmap
						// coordinates.
						g.FillEllipse(eraser, new Rectangle(truecoords.X - eraseradius, truecoords.Y - eraseradius, eraseradius * 2, eraseradius * 2));
					}
				}
				
				// back of the wand is also a really big backspace for tapping down
				if(args.ProxemicPointing["Backward"].IsTouching || args.ProxemicPointing["Backward"].Distance < 25)
				{
					// Runs on every update while the back is touching or within 25, clearing the
					// canvas and playing the click each time.
					using(Graphics g = Graphics.FromImage(canvas)) g.Clear(CANVAS_COLOR);
					SoundPlayer sound = new SoundPlayer(Properties.Resources.click);
					sound.Play();
				}
			}
		}
		
		private void HatToDisplay_OnPointingUpdated(PointingRelationEventArgs args)
		{
			// Takes the default pointer from the control itself, not from args.
			hatfront = HatToDisplay.ProxemicPointing.DefaultPointer;
		}
		
		private void HatToDisplay_OnUpdated(RelationEventArgs args)
		{
			// Updates that come before Form1_Load have no canvas to size.
			if(canvas == null) return;
			// look offset
			if(hatfront != null && hatfront.PointsAt)
			{
				lookoffset = new Point(hatfront.DisplayCoordinates.Value.X - centre.X, hatfront.DisplayCoordinates.Value.Y - centre.Y);
			}
			else
			{
				lookoffset = new Point(0, 0);
			}
			
			// A NaN zoom falls back to 1 so the size casts below get a usable value.
			if(double.IsNaN(zoom)) zoom = 1;
			canvassize = new Size((int)(canvas.Width * zoom), (int)(canvas.Height * zoom));
			// Centres the scaled canvas, then moves it against the look offset; zoom 2 gives 2048
			// by 1200, and with centre.X 960 and offset X 500, X = 960 - 1024 - 100 = -164.
			canvasloc = new Point(
				centre.X - canvassize.Width / 2 - (int)(lookoffset.X * LOOK_OFFSET_FACTOR),
				centre.Y - canvassize.Height / 2 - (int)(lookoffset.Y * LOOK_OFFSET_FACTOR));
		}
		
		#endregion
	}
}
