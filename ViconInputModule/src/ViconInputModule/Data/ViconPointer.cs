using ProximityToolkit;
using ProximityToolkit.Presence;
using System;
using System.Drawing;

namespace ViconInputModule.Data
{
    /// <summary>
    /// Defines a pointing ray in a Vicon skeleton.
    /// </summary>
    [System.ComponentModel.Description("Defines a pointing ray in a Vicon skeleton.")]
    public class ViconPointer
    {
        #region Internal Management Mechanics

        /// <summary>
        /// Occurs when the schema has changed and the current segment information is no longer valid.
        /// </summary>
        [System.ComponentModel.Description("Occurs when the schema has changed and the current segment information is no longer valid.")]
        public event EventHandler Invalidated;

        /// <summary>
        /// Holds a touch threshold of its own that TouchDistance never reads or writes;
        /// TouchDistance goes to the definition instead.
        /// </summary>
        public double touchdist;

        #endregion

        #region Public Getters

        /// <summary>
        /// Gets the unique name of the pointer.
        /// </summary>
        [System.ComponentModel.Description("Gets the unique name of the pointer.")]
        public string Name
        {
            // Name, model origin, model direction, touch distance and color all come from the
            // definition passed to the constructor, so two pointers sharing one definition also
            // share these values.
            get { return def.Name; }
        }

        /// <summary>
        /// Returns the pointer's origin position.
        /// </summary>
        [System.ComponentModel.Description("Returns the pointer's origin position.")]
        public Vector3 Location
        {
            // Location and Direction give the latest value from the history properties. Set and
            // MergeUpdate write into those histories, and the skeleton definition's origin and
            // direction are never touched.
            get { return originhist.Value; }
        }

        /// <summary>
        /// Returns the pointer's origin position history.
        /// </summary>
        [System.ComponentModel.Description("Returns the pointer's origin position history.")]
        public Vector3HistoryProperty OriginHistory
        {
            get { return originhist; }
        }

        /// <summary>
        /// The direction of the pointer.
        /// </summary>
        [System.ComponentModel.Description("The direction of the pointer.")]
        public Vector3 Direction
        {
            get { return directionhist.Value; }
        }

        /// <summary>
        /// The pointer's direction history.
        /// </summary>
        [System.ComponentModel.Description("The pointer's direction history.")]
        public Vector3HistoryProperty DirectionHistory
        {
            get { return directionhist; }
        }

        /// <summary>
        /// Gets the pointer's angle of incline from the ground (XY) plane.
        /// </summary>
        [System.ComponentModel.Description("Gets the pointer's angle of incline from the ground (XY) plane.")]
        public Angle InclineAngle
        {
            get { return inclinehist.Value; }
        }

        /// <summary>
        /// Gets the recent history of InclineAngle values.
        /// </summary>
        [System.ComponentModel.Description("Gets the recent history of InclineAngle values.")]
        public AngleHistoryProperty InclineHistory
        {
            get { return inclinehist; }
        }

        /// <summary>
        /// Gets the angle of azimuth about the up (-Z) axis.
        /// </summary>
        [System.ComponentModel.Description("Gets the angle of azimuth about the up (-Z) axis.")]
        public Angle AzimuthAngle
        {
            get { return azimuthhist.Value; }
        }

        /// <summary>
        /// Gets the recent history of AzimuthAngle values.
        /// </summary>
        [System.ComponentModel.Description("Gets the recent history of AzimuthAngle values.")]
        public AngleHistoryProperty AzimuthHistory
        {
            get { return azimuthhist; }
        }

        /// <summary>
        /// Gets the angle of roll about the Direction vector.
        /// </summary>
        [System.ComponentModel.Description("Gets the angle of roll about the Direction vector.")]
        public Angle RollAngle
        {
            // MergeUpdate never writes the roll history, so this value only changes through other
            // code that writes rollhist.
            get { return rollhist.Value; }
        }

        /// <summary>
        /// Gets the recent history of RollAngle values.
        /// </summary>
        [System.ComponentModel.Description("Gets the recent history of RollAngle values.")]
        public AngleHistoryProperty RollHistory
        {
            get { return rollhist; }
        }

        /// <summary>
        /// Gets the origin of the pointer from the Skeleton definition.
        /// </summary>
        [System.ComponentModel.Description("Gets the origin of the pointer from the Skeleton definition.")]
        public Vector3 ModelOrigin
        {
            get { return def.Origin; }
        }

        /// <summary>
        /// Gets the direction of the pointer from the Skeleton definition.
        /// </summary>
        [System.ComponentModel.Description("Gets the direction of the pointer from the Skeleton definition.")]
        public Vector3 ModelDirection
        {
            get { return def.Direction; }
        }

        /// <summary>
        /// Gets or sets the distance threshold to register a touch on this pointer.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the distance threshold to register a touch on this pointer.")]
        public double TouchDistance
        {
            get { return def.TouchDistance; }
            // This setter writes into the shared definition object, so the new threshold applies
            // wherever that definition is used.
            set { def.TouchDistance = value; }
        }

        /// <summary>
        /// The suggested color of the pointer, according to the Skeleton definition.
        /// </summary>
        [System.ComponentModel.Description("The suggested color of the pointer, according to the Skeleton definition.")]
        public Color Color
        {
            get { return def.Color; }
        }

        /// <summary>
        /// Whether the pointer position could be calculated from the current data frame.
        /// </summary>
        [System.ComponentModel.Description("Whether the pointer position could be calculated from the current data frame.")]
        public bool IsVisible
        {
            // A pointer built with a null segment always reports itself as not visible.
            get { return segment != null && segment.IsVisible; }
        }

        #endregion

        #region Public and Internal Access Members

        /// <summary>
        /// Sets the geometric definition of the pointer.
        /// </summary>
        [System.ComponentModel.Description("Sets the geometric definition of the pointer.")]
        public void Set(Vector3 origin, Vector3 direction)
        {
            // Writes only the live origin and direction histories. The incline and azimuth
            // histories are left alone, so after this call they can disagree with Direction.
            originhist.Value = origin;
            directionhist.Value = direction;
        }

        /// <summary>
        /// Gets the raw pointer definition.
        /// </summary>
        [System.ComponentModel.Description("Gets the raw pointer definition.")]
        internal VskPointerDefinition GetDefinition()
        {
            return def;
        }

        /// <summary>
        /// Updates a pointer from data in an existing pointer.
        /// </summary>
        [System.ComponentModel.Description("Updates a pointer from data in an existing pointer.")]
        public void MergeUpdate(IPointer p)
        {
            // Copies the origin, direction, incline and azimuth from the other pointer. The roll
            // history is not copied and keeps whatever value it had.
            originhist.Value = p.Location;
            directionhist.Value = p.Direction;
            inclinehist.Value = p.InclineAngle;
            azimuthhist.Value = p.AzimuthAngle;
        }

        #endregion

        #region Private Data

        /// <summary>
        /// The segment can be null; IsVisible treats a null segment as not visible.
        /// </summary>
        private ViconSegment segment;
        private VskPointerDefinition def;

        private Vector3HistoryProperty originhist = new Vector3HistoryProperty();
        private Vector3HistoryProperty directionhist = new Vector3HistoryProperty();
        private AngleHistoryProperty inclinehist = new AngleHistoryProperty();
        private AngleHistoryProperty azimuthhist = new AngleHistoryProperty();
        private AngleHistoryProperty rollhist = new AngleHistoryProperty();

        internal ViconPointer(ViconSegment segment, VskPointerDefinition definition)
        {
            this.segment = segment;
            this.def = definition;
        }


        [System.ComponentModel.Description("Marks the data in this object as no longer being valid.")]
        internal void Invalidate()
        {
            // Clears isvalid before raising Invalidated, so handlers already see the pointer as
            // invalid. The flag stays false until FinishUpdate runs.
            isvalid = false;
            if (Invalidated != null)
                Invalidated(this, new EventArgs());
        }

        [System.ComponentModel.Description("Completes the update cycle for this object.")]
        internal void FinishUpdate()
        {
            // Sets the pointer valid again at the end of an update cycle. No event is raised when
            // this happens.
            isvalid = true;
        }

        internal bool isvalid = false;

        #endregion

    }
}
