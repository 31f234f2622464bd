/*
 * Tracks a presence's orientation as three angle histories: incline, azimuth and roll. Property
 * setters work only while the decorator is in update mode and throw otherwise. The two Update
 * overloads first run the base update and return false if it fails. They write the histories
 * directly only when the decorator is visible. The vector overload derives the three angles from
 * front and up vectors against the root proximity space's absolute axes, and rendering draws
 * marker points only while selected.
 */
using System;
using System.ComponentModel;
using ProximityToolkit.Visualization;

namespace ProximityToolkit.Presence {
    [Description("Decorator to represent the orientation of a presence.")]
    public class OrientationDecorator : DecoratorBase, IOrientable, IVisible {
        AngleHistoryProperty inclinehist = new AngleHistoryProperty();
        AngleHistoryProperty azimuthhist = new AngleHistoryProperty();
        AngleHistoryProperty rollhist = new AngleHistoryProperty();

        public OrientationDecorator(IPresenceNode parent) : base(parent, "Orientation") {
            // All three histories use the same depth of 3.
            inclinehist.Depth = 3;
            azimuthhist.Depth = 3;
            rollhist.Depth = 3;
        }

        [Description("Gets the angle of the forward direction from the horizontal plane.")]
        public Angle InclineAngle {
            get { return inclinehist.Value; }
            set {
                // Guards writes outside update mode; the Update overloads do not pass through this
                // check because they assign the history objects directly.
                if(!IsUpdating) throw new Exception("Cannot modify value outside of update mode.");
                inclinehist.Value = value;
            }
        }

        [Description("Gets the recent history of incline values.")]
        public AngleHistoryProperty InclineHistory {
            get { return inclinehist; }
        }

        [Description("Gets the angle of the forward direction from the X-axis, about the Y-Axis.")]
        public Angle AzimuthAngle {
            get { return azimuthhist.Value; }
            set {
                if(!IsUpdating) throw new Exception("Cannot modify value outside of update mode.");
                azimuthhist.Value = value;
            }
        }

        [Description("Gets the recent history of azimuth values.")]
        public AngleHistoryProperty AzimuthHistory {
            get { return azimuthhist; }
        }

        [Description("Gets the angle from the upward direction from the Y-Axis.")]
        public Angle RollAngle {
            get { return rollhist.Value; }
            set {
                if(!IsUpdating) throw new Exception("Cannot modify value outside of update mode.");
                rollhist.Value = value;
            }
        }

        [Description("Gets the recent history of roll values.")]
        public AngleHistoryProperty RollHistory {
            get { return rollhist; }
        }

        [Description("Updates the orientation data for this decorator.")]
        public bool Update(DecoratorUpdateArgs args, Angle newincline, Angle newazimuth, Angle newroll) {
            // A failed base update returns false before any angle is touched; when not visible the
            // call still returns true but leaves the histories unchanged.
            if(!Update(args)) return false;

            if(IsVisible) {
                inclinehist.Value = newincline;
                azimuthhist.Value = newazimuth;
                rollhist.Value = newroll;
            }

            return true;
        }

        public bool Update(DecoratorUpdateArgs args, Vector3 front, Vector3 up) {
            if(!Update(args)) return false;

            if(IsVisible) {
                Angle incline, azimuth, roll;

                // The root ProximitySpace supplies the reference axes; if none is found the method
                // returns false even though the base update has already run.
                ProximitySpace ps = (ProximitySpace)GetNodeRoot(typeof(ProximitySpace));
                if(ps == null) return false;

                // Angles are measured against the space's absolute front, up and right directions,
                // so they follow that space's orientation.
                Vector3.GetInclineAzimuthRoll(ps.AbsFront, ps.AbsUp, ps.AbsRight, front, up, out incline, out azimuth, out roll);
                inclinehist.Value = incline;
                azimuthhist.Value = azimuth;
                rollhist.Value = roll;
            }

            return true;
        }

        public override string ToString() {
            return "Orientation";
        }

        [Description("Callback that renders a visualization of this decorator's attributes.")]
        protected override void OnRender(IRenderMediator r) {
            // Only a selected decorator draws: three white points at the origin, first under the
            // inverse global transform, then after translating by the global transform's
            // translation, and last in the original frame once PopMatrix restores the stack.
            if(Selected) {
                r.SetLineWidth(2f);
                r.SetPointSize(25);
                r.SetColor(System.Drawing.Color.White);

                r.PushMatrix();
                r.MultMatrix(GlobalTransform.Inverse);
                r.DrawPoint(new Vector3(0, 0, 0));
                r.Translate(Matrix.GetTranslation(this.GlobalTransform));
                r.DrawPoint(new Vector3(0, 0, 0));
                r.PopMatrix();
                r.DrawPoint(new Vector3(0, 0, 0));

            }
        }
    }
}
