/*
 * Feeds Vicon motion-capture data into a ProximitySpace as tracked presences. OnInitialize defines
 * the settings, builds the connection from the ip and port settings, attaches a data processor to
 * it, and builds the fixed rotation that LocalTransform exposes. OnBegin adopts a running Nexus
 * process and connects, raising a user request for each step that fails. OnUpdate then polls the
 * connection and passes each subject through UpdateFromSubject, which maps coordinates through
 * LocalTransform into decorator updates. The last raised Nexus and connection problems are shared
 * with the Exited and ConnectionDropped handlers, so a new problem can depend on one that is still
 * open.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;

using ProximityToolkit;
using ProximityToolkit.Module;
using ProximityToolkit.Presence;
using ProximityToolkit.Visualization;

using ViconInputModule.Data;
using ViconInputModule.Properties;
using ViconInputModule.UI;

namespace ViconInputModule
{
    /// <summary>
    /// The module is also its own transform root: LocalTransform holds the Vicon-to-space rotation,
    /// and every position and direction written to the space is mapped through it.
    /// </summary>
    [Description("Implements the InputModule API to integrate with the ProximityServer.")]
    public class ViconInputModule : ProximityInputModule, ITransformNode
    {
        /// <summary>
        /// OnBegin strips ".exe" to search by process name, so "Nexus.exe" is looked up as "Nexus".
        /// </summary>
        public const string NEXUS_EXECUTABLE_NAME = "Nexus.exe";

        /// <summary>
        /// Null means no Nexus process is tracked, and OnUpdate then returns before touching the
        /// connection.
        /// </summary>
        private Process nexusprocess = null;
        private ViconConnection conn;
        private ViconDataProcessor dataproc;
        
        /// <summary>
        /// The most recently raised problems, kept so the event handlers can link a new problem to
        /// one the user has not yet resolved.
        /// </summary>
        private NexusProblem nexusproblem = null;
        private ConnectionProblem connproblem = null;
        
        /// <summary>
        /// Set once in OnInitialize and returned unchanged by LocalTransform.
        /// </summary>
        private Matrix vicontrans;

        /// <summary>
        /// Created on the first VSK Editor click and reused after that.
        /// </summary>
        private VskEditor vskedit = null;

        public ViconInputModule() :
            base()
        {
            // The module confidence of 0.99 scales every subject and segment confidence reported
            // in UpdateFromSubject.
            id = new Guid("290b3ebd-53c3-48a7-84d9-7ae60cb66877");
            confidence = 0.99f;
        }

        public override string FriendlyName
        {
            get { return "Vicon Input Module"; }
        }

		[Description("Gets the Vicon Connection.")]
		public ViconConnection Connection
		{
			get { return conn; }
		}

		[Description("Gets the Nexus executable name.")]
		public string NexusExecutableName
		{
			get { return NEXUS_EXECUTABLE_NAME; }
		}

		[Description("Gets the Nexus process.")]
		public Process NexusProcess
		{
			get { return nexusprocess; }
			// The setter moves the Exited subscription to the new process, so only the currently
			// tracked process can clear nexusprocess.
			set
			{
				// stop managing existing Nexus process
				if (nexusprocess != null)
				{
				    // Without unsubscribing, a previously tracked process that exits later would
				    // dispose and null the new one.
				    nexusprocess.Exited -= nexusprocess_Exited;
				}
				
				nexusprocess = value;
				
				// begin managing new Nexus process
				if (nexusprocess != null)
				{
				    // Process raises Exited only when EnableRaisingEvents is true.
				    nexusprocess.EnableRaisingEvents = true;
				    nexusprocess.Exited += nexusprocess_Exited;
				}
			}
		}

		[Description("Gets or sets the VSK library path.")]
		public string VSKPath
		{
			// Backed by the "vskpath" setting, which defaults to an empty string; empty counts as
			// unset in OnBegin and both VSK menu handlers.
			get { return this.Settings["vskpath"]; }
			set { this.Settings["vskpath"] = value; }
		}

        /// <summary>
        /// If true, indicates that the data emitted by this particular detection module
        /// will generally sit in a shared space.
        /// </summary>
		[Description("Gets whether data values from this module are absolute.")]
        public bool IsAbsolute
        { get { return true; } }
		
		/// <summary>
		/// The presence is looked up by subject name and only its visibility is written when the
		/// subject is hidden; decorators are not updated in that case. Positions pass through
		/// LocalTransform.Apply alone, while axes and directions are passed with the extra true
		/// argument.
		/// </summary>
		[Description("Updates the ProximitySpace from a particular subject.")]
		public void UpdateFromSubject(ProximitySpace space, ViconSubject sub)
		{
			// get the presence
			TrackedPresence p = space.GetPresence(sub.Name);
			// Called on every update, so this module stays registered as a source of the presence.
			p.AddSource(this);
			
			// set presence visibility
			p.IsVisible = sub.IsVisible;
			
			if (p.IsVisible)
			{	
				// set presence transform based on average first
				p.LocalTransform = Matrix.Translation(LocalTransform.Apply(sub.Location)) * Matrix.AxisRotation(sub.RootSegment.Angle, LocalTransform.Apply(sub.RootSegment.Axis, true));
			
				// set our main visibility and confidence values
				DecoratorUpdateArgs args = new DecoratorUpdateArgs();
				args.Source = this;
				args.IsAbsolute = true;
				// Example: a subject confidence of 0.8 gives 0.99 × 0.8 = 0.792, which is also
				// copied to the presence itself.
				args.Confidence = confidence * sub.Confidence;
				args.IsVisible = sub.IsVisible;
				p.Confidence = args.Confidence;
			
				// set the location
				LocationDecorator loc = p.GetDecorator(typeof(LocationDecorator)) as LocationDecorator;
				loc.Update(args, LocalTransform.Apply(sub.Location));
				
				// set the motion
                MotionDecorator mot = p.GetDecorator(typeof(MotionDecorator)) as MotionDecorator;
                // Velocity and acceleration come from the location decorator, so the location must
                // be updated before the motion.
                mot.Update(args, loc.Velocity, loc.Acceleration);
			
				// set the markers
                MarkerDecorator markers = p.GetDecorator(typeof(MarkerDecorator)) as MarkerDecorator;
                foreach (ViconMarker m in sub.Markers)
                {
                    // The single args object is reused, and each marker, pointer, stick and joint
                    // overwrites IsVisible with its own value; a later block that needs
                    // subject-level visibility must set it again.
                    args.IsVisible = m.IsVisible;
                    markers.Update(args, m.Name, LocalTransform.Apply(m.Location));
                }
			
				// set the pointers
                PointerDecorator pointers = p.GetDecorator(typeof(PointerDecorator)) as PointerDecorator;
                foreach (ViconSegment s in sub.Segments)
                {
                    foreach (ViconPointer ptr in s.Pointers)
                    {
                        args.IsVisible = ptr.IsVisible;
                        pointers.Update(args, ptr.Name, LocalTransform.Apply(ptr.Location), LocalTransform.Apply(ptr.Direction, true));
                    }
                }
                
                // set the pose
                PoseDecorator pose = p.GetDecorator(typeof(PoseDecorator)) as PoseDecorator;
                foreach (ViconStick st in sub.Struts)
                {
                    args.IsVisible = st.IsVisible;
                    pose.UpdateStick(args, st.Name, LocalTransform.Apply(st.MarkerA.Location), LocalTransform.Apply(st.MarkerB.Location));
                }
                foreach (ViconJoint j in sub.Joints)
                {
                    // the joint exists (and is visible) if and only if segment A exists (and is visible) and segement be doesn't exist, or segment B exists and is visible
                    args.IsVisible = j.SegmentA.IsVisible && (j.SegmentB == null || j.SegmentB.IsVisible);
                    pose.UpdateJoint(args, j.Name, j.PrimaryAngle, j.SecondaryAngle, LocalTransform.Apply(j.RotationAxis, true), LocalTransform.Apply(j.Translation));
                }
            
                // set the rotation over root
                args.Confidence = confidence * sub.RootSegment.Confidence;
                args.IsVisible = sub.RootSegment.IsVisible;
                RotationDecorator rot = p.GetDecorator(typeof(RotationDecorator)) as RotationDecorator;
                rot.Update(args, LocalTransform.Apply(sub.RootSegment.Axis, true), sub.RootSegment.Angle);
                
                // set the orientation over root
                OrientationDecorator orientation = p.GetDecorator(typeof(OrientationDecorator)) as OrientationDecorator;
                // Orientation is given by two edge vectors, from root marker 0 to marker 1 and
                // from root marker 0 to marker 2, so a root segment with fewer than three markers
                // gives none.
                if (sub.RootSegment.Markers.Count >= 3)
                    orientation.Update(args, LocalTransform.Apply(sub.RootSegment.Markers[1].Location - sub.RootSegment.Markers[0].Location), LocalTransform.Apply(sub.RootSegment.Markers[2].Location - sub.RootSegment.Markers[0].Location));
            
                // set the displays
                if (sub.Skeleton.DisplayCount > 0 && sub.RootSegment.IsVisible)
                {
                    // this assumes that displays are relative to the root segment (which is true in Vicon Nexus 1.3)
                    Matrix invroot = sub.RootSegment.LocalTransform.Inverse;
                    // Display corners are defined in skeleton space, so they are taken through the
                    // inverse root transform and then LocalTransform; the block runs only when the
                    // root is visible and at least one display exists.
                    DisplayDecorator displays = p.GetDecorator(typeof(DisplayDecorator)) as DisplayDecorator;
                    foreach (VskDisplayDefinition d in sub.Skeleton.Displays)
                    {
                        // Corners are passed as one array in the order top-left, top-right,
                        // bottom-left, bottom-right.
                        displays.Update(args, d.Name, LocalTransform.Apply(invroot.Apply(new Vector3[] { d.TopLeft, d.TopRight, d.BottomLeft, d.BottomRight })));
                    }
                }
            }
        }

        /// <summary>
        /// Allows the simulation of a subject with no hardware.
        /// Useful for and pointed only if the Vicon and associated SDK are not available.
        /// </summary>
		[Description("Method to simulate the presence of an object even without a Vicon connection.  Must be called for each update cycle.")]
		public void SimulateSubject(ProximitySpace space)
		{
			// define some data points
            Vector3 tip = new Vector3(-50, 800, 500);
            // Fixed sample points; the centroid y of 1000 is midway between the tip at 800 and the
            // butt at 1200.
            Vector3 butt = new Vector3(-50, 1200, 500);
            Vector3 top = new Vector3(-50, 900, 520);
            Vector3 centroid = new Vector3(-50, 1000, 500);
            
            // Unit axis directions: dtip points along -y because the tip lies below the centroid,
            // and dbutt points the other way.
            Vector3 dtip = new Vector3(0, -1, 0);
            Vector3 dbutt = new Vector3(0, 1, 0);
            Vector3 dtop = new Vector3(0, 0, 1);
            Vector3 dyaw = new Vector3(1, 0, 0);
            
            // define the display points
            Vector3[] dscreen = new Vector3[]
            {
                new Vector3(0,0,0),
                new Vector3(200,0,0),
                new Vector3(0,-150,0),
                new Vector3(200,-150,0)
            };
            
			// get the presence
			TrackedPresence p = space.GetPresence("TestSubject");
			
			// set presence visibility
			p.IsVisible = true;
			
			// set presence transform based on centroid first
			p.LocalTransform = Matrix.Translation(LocalTransform.Apply(centroid)) * Matrix.AxisRotation(Angle.Angle0Degrees, LocalTransform.Apply(dyaw, true));
			
            // set our main visibility and confidence values
            DecoratorUpdateArgs args = new DecoratorUpdateArgs();
            args.Source = this;
            args.IsAbsolute = true;
            // Confidence is a flat 1 here, not scaled by the module confidence.
            args.Confidence = 1;
            args.IsVisible = true;
			
			// set the location
			LocationDecorator loc = p.GetDecorator(typeof(LocationDecorator)) as LocationDecorator;
			loc.Update(args, LocalTransform.Apply(centroid));
				
			// set the markers
			MarkerDecorator markers = p.GetDecorator(typeof(MarkerDecorator)) as MarkerDecorator;
            markers.Update(args, "Tip", LocalTransform.Apply(tip));
            markers.Update(args, "Butt", LocalTransform.Apply(butt));
            markers.Update(args, "Top", LocalTransform.Apply(top));
			
			// set the pointers
            PointerDecorator pointers = p.GetDecorator(typeof(PointerDecorator)) as PointerDecorator;
            pointers.Update(args, "Front", LocalTransform.Apply(tip), LocalTransform.Apply(dtip, true));
            pointers.Update(args, "Back", LocalTransform.Apply(butt), LocalTransform.Apply(dbutt, true));
            pointers.Update(args, "Lateral", LocalTransform.Apply(top), LocalTransform.Apply(dtop, true));
                
            // set the pose
            PoseDecorator pose = p.GetDecorator(typeof(PoseDecorator)) as PoseDecorator;
            pose.UpdateStick(args, "Tip to Butt", LocalTransform.Apply(tip), LocalTransform.Apply(butt));
            pose.UpdateStick(args, "Tip to Top", LocalTransform.Apply(tip), LocalTransform.Apply(top));
            pose.UpdateStick(args, "Butt to Top", LocalTransform.Apply(butt), LocalTransform.Apply(top));
            
            // set the rotation
            RotationDecorator rot = p.GetDecorator(typeof(RotationDecorator)) as RotationDecorator;
            rot.Update(args, LocalTransform.Apply(dyaw, true), Angle.Angle0Degrees);
            
            // set the orientation
            OrientationDecorator orientation = p.GetDecorator(typeof(OrientationDecorator)) as OrientationDecorator;
            // This call supplies three angles instead of the two marker edge vectors used for real
            // subjects.
            orientation.Update(args, Angle.Angle0Degrees, Angle.Angle180Degrees, Angle.Angle0Degrees);
            
            // set the displays
            DisplayDecorator display = p.GetDecorator(typeof(DisplayDecorator)) as DisplayDecorator;
            // The screen is a 200 by 150 rectangle in the same corner order as real displays,
            // mapped through LocalTransform only, without a root inverse.
            display.Update(args, "Screen", LocalTransform.Apply(dscreen));
		}

        #region Module Implementation

        /// <summary>
        /// Settings are defined with defaults before they are read. IPAddress.Parse and int.Parse
        /// throw on a malformed stored ip or port, so such a value makes initialization fail here.
        /// </summary>
        protected override void OnInitialize()
        {
            // define settings
            DefineSetting("ip", "127.0.0.1");
            DefineSetting("port", "800");
            DefineSetting("nexuspath", Application.StartupPath);
            DefineSetting("vskpath", "");

            // assign property page
            propertypage = new ViconPropertyPage(this);
            
            conn = new ViconConnection();
            conn.IP = IPAddress.Parse(Settings["ip"]);
            conn.Port = int.Parse(Settings["port"]);
            conn.ConnectionDropped += conn_ConnectionDropped;

			// The processor reads frames from the connection, and its SubjectRemoved event flags
			// the matching presence for removal.
			dataproc = new ViconDataProcessor(this);
			dataproc.DataSource = conn;
			dataproc.SubjectRemoved += dataproc_SubjectRemoved;
			
			// Two -90 degree rotations, about Y and about X; every coordinate written to the space
			// passes through this constant matrix.
			vicontrans = Matrix.RotateY(new Angle(-90, AngleUnit.Degrees)) * Matrix.RotateX(new Angle(-90, AngleUnit.Degrees));
        }
        
        /// <summary>
        /// The problem fields are cleared on each begin, so only requests raised in this run are
        /// linked.
        /// </summary>
        protected override void OnBegin()
        {
            // decide if we need to launch the nexus
            nexusproblem = null;
            connproblem = null;
            // When several Nexus processes run, the first one returned is adopted.
            Process[] processes = Process.GetProcessesByName(NexusExecutableName.Replace(".exe", ""));
            if (processes.Length > 0)
            {
				NexusProcess = processes[0];
            }
            else
            {
                nexusproblem = new NexusProblem(this, "Launch Vicon Nexus", "The Vicon Nexus program is not running!  Click here to launch the application, or detect that you have started it manually.", ModuleRequestSeverity.Problem);
                RaiseRequest(nexusproblem);
            }
            
            // connect to vicon
            conn.Connect();
            if (!conn.IsConnected)
            {
                // nexusproblem is null when Nexus was found, so the connection problem depends on
                // the Nexus problem only when both failed.
                connproblem = new ConnectionProblem(this, "Connect to Vicon Nexus", "Could not establish a connection to the Vicon Nexus.  Click here to try resolving this problem.", ModuleRequestSeverity.Problem, nexusproblem);
                RaiseRequest(connproblem);
            }
            
            // decide if we should announce the vsk lib problem
            if (Settings["vskpath"] == string.Empty)
            {
                // Raised only for an empty path, with the lower Request severity, and not stored
                // in a field.
                VskProblem vskproblem = new VskProblem(this, "Set Vicon Repository Path", "You have not set your VSK repository path yet - a single location on your computer where Vicon Skeleton files used by the Nexus are stored.\n\nSetting this path is important because the ViconInputModule tries to load the corresponding VSK file when it receives data from the Nexus.", ModuleRequestSeverity.Request);
                RaiseRequest(vskproblem);
            }
        }
        
        /// <summary>
        /// Assigning null through the setter removes the Exited handler, so a later Nexus exit no
        /// longer reaches this module.
        /// </summary>
        protected override void OnEnd()
        {
            // end the stream
            conn.Disconnect();
            
            // let go of the Nexus
            NexusProcess = null;
        }

        /// <summary>
        /// Only the data processor is disposed here.
        /// </summary>
        public override void OnDispose()
        {
            dataproc.Dispose();
        }

        /// <summary>
        /// Order matters: the process check and Refresh come first, then the connection check, then
        /// polling, so subjects are pushed only after the newest frames are read.
        /// </summary>
        protected override void OnUpdate(ProximitySpace space)
        {
            // do nothing if nexus not present
            if (nexusprocess == null)
            {
                return;
            }
            
            // Process.Refresh discards cached process information so later reads reflect the
            // current state.
            nexusprocess.Refresh();
            
            // do nothing if connection is not present
            if (!conn.IsConnected)
            {
                return;
            }
            
            // process incoming frames of data
            conn.PollUpdates();
            
            // update the space based on our current data
            foreach (ViconSubject sub in dataproc.Subjects)
            {
            	// Subjects are taken from the data processor, which the poll above has just fed.
            	UpdateFromSubject(space, sub);
            }
        }
        
        /// <summary>
        /// Intentionally empty: no module-specific rendering.
        /// </summary>
        protected override void OnRender(IRenderMediator r)
        {
            // we just borrow Subject node rendering
        }
        
		/// <summary>
		/// Both icon methods use the same four keys; the "stick" key maps to the strut image.
		/// </summary>
		[Description("Gets the list of 16x16 icons for nodes specific to this module.")]
		public override Dictionary<string, Image> GetSmallNodeIcons()
		{
			Dictionary<string, Image> dict = new Dictionary<string, Image>();
			dict.Add("marker", Resources.marker_16x16);
			dict.Add("stick", Resources.strut_16x16);
			dict.Add("pointer", Resources.pointer_16x16);
			dict.Add("joint", Resources.joint_16x16);
			return dict;
		}
		
		[Description("Gets the list of medium icons for nodes specific to this module.")]
		public override Dictionary<string, Image> GetMediumNodeIcons()
		{
			Dictionary<string, Image> dict = new Dictionary<string, Image>();
			dict.Add("marker", Resources.marker);
			dict.Add("stick", Resources.strut);
			dict.Add("pointer", Resources.pointer);
			dict.Add("joint", Resources.joint);
			return dict;
		}

        /// <summary>
        /// Return an array of menu items representing actions users can take.
        /// These will be consolidated with the primary menu GUI.
        /// </summary>
        public override ToolStripItem[] GetMenuItems()
        {
            List<ToolStripItem> items = new List<ToolStripItem>();
            
            // The menu and the toolbar share the same three click handlers.
            items.Add(MakeMenuItem("Refresh Subjects", Resources.sym_refresh, miRefresh_Click));
            items.Add(MakeMenuItem("Open VSK Folder", Resources.sym_open, miOpen_Click));
            items.Add(MakeMenuItem("VSK Editor", Resources.sym_edit, miEditor_Click));
            
            return items.ToArray();
        }



        /// <summary>
        /// Returns an array of toolbars representing actions users can take.
        /// Each toolbar will be added to the main application GUI.
        /// </summary>
        public override ToolStrip[] GetToolbars()
        {
            ToolStrip tb = new ToolStrip();
            // Including the module ID keeps toolbar names distinct between module instances.
            tb.Name = "Main_" + this.ID.ToString();
            tb.Tag = "Vicon";
            tb.Height = 25;
            tb.Items.Add(new ToolStripMenuItem("Refresh Subjects", Resources.sym_refresh, miRefresh_Click));
            tb.Items.Add(new ToolStripMenuItem("Open VSK Folder", Resources.sym_open, miOpen_Click));
            tb.Items.Add(new ToolStripMenuItem("VSK Editor", Resources.sym_edit, miEditor_Click));
            
            // The cast holds because all three items added above are ToolStripMenuItem.
            foreach (ToolStripMenuItem i in tb.Items)
            {
                i.ToolTipText = i.Text;
                // Image-only buttons, so the text is shown through the tooltip instead.
                i.DisplayStyle = ToolStripItemDisplayStyle.Image;
                i.Size = new Size(23, 22);
            }
            
            return new ToolStrip[] { tb };
        }

        #endregion
        #region Event Handlers

        
        void dataproc_SubjectRemoved(ViconDataProcessor sender, ViconSubject subject)
        {
            // Subject names are also the presence names used in UpdateFromSubject, so this flags
            // the matching presence.
            FlagRemoval(subject.Name);
        }

        /// <summary>
        /// The process is disposed and cleared here, so OnUpdate skips all work until a new process
        /// is assigned.
        /// </summary>
        void nexusprocess_Exited(object sender, EventArgs e)
        {
            // invalidate the process
            nexusprocess.Dispose();
            nexusprocess = null;
            
            // let the user know about this problem
            nexusproblem = new NexusProblem(this, "Launch Vicon Nexus", "The Nexus program appears to have been closed.  Click here to re-launch it, or detect that it has been launched.", ModuleRequestSeverity.Problem);
            
            // add a dependency on the last epoch's solution if there is one
            if (connproblem != null && !connproblem.IsComplete)
            {
                // A connection problem still open from before is made to depend on this new Nexus
                // problem.
                connproblem.AddDependency(nexusproblem);
            }

            RaiseRequest(nexusproblem);
        }
        
        /// <summary>
        /// ex.Message is placed in the user-facing text.
        /// </summary>
        void conn_ConnectionDropped(ViconConnection conn, Exception ex)
        {
            // let the user know about this problem
            connproblem = new ConnectionProblem(this, "Reconnect to Vicon Nexus", "The connection to the Nexus was lost due to the following error:\n \n" + ex.Message + "\n \nClick here to attempt to re-establish the connection.", ModuleRequestSeverity.Problem);
            
            // add a dependency on the last epoch's solution if there is one
            if (nexusproblem != null && !nexusproblem.IsComplete)
            {
                // Here the new connection problem depends on a Nexus problem that is still open.
                connproblem.AddDependency(nexusproblem);
            }

            RaiseRequest(connproblem);
        }

        #endregion
        #region Menu Operations
		/// <summary>
		/// An open connection is closed and reopened; a closed one is simply opened.
		/// </summary>
		void miRefresh_Click(object sender, EventArgs e)
		{
            if (conn.IsConnected)
            {
                conn.Disconnect();
                conn.Connect();
            }
            else
            {
                conn.Connect();
            }
		}
		
		/// <summary>
		/// The VSK path is given as the file name of a new process.
		/// </summary>
		public void miOpen_Click(object sender, EventArgs e)
		{
			if (VSKPath == string.Empty)
			{
				MessageBox.Show("Please specify the path of the VSK Library!", "VSK Path Required", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			Process p = new Process();
			p.StartInfo.FileName = VSKPath;
			p.Start();
		}
		
		public void miEditor_Click(object sender, EventArgs e)
		{
			if (VSKPath == string.Empty)
			{
				MessageBox.Show("Please specify the path of the VSK Library!", "VSK Path Required", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			
			// A single editor is created once and then refreshed and shown on each click.
			if (vskedit == null)
			{
				vskedit = new VskEditor(this);
			}
			
			vskedit.RefreshState();
			vskedit.Show();
		}
        #endregion
        #region ITransformNode Members

        /// <summary>
        /// Identity global transform, no parent, itself as root and depth 1 make this the top of
        /// its transform chain.
        /// </summary>
        public Matrix GlobalTransform
        {
            get { return Matrix.Identity(4); }
        }

        public ITransformNode TransformParent
        {
            get { return null; }
        }

        public Matrix LocalTransform
        {
            get { return vicontrans; }
        }

        public ITransformNode TransformRoot
        {
            get { return this; }
        }

        public int TransformDepth
        {
            get { return 1; }
        }

        #endregion
    }
}
