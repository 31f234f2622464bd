/*
 * Offers two drop slots that take only PresenceBase values and a checklist of relation kinds, all
 * checked at the start. Render resolves each slot to its presence root, merges the checked kinds
 * into one flag value and draws them through a ProximityEventArgs for the pair.
 */
using System.Drawing;
using System.Windows.Forms;

using ProximityToolkit;
using ProximityToolkit.Presence;
using ProximityToolkit.Visualization;

namespace ProximityServer.Controls
{
    /// <summary>
    /// Picks two presences, dragged from the tree, and the relations between them to draw in the
    /// 3D view.
    /// </summary>
    public class RelationSelector : UserControl
    {
        private MonitoringSlot slotA = new MonitoringSlot();
        private MonitoringSlot slotB = new MonitoringSlot();
        private CheckedListBox relations = new CheckedListBox();

        public RelationSelector()
        {
            FlowLayoutPanel slots = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 60 };
            foreach (MonitoringSlot slot in new MonitoringSlot[] { slotA, slotB })
            {
                slot.Size = new Size(100, 40);
                slot.ValueType = typeof(PresenceBase);
                slots.Controls.Add(slot);
            }
            relations.Dock = DockStyle.Fill;
            relations.CheckOnClick = true;
            foreach (RelationType t in new RelationType[] { RelationType.Location, RelationType.Direction, RelationType.Orientation,
                RelationType.Rotation, RelationType.Motion, RelationType.Pointing, RelationType.Collision })
                relations.Items.Add(t, true);
            // Docking is laid out in reverse order of adding. The label added last takes the very
            // top, the slots sit under it, and the list added first fills what is left.
            Controls.Add(relations);
            Controls.Add(slots);
            Controls.Add(new Label { Text = "Relation between:", Dock = DockStyle.Top });
        }

        /// <summary>
        /// Draws the checked relations between the two presences, once both are chosen.
        /// </summary>
        public void Render(IRenderMediator r)
        {
            PresenceBase a = PresenceProperty.GetPresenceRoot(slotA.Monitor);
            PresenceBase b = PresenceProperty.GetPresenceRoot(slotB.Monitor);
            // Nothing is drawn until both slots resolve to a presence.
            if (a == null || b == null) return;
            RelationType rel = RelationType.None;
            // Checked kinds are OR-ed together, so Location and Motion give Location | Motion;
            // with nothing checked the value stays None.
            foreach (RelationType t in relations.CheckedItems) rel |= t;
            new ProximityEventArgs(new RelationPair(a, b), rel).Render(r);
        }
    }
}
