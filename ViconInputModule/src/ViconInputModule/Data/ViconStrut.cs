using System;
using System.ComponentModel;

namespace ViconInputModule.Data
{
    /// <summary>
	/// A simple structure which encapsulates a single strut in a Vicon scene.
	/// </summary>
	public class ViconStrut
	{
        /// <summary>
        /// Backing delegate for Invalidated; add and remove lock on this instance, so changes to
        /// the handler list from several threads are serialised.
        /// </summary>
        private EventHandler invalidated;

        /// <summary>
        /// Raised when the schema changes and the current model is no longer valid.
        /// </summary>
        [Description("Occurs when the schema has changed and the current marker information is no longer valid.")]
        public event EventHandler Invalidated
        {
            /// <summary>
            /// Called when an event is attached.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            { invalidated += value; }

            /// <summary>
            /// Called when an event is detached.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            { invalidated -= value; }
        }

        /// <summary>
        /// The name of the strut.
        /// </summary>
        protected string name = "";

        /// <summary>
        /// Bool value signifying that the strut is/not currently visible
        /// </summary>
        protected bool isvisible = false;

        /// <summary>
        /// The assigned color of the strut.
        /// </summary>
        private System.Drawing.Color color = System.Drawing.Color.Red;

        /// <summary>
        /// Bool value signifying that the strut is/is not still valid.
        /// </summary>
        internal bool isvalid = true;

		
		/// <summary>
        /// Gets the name of the strut.
        /// </summary>
		[Description("Gets the name of the strut.")]
		public string Name
        {
			get { return this.name; }
		}

        /// <summary>
        /// Gets whether the strut is visible.
        /// </summary>
        public bool IsVisible
        {
            // Stays false until FinishUpdate has run once, because the field starts false and only
            // FinishUpdate assigns it.
            get { return this.isvisible; }
        }


        /// <summary>
        /// Gets the color of the strut.
        /// </summary>
        public System.Drawing.Color Color
        {
            get { return this.color; }
        }

        /// <summary>
        /// Gets the first marker of the strut
        /// </summary>
        public ViconMarker MarkerA
        {
            // Returns whatever marker the constructor received; a null marker is only noticed when
            // FinishUpdate reads it.
            get { return m1; }
        }

        /// <summary>
        /// Gets the second marker of the strut
        /// </summary>
        public ViconMarker MarkerB
        {
            get { return m2; }
        }

        /// <summary>
        /// Finishes the update on the strut, making it usable.
        /// </summary>
        internal void FinishUpdate()
        {
            //revalidate the strut
            isvisible = (m1.IsVisible && m2.IsVisible);
            // Visibility is recomputed from both markers each time, so a strut with one hidden
            // marker reports not visible even after it is valid again.
            isvalid = true;
        }
        /// <summary>
        /// Invalidates the strut and raises the <see cref="Invalidated"/> event.
        /// </summary>
        internal void Invalidate()
        {
            // The flag is cleared before listeners run, so a handler that reads the strut already
            // sees it as no longer valid.
            isvalid = false;
            // Null when no handler is attached; the read and the call are not under the lock the
            // accessors take, so a concurrent remove can land between them.
            if (invalidated != null)
                invalidated(this, EventArgs.Empty);
        }

        //local variables
        ViconMarker m1, m2;

        /// <summary>
        /// Creates a new strut
        /// </summary>
        /// <param name="parent">Parent of the strut</param>
        /// <param name="m1">First marker of the strut</param>
        /// <param name="m2">Second marker of the strut</param>
        /// <param name="color">Strut color</param>
        public ViconStrut(ProximityToolkit.ITransformNode parent, ViconMarker m1, ViconMarker m2, System.Drawing.Color color)
        {
            // The parent argument is not stored, and the name keeps its empty default, since the
            // constructor never sets it.
            this.color = color;
            this.m1 = m1;
            this.m2 = m2;
        }
    }
}
