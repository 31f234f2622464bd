using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ProximityToolkit;
using ProximityToolkit.Presence;

using ProximityToolkit.Module;

namespace ProximityServer.Controls
{
    public partial class CaptureInput : UserControl
    {
		/// <summary>
		/// Fires when the value of this input has changed.
		/// </summary>
		public event EventHandler ValueUpdated;

		/// <summary>
		/// Fires when the capture mode is changed
		/// </summary>
		public event EventHandler ModeUpdated;

		/// <summary>
		/// Attempts to capture highly specific information from the hosted monitoring object.
		/// </summary>
		/// <remarks>
		/// If all else fails, information will be pulled from the Value property of the host.
		/// </remarks>
		public event ValueCapturedHandler ValueCaptured;

		/// <summary>
		/// Instantiates an instance of this capture input.
		/// </summary>
        public CaptureInput()
        {
            InitializeComponent();

			// Under the Visual Studio designer host, the slot is left without a value type.
			if (Application.ExecutablePath.EndsWith("devenv.exe")==true)
				return;

			monitoringSlot1.ValueType = typeof(Vector3);				
		}

		/// <summary>
		/// Resolves the propertyType for purposes of saving/exporting data.
		/// </summary>
		public string PropertyType
		{
			get
			{
				return this.monitoringSlot1.PropertyType;
			}
			set
			{
				this.monitoringSlot1.PropertyType = value;
			}
		}

		/// <summary>
		/// Access the slot this input is using
		/// </summary>
		public MonitoringSlot Slot
		{
			get
			{
				return this.monitoringSlot1;
			}
		}	
				
		/// <summary>
		/// The delay between capture and value update.
		/// </summary>
		public int CountDown
		{
			get
			{
				return this.countdown;
			}
		}

		/// <summary>
		/// Specifies whether we are current counting down to a value capture.
		/// </summary>
		public bool IsCounting
		{
			get
			{
				return this.tmrCountdown.Enabled;
			}
		}

		/// <summary>
		/// Specifies whether we are updating the current value to match the monitor.
		/// </summary>
		public bool IsFollowing
		{
			get
			{
				return this.liContinuous.Checked;
			}
		}
		
		/// <summary>
		/// Resolves the current input value.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Vector3 Value
		{
			get
			{
				return this.v3iValue.Value;
			}
			set
			{
				this.v3iValue.Value = value;
			}
		}
				
		/// <summary>
		/// Specifies whether we want just the raw value, or the complete monitor.
		/// </summary>
		public bool PassValueOnly
		{
			get
			{
				// Passing the value only is expressed as the slot having no value type.
				return this.monitoringSlot1.ValueType == null;
			}
			set
			{
				if (value == true)
					this.monitoringSlot1.ValueType = null;
				else
					this.monitoringSlot1.ValueType = typeof(Vector3);
			}
		}
	
		/// <summary>
		/// Updates the value, optionally notifying subscribers.
		/// </summary>
		/// <param name="value">The new value of the input.</param>
		/// <param name="notify">Specifies whether a value changed event should be thrown to subscribers.</param>
		public void SetValue(Vector3 value, bool notify)
		{
			this.v3iValue.SetValue(value, notify);
		}

		/// <summary>
		/// Starts the capture timer.
		/// </summary>
		public void StartTimer()
		{
			this.curcount = this.countdown;

			this.btnCapture.ForeColor = System.Drawing.Color.Red;
			this.btnCapture.Image = null;
			this.btnCapture.Text = curcount.ToString();

			// Counts of 10 and above use a 6pt font and shorter counts use 8pt, so two digits fit
			// the 24px-wide button.
			this.btnCapture.Font = curcount > 9 ? new Font(this.Font.FontFamily, 6) : new Font(this.Font.FontFamily, 8);

			this.tmrCountdown.Start();

			if (this.ModeUpdated != null)
				this.ModeUpdated(this, new EventArgs());
		}

		int countdown = 5;
		int curcount;

		/// <summary>
		/// Ends a countdown/continuous update
		/// </summary>
		public void StopTimer()
		{
			this.tmrCountdown.Stop();
			this.btnCapture.ForeColor = SystemColors.ControlText;
			this.btnCapture.Image = Properties.Resources.capture_16x16;
			// The count shown while counting down is taken off again.
			this.btnCapture.Text = "";

			if (this.ModeUpdated != null)
				this.ModeUpdated(this, new EventArgs());
		}

		private void slot_MonitorChanged(object sender, EventArgs e)
		{			
			// Capturing is possible only while a monitor is attached.
			this.btnCapture.Enabled = this.monitoringSlot1.Monitor != null;
		}

        private void tmrCountdown_Tick(object sender, EventArgs e)
        {
			// The timer ticks once per second. With countdown 5, the button shows 5, 4, 3, 2, 1
			// and the capture fires on the fifth tick.
			curcount--;
			if (curcount <= 0)
			{
				// The timer is stopped first so the capture runs once and the button icon is
				// restored. PerformClick reuses liNow_Click, which also raises ValueUpdated.
				this.StopTimer();
				this.liNow.PerformClick();
			}
			else
			{
				this.btnCapture.Text = curcount.ToString();
				Font old = this.btnCapture.Font;
				this.btnCapture.Font = curcount > 9 ? new Font(this.Font.FontFamily, 6) : new Font(this.Font.FontFamily, 8);
				old.Dispose();
			}            
        }

		/// <summary>
		/// Will cancel continuous updates, if active
		/// </summary>
		/// <returns>True if the follow continuous was cancelled (need not process capture)</returns>
		public bool StopFollowing()
		{
			if (this.liContinuous.Checked == true)
			{
				this.liContinuous.Checked = false;
				this.btnCapture.Image = Properties.Resources.capture_16x16;

				if (this.ModeUpdated != null)
					this.ModeUpdated(this, new EventArgs());

				return true;
			}

			return false;
		}

        private void btnCapture_Click(object sender, EventArgs e)
        {	
			// A click first ends continuous mode, then cancels a running countdown. Only when
			// neither is active does it open the capture menu.
			if (this.StopFollowing())
				return;

            if (tmrCountdown.Enabled == true)
            {
                this.StopTimer();
                return;
            }

			// This is the button's bottom-left corner in screen coordinates, so the menu drops
			// down just below it.
			Point pos = this.btnCapture.PointToScreen(
				new Point(
					0, 
					this.btnCapture.Height));

			this.contextMenuStrip1.Show(pos);
        }

        private void slot_InputUpdated(MonitoringSlot sender, PresenceBase presence)
        {
			if (this.Enabled == true && // screen has control
				this.liContinuous.Checked == true && // that one option
				this.monitoringSlot1.Monitor != null) // we have data
			{
				Vector3 value;

				// A ValueCaptured handler takes priority. Without one, Monitor.Value must hold a
				// Vector3, or the cast throws.
				if (this.ValueCaptured != null)
					value = this.ValueCaptured(this, this.monitoringSlot1.Monitor);
				else
					value = (Vector3)this.monitoringSlot1.Monitor.Value;

				// The value is set through ModuleManager.ThreadSafeControlCall instead of being
				// assigned directly. This handler runs on tracking updates, not on UI input.
				ModuleManager.ThreadSafeControlCall(this.v3iValue, "Value", value);
			}
        }

        private void v3iValue_ValueUpdated(object sender, EventArgs e)
        {
			if (this.ValueUpdated != null)
				ValueUpdated(this, new EventArgs());
        }

		private void liCountdown_Click(object sender, EventArgs e)
		{
			// Choosing a countdown always ends continuous mode. Choosing one while another is
			// running stops it rather than restarting.
			this.liContinuous.Checked = false;
			if (this.tmrCountdown.Enabled == true)
			{
				this.StopTimer();
				return;
			}

			this.curcount = 0;
			// Each menu item's Tag holds its seconds as text: "5", "10" or "30".
			this.countdown = Int32.Parse(((ToolStripMenuItem)sender).Tag.ToString());
			this.StartTimer();
		}

		private void liNow_Click(object sender, EventArgs e)
		{			
			Vector3 value;

			if (this.ValueCaptured != null)
				value = this.ValueCaptured(this, this.monitoringSlot1.Monitor);
			else
				value = (Vector3)this.monitoringSlot1.Monitor.Value;

			this.v3iValue.Value = value;

			if (this.ValueUpdated != null)
				this.ValueUpdated(this, new EventArgs());
		}

		private void liContinuous_Click(object sender, EventArgs e)
		{
			// CheckOnClick has already toggled Checked by the time Click runs, so this reflects
			// the new state.
			this.btnCapture.Image = this.liContinuous.Checked == true ? Properties.Resources.record_small : Properties.Resources.capture_16x16;
			if (this.ModeUpdated != null)
				this.ModeUpdated(this, new EventArgs());
		}                      
    }
}
