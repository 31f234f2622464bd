using System;
using System.Collections.Generic;
using ProximityToolkit;
using ProximityToolkit.Presence;
using ViconInputModule.Data;
using ViconInputModule.Presence;

namespace ProximityToolkit.Presence
{
    /// <summary>
    /// Decorator to represent the position of a presence.
    /// </summary>
    [System.ComponentModel.Description("Decorator to represent the position of a presence.")]
    public class PoseDecorator : DecoratorBase
    {
        /// <summary>
        /// Occurs when a stick is added.
        /// </summary>
        [System.ComponentModel.Description("Occurs when a stick is added.")]
        public event PresenceStickHandler StickAdded;

        /// <summary>
        /// Occurs when a Joint is added.
        /// </summary>
        [System.ComponentModel.Description("Occurs when a Joint is added.")]
        public event PresenceJointHandler JointAdded;

        private DataSet<PresenceStick> sticks = new DataSet<PresenceStick>();
        private DataSet<PresenceJoint> joints = new DataSet<PresenceJoint>();
        
        /// <summary>
        /// The collection of sticks in this decorator.
        /// </summary>
        [System.ComponentModel.Description("The collection of sticks in this decorator.")]
        public IEnumerable<PresenceStick> Sticks
        {
            get { return sticks; }
        }

        /// <summary>
        /// The collection of joints in this decorator.
        /// </summary>
        [System.ComponentModel.Description("The collection of joints in this decorator.")]
        public IEnumerable<PresenceJoint> Joints
        {
            get { return joints; }
        }

        public PoseDecorator(IPresenceNode parent)
            : base(parent, "Skeleton")
        {

        }

        /// <summary>
        /// Gets a new or existing stick by the given name.
        /// </summary>
        [System.ComponentModel.Description("Gets a new or existing stick by the given name.")]
        public PresenceStick GetStick(string name)
        {
            // Names are case-insensitive: lookup and storage both use the lowercased name, so
            // "Arm" and "arm" are the same stick.
            if (sticks.ContainsKey(name.ToLower()))
                return sticks[name.ToLower()];
            else
            {
                // New sticks can only be created inside an update cycle. Looking up an existing
                // stick works at any time.
                if (!IsUpdating)
                    throw new Exception("Cannot modify value outside of update mode.");
                PresenceStick s = new PresenceStick(this, name);
                sticks.AddItem(s.Name.ToLower(), s);
                // The new stick is attached to the node tree before StickAdded fires, so handlers
                // already see it as a child.
                AddNode(s);

                // Always true at this point, because of the check above. The new stick joins the
                // cycle already in progress, so the later Update call on it is accepted.
                if (IsUpdating)
                    s.BeginUpdate();

                if (StickAdded != null)
                    StickAdded(s);

                return s;
            }
        }

        /// <summary>
        /// Gets a new or existing joint by the given name.
        /// </summary>
        [System.ComponentModel.Description("Gets a new or existing joint by the given name.")]
        public PresenceJoint GetJoint(string name)
        {
            // Joints follow the same rules as sticks: names are case-insensitive, and creation is
            // only allowed during an update.
            if (joints.ContainsKey(name.ToLower()))
                return joints[name.ToLower()];
            else
            {
                if (!IsUpdating)
                    throw new Exception("Cannot modify value outside of update mode.");
                PresenceJoint s = new PresenceJoint(this, name);
                joints.AddItem(s.Name.ToLower(), s);
                AddNode(s);

                if (IsUpdating)
                    s.BeginUpdate();

                if (JointAdded != null)
                    JointAdded(s);

                return s;
            }
        }

        /// <summary>
        /// Updates a particular stick in this decorator.
        /// </summary>
        [System.ComponentModel.Description("Updates a particular stick in this decorator.")]
        public bool UpdateStick(DecoratorUpdateArgs args, string stickname, Vector3 pointa, Vector3 pointb)
        {
            // GetStick creates the stick if needed, so this throws when called outside an update
            // with a name that has not been seen.
            PresenceStick stick = GetStick(stickname);
            return stick.Update(args.Confidence, args.IsVisible, args.IsAbsolute, pointa, pointb);
        }

        /// <summary>
        /// Updates a particular joint in this decorator.
        /// </summary>
        [System.ComponentModel.Description("Updates a particular joint in this decorator.")]
        public bool UpdateJoint(DecoratorUpdateArgs args, string jointname, Angle prim, Angle sec, Vector3 axis, Vector3 trans)
        {
            // GetJoint creates the joint if needed, so this throws when called outside an update
            // with a name that has not been seen.
            PresenceJoint joint = GetJoint(jointname);
            return joint.Update(args.Confidence, args.IsVisible, args.IsAbsolute, prim, sec, axis, trans);
        }

        public override string ToString()
        {
            return "Skeleton";
        }
    }
}
