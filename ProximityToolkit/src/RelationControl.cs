/*
 * Relates the presences of two PresenceControls. RelationEventArgs builds location args when
 * Location is requested and both presences have ILocatable, marking the relation as Proximity, and
 * builds pointing args whenever Pointing is requested. RelationControl hooks OnUpdated of A and B
 * through Watch. Each update from either one builds new RelationEventArgs from both current
 * presences with the Monitor mask, stores them and raises the events. The handler ignores the
 * presence and args it is given and reads both controls afresh.
 */
using System.ComponentModel;
using System.Windows.Forms;

using ProximityToolkit.Presence;

namespace ProximityToolkit
{
    public delegate void RelationHandler(RelationEventArgs args);
    public delegate void PointingRelationHandler(PointingRelationEventArgs args);

    /// <summary>
    /// The relations between two presences, worked out with the relation event args: the location
    /// relation when both are located, and where the pointers of one point on the other.
    /// </summary>
    [Description("The relations between two presences.")]
    public class RelationEventArgs
    {
        private RelationType relation = RelationType.None;
        private LocationEventArgs location = null;
        private PointingRelationEventArgs pointing = null;

        public RelationEventArgs(PresenceBase a, PresenceBase b, RelationType requested)
        {
            object la, lb;
            // The && chain fetches b's interface only after a's is found, and both must be
            // non-null before the location args are made.
            if ((requested & RelationType.Location) != 0 &&
                (la = a.GetRelationInterface("ILocatable")) != null &&
                (lb = b.GetRelationInterface("ILocatable")) != null)
            {
                location = new LocationEventArgs((ILocatable)la, (ILocatable)lb);
                // Relation here is only ever None or Proximity; computing pointing does not change
                // it.
                relation = RelationType.Proximity;
            }
            if ((requested & RelationType.Pointing) != 0)
                pointing = new PointingRelationEventArgs(a, b);
        }

        [Description("Proximity while both presences are located, otherwise None.")]
        public RelationType Relation { get { return relation; } }

        [Description("The location relation, or null.")]
        public LocationEventArgs ProxemicLocation { get { return location; } }

        [Description("Where the pointers of one presence point on the other, or null.")]
        public PointingRelationEventArgs ProxemicPointing { get { return pointing; } }
    }

    /// <summary>
    /// Designable control, placed in a PresenceManager, that relates the presences of two
    /// PresenceControls: each time either is updated it works out their relation and raises
    /// OnPointingUpdated, then OnUpdated, on the thread the PresenceControls raise theirs.
    /// </summary>
    [Description("Relates the presences of two PresenceControls.")]
    public class RelationControl : UserControl
    {
        private PresenceControl a, b;
        /// <summary>
        /// All requests every relation, so each update computes both location and pointing.
        /// </summary>
        private RelationType monitor = RelationType.All;
        /// <summary>
        /// Null until the first update arrives with both A and B set; until then the read-only
        /// properties return None or null.
        /// </summary>
        private RelationEventArgs lastargs = null;

        [Category("Relation")]
        [Description("Gets or sets the first presence.")]
        public PresenceControl A
        {
            get { return a; }
            // Watch runs before the field changes, so the old control is unhooked; assigning the
            // same control again unhooks it and hooks it once more.
            set { Watch(a, value); a = value; }
        }

        [Category("Relation")]
        [Description("Gets or sets the second presence.")]
        public PresenceControl B
        {
            get { return b; }
            set { Watch(b, value); b = value; }
        }

        [Category("Relation")]
        [Description("Gets or sets the relations worked out.")]
        public RelationType Monitor
        {
            get { return monitor; }
            set { monitor = value; }
        }

        [Browsable(false)]
        public RelationType Relation { get { return lastargs == null ? RelationType.None : lastargs.Relation; } }

        [Browsable(false)]
        public LocationEventArgs ProxemicLocation { get { return lastargs == null ? null : lastargs.ProxemicLocation; } }

        [Browsable(false)]
        public PointingRelationEventArgs ProxemicPointing { get { return lastargs == null ? null : lastargs.ProxemicPointing; } }

        [Category("Relation")]
        [Description("Occurs after OnPointingUpdated, each time the relation is worked out.")]
        public event RelationHandler OnUpdated;

        [Category("Relation")]
        [Description("Occurs each time the pointing relation is worked out.")]
        public event PointingRelationHandler OnPointingUpdated;

        private void Watch(PresenceControl old, PresenceControl control)
        {
            if (old != null) old.OnUpdated -= Presence_OnUpdated;
            // When A and B are the same control it is hooked twice, so each of its updates runs
            // the handler twice.
            if (control != null) control.OnUpdated += Presence_OnUpdated;
        }

        private void Presence_OnUpdated(PresenceBase presence, PresenceEventArgs args)
        {
            // With either side unset the update is ignored and the previous results stay.
            if (a == null || b == null) return;
            // The results are kept before the events, whose handlers may read them from here.
            lastargs = new RelationEventArgs(a.Presence, b.Presence, monitor);
            // Raised only when pointing was computed, which requires Pointing in Monitor.
            if (lastargs.ProxemicPointing != null && OnPointingUpdated != null)
                OnPointingUpdated(lastargs.ProxemicPointing);
            if (OnUpdated != null) OnUpdated(lastargs);
        }
    }
}
