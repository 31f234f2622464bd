/*
 * Carries one pointer's settings, read from a segment's XML, into the ViconPointer that
 * BindSegment builds.
 */
using ProximityToolkit;
using System.Drawing;

namespace ViconInputModule.Data
{
    struct ViconPointerDef
    {
        public string name;
        public Vector3 position;
        public Vector3 direction;
        public double touchdistance;
        public Color color;
    }
}
