using System;

namespace ProximityToolkit.Collision
{
    /// <summary>
    /// Base class for collision objects.
    /// </summary>
    [System.ComponentModel.Description("Base class for collision objects.")]
    public abstract class CollisionBase : ITransformNode, ICollidible, ICloneable
    {
        /// <summary>
        /// Parent whose combined transform is applied before this node's own; null makes this node
        /// a root.
        /// </summary>
        protected ITransformNode transformparent;
        protected Matrix localtransform;

        /// <summary>
        /// Creates a new instance of the CollisionBase class.
        /// </summary>
        /// <param name="parent">The parent node in the transformation hierarchy.</param>
        public CollisionBase(ITransformNode parent)
        {
            transformparent = parent;
        }

        private Type collisiontype = null;
        /// <summary>
        /// Returns the class type of the collision object representing this object.  This may simply return the type of this object.
        /// </summary>
        [System.ComponentModel.Description("Returns the class type of the collision object representing this object.  This may simply return the type of this object.")]
        public Type CollisionType
        {
            get
            {
                // Null means this object is its own collision volume, so the dispatcher looks up
                // overloads by the concrete runtime type.
                if (collisiontype == null)
                {
                    //if this object should be its own collision volume, return the concrete typeof.
                    return this.GetType();
                }
                else
                {
                    //if matching object exists, return that type.
                    return collisiontype;
                }
            }
            set
            {
                // Null clears any override and restores the concrete-type default.
                if (value == null)
                {
                    collisiontype = value;
                }
                else
                {
                    // Only a proper base type other than CollisionBase is accepted, so every type
                    // stored here still has a DetectCollision overload the object can be passed
                    // to. Setting its own type fails because IsSubclassOf is false for the type
                    // itself.
                    if (this.GetType().IsSubclassOf(value) && value != typeof(CollisionBase))
                    {
                        collisiontype = value;
                    }
                    else
                    {
                        throw new Exception(this.GetType().Name + " is not derived from " + value.Name + "!");
                    }
                }
            }
        }
        /// <summary>
        /// Returns the collision object representing this object.  This may simply return this object.
        /// </summary>
        [System.ComponentModel.Description("Returns the collision object representing this object.  This may simply return this object.")]
        public ICollidible CollisionObject
        {
            get
            {
                //as a base class, this returns itself.  derived objects may override.
                return this;
            }
        }

        private string name = "";
        /// <summary>
        /// A developer-defined name for this collision volume.
        /// </summary>
        [System.ComponentModel.Description("A developer-defined name for this collision volume.")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// The over all transformation effect that parent nodes have on this node.
        /// </summary>
        [System.ComponentModel.Description("The over all transformation effect that parent nodes have on this node.")]
        public Matrix GlobalTransform
        {
            // Folds the parent's global and local transforms, recursing up to the root, where the
            // identity matrix ends the chain. This node's own LocalTransform is not included,
            // because it applies only to children.
            get
            {
                if (this.TransformParent != null)
                    return (this.TransformParent.GlobalTransform * this.TransformParent.LocalTransform);
                else
                    return Matrix.Identity(4);
            }
        }
        /// <summary>
        /// The parent node to this node in the transformation hierarchy.
        /// </summary>
        [System.ComponentModel.Description("The parent node to this node in the transformation hierarchy.")]
        public ITransformNode TransformParent
        {
            get
            {
                return transformparent;
            }
            set
            {
                transformparent = value;
            }
        }

        /// <summary>
        /// The relative transformation effect that this node has on child nodes.
        /// </summary>
        [System.ComponentModel.Description("The relative transformation effect that this node has on child nodes.")]
        public Matrix LocalTransform
        {
            get
            {
                return localtransform;
            }
            set
            {
                localtransform = value;
            }
        }

        /// <summary>
        /// Finds the properties of the collision with another collidible object.
        /// </summary>
        /// <param name="obj">The second collidible object to find collision with.</param>
        /// <returns>A CollisionDetails object describing the collision found between the two objects.</returns>
        [System.ComponentModel.Description("Finds the properties of the collision with another collidible object.")]
        public virtual CollisionDetails CollidesWith(ICollidible obj)
        {
            // The base implementation hands off to CollisionDetails, which chooses a
            // DetectCollision overload by reflection from both CollisionType values.
            return new CollisionDetails(this, obj);
        }

        /// <summary>
        /// Renders the collidible volume.
        /// </summary>
        /// <param name="r">The graphics driver to use for rendering.</param>
        [System.ComponentModel.Description("Renders the collidible volume.")]
        public virtual void RenderCollidible(Visualization.IRenderMediator r)
        {
            //derived object should implement based on type.
        }

        /// <summary>
        /// Clones the collision object.
        /// </summary>
        /// <returns>A clone of the collision object.</returns>
        [System.ComponentModel.Description("Clones the collision object.")]
        public virtual object Clone()
        {
            // Derived volumes that support copying must override this. Calling it on a type that
            // does not throws.
            throw new NotImplementedException("This method is not implemented.");
        }

        /// <summary>
        /// Clones the collision object.
        /// </summary>
        /// <param name="trans">The transformation to apply to the cloned volume.</param>
        /// <returns>A clone of the collision object with the desired transformation.</returns>
        [System.ComponentModel.Description("Clones the collision object.")]
        public virtual ICollidible Clone(Matrix trans)
        {
            // Same rule as Clone(): each derived volume must supply its own transformed copy.
            throw new NotImplementedException("This method is not implemented.");
        }
    }
}
