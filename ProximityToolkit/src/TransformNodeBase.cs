using System.Linq;

namespace ProximityToolkit
{
    /// <summary>
    /// Base for nodes in a tree of reference frames; each node holds a transform relative to its
    /// parent, and the chain of parents defines the node's global frame.
    /// </summary>
    public abstract class TransformNodeBase : ITransformNode
    {
        protected ITransformNode transformparent = null;	
        protected Matrix localtransform = null;

        public TransformNodeBase(ITransformNode transformparent)
        {
            this.transformparent = transformparent;
            // Start as the 4x4 identity so a new node coincides with its parent's frame until a
            // local transform is set.
            localtransform = Matrix.Identity(4);
        }

        public Matrix GlobalTransform
        {
            get
            {
                // Either link may be null; the parent's global transform is multiplied on the left
                // so the local transform applies first within the parent's frame.
                if (TransformParent != null && localtransform!=null)
                    return TransformParent.GlobalTransform * localtransform;
                else if (TransformParent != null && localtransform == null)
                    return TransformParent.GlobalTransform;
                else if (TransformParent == null && localtransform != null)
                    return localtransform;
                else
                    return Matrix.Identity(4);
            }
        }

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
        /*
         * Translates position in relation to TransformNodes
         */
        public Vector3 GetCoordinate(Vector3 coord, ITransformNode target)
        {
            return GetCoordinate(coord, this, target);
        }

        /// <summary>
        /// The matrix GetCoordinate applies from one frame to the other: through root space by the
        /// first node's global transform, then by the inverse of the second's, for column vectors.
        /// </summary>
        public static Matrix GetTransformation(ITransformNode fromsystem, ITransformNode tosystem)
        {
            return tosystem.GlobalTransform.Inverse * fromsystem.GlobalTransform;
        }

        /*
         * Translates a vector coordinate from one space to another space.
         * Assumes they, are, both relevant to a common 3d space - certain sensor technologies
         * do not lend themselves to his assumption, e.g. subsystems that can only detect orientation 
         * or the distance between objects.
         */
        public static Vector3 GetCoordinate(Vector3 coord, ITransformNode local, ITransformNode target)
        {
            // A null node stands for the root space; identical nodes need no conversion, even when
            // both are null.
            if (local == target) { return coord; }
            else if (local == null)
            { 

                // Coordinates are column vectors with the matrix on their left; the inverse of the
                // target's global transform maps root-space coordinates into the target's frame.
                return (target.GlobalTransform.Inverse * coord.ToMatrix()).ToVector3();
            }
            else if (target == null)
            {
                // Maps a local coordinate back to root space through the local node's global
                // transform.
                return (local.GlobalTransform * coord.ToMatrix()).ToVector3();
            }
            else // We have a local-relative coordinate, but we want it relative to another target-relative system
            {
                // Goes through root space: first undo the local frame, then apply the target's.
                return (target.GlobalTransform.Inverse * local.GlobalTransform * coord.ToMatrix()).ToVector3();
            }

        } 
    }
}
