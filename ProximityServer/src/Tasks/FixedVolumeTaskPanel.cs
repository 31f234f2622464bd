using System.Windows.Forms;

using ProximityToolkit;
using ProximityToolkit.Presence;
using ProximityServer.Controls;

namespace ProximityServer.Tasks
{
    /// <summary>
    /// Defines a volume anew by its points, typed in or captured one by one; on OK the points are
    /// joined into one polygon.
    /// </summary>
    public class FixedVolumeTaskPanel : TaskPanel
    {
        private Volume volume;
        private CaptureInput point;

        public FixedVolumeTaskPanel(Volume volume)
            : base("Define Volume")
        {
            this.volume = volume;
            point = AddPoint("Point:", new Vector3());
            Button add = new Button { Text = "Add Point", AutoSize = true };
            add.Click += (s, e) => volume.Wireframe.AddVertex(point.Value);
            body.Controls.Add(add);
            volume.Wireframe.Clear();
            volume.BeginDefining();
        }

        protected override void OnOK()
        {
            // A fan of triangles from the first point covers the polygon the points outline.
            for (int i = 1; i + 1 < volume.Wireframe.VertexCount; i++)
                volume.Wireframe.AddPolygon(new Wireframe.Polygon { Corners = new int[] { 0, i, i + 1 } });
            volume.EndDefining();
        }

        protected override void OnCancel()
        {
            volume.EndDefining();
        }
    }
}
