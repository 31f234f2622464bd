using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;

using ProximityToolkit.Presence;
using ProximityToolkit.Visualization;
using ProximityToolkit.Collision;
using System.Drawing;

namespace ProximityToolkit
{
  /// <summary>
  /// Event arguments passed when a pointing relation event happens between two presences.
  /// </summary>
  [Description("A collection of Pointing-related attributes.")]
  public class PointingRelationEventArgs
  {
    #region Constructors
    
    /// <summary>
    /// Initializes a new instance of the PointingRelationEventArgs class.
    /// </summary>
    /// <param name="p1">IRelatable to use in the relation.</param>
    /// <param name="p2">IRelatable to use in the relation.</param>
    public PointingRelationEventArgs(IRelatable p1, IRelatable p2)
    {
      // Both presences are stored in the given order, even when pointers are taken from the second
      // one below.
      this.p1 = p1;
      this.p2 = p2;
      this.pointing = p1;

      // Detect where pointer A is pointing at entity B
      object[] pointers = p1.GetRelationInterfaces("IDirectable");
      // The first attempt takes pointers from p1 and the target from p2.
      ICollidible co = (ICollidible)p2.GetRelationInterface("ICollidible");

      // If that pairing is incomplete the roles swap, so pointers may come from PresenceB while
      // PresenceA is the target.
      if (pointers.Length == 0 || co == null)
      {
        pointers = p2.GetRelationInterfaces("IDirectable");
        co = (ICollidible)p1.GetRelationInterface("ICollidible");
        this.pointing = p2;
      }

      // If neither direction gives both a pointer and a collidible, the relation has no entries
      // and Count is 0.
      if (pointers.Length > 0 && co != null)
      {
        foreach (IDirectable di in pointers)
        {
          PointerArgs pa = new PointerArgs(di, co);
          // Names are lowercased as keys, so two pointers whose names differ only in case make
          // Dictionary.Add throw.
          dEntries.Add(di.Name.ToLower(), pa);
          lEntries.Add(pa);
        }
      }
    }
    
    #endregion

    #region Public Properties

    /// <summary>Gets the first presence.</summary>
    [Description("The first presence.")]
    public IRelatable PresenceA { get { return p1; } }

    /// <summary>
    /// Gets the second presence.
    /// </summary>
    [Description("The second presence.")]
    public IRelatable PresenceB { get { return p2; } }

    /// <summary>
    /// Gets the pointer args by an index.
    /// </summary>
    [Description("Gets the pointer args by an index.")]
    public PointerArgs this[int index]
    {
      // An index past the end gives null instead of throwing; a negative index still throws.
      get { return (lEntries.Count > index) ? lEntries[index] : null; }
    }

    /// <summary>
    /// Gets the pointer args by the name of the pointer.
    /// </summary>
    [Description("Gets the pointer args by the name of the pointer.")]
    public PointerArgs this[string key]
    {
      // The name lookup ignores case because both the stored keys and the query are lowercased.
      get { return (dEntries.ContainsKey(key.ToLower())) ? dEntries[key.ToLower()] : null; }
    }

    /// <summary>Gets the arguments of the default pointer.</summary>
    [Description("Gets the args for the default pointer.")]
    public PointerArgs DefaultPointer
    {
      // Null when the relation has no pointers.
      get { return this[0]; }
    }

    /// <summary>Gets the number of pointer entries.</summary>
    [Description("Gets the number of pointer entries.")]
    public int Count
    {
      get { return lEntries.Count; }
    }

    /// <summary>
    /// Gets the list of name keys for each pointer.
    /// </summary>
    [Description("Gets the list of pointer names.")]
    public string[] Keys
    {
      get { return dEntries.Keys.ToArray<string>(); }
    }

    /// <summary>
    /// Checks whether a pointer name exists.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns>True if the pointer name exists.</returns>
    [Description("Checks whether a pointer name exists.")]
    public bool ContainsKey(string key)
    {
      // Keys are stored lowercased, so the name is lowercased as in the string indexer.
      return dEntries.ContainsKey(key.ToLower());
    }
    
    #endregion

    #region Render
    
    /// <summary>
    /// Renders a visualization of the pointing attributes.
    /// </summary>
    /// <param name="r">RenderMediator to use to render the visualization.</param>
    [Description("Renders a visualization of the pointing attributes.")]
    public void Render(IRenderMediator r)
    {
      // The visibility of the presence the pointers belong to decides.
      if (!this.pointing.IsVisible) return;
      // Each pointer gets a cyan point at its origin, then a solid line to the hit point if it
      // points at the target, otherwise a dotted line to the nearest point.
      foreach (PointerArgs pi in lEntries)
      {
        Vector3[] vecs = new Vector3[] { pi.PresenceA.Location };

        r.SetColor(Color.Cyan);
        r.SetPointSize(5f);
        r.SetLineWidth(3f);
        r.DrawPoints(vecs);

        if (pi.PointsAt)
        {
          vecs = new Vector3[] { pi.PresenceA.Location, pi.Intersection };

          r.SetColor(Color.Cyan);
          r.DrawLine(vecs);

          vecs = new Vector3[] { pi.Intersection };
          r.SetColor(Color.Yellow);
          r.DrawPoints(vecs);

          // The circle is drawn in the plane's basis so it lies flat on the surface at the hit
          // point.
          if (pi.PresenceB.CollisionObject is Plane ||
            pi.PresenceB.CollisionObject.GetType().IsSubclassOf(typeof(ProximityToolkit.Collision.Plane)))
          {
            r.SetColor(Color.Cyan);
            r.PushMatrix();
            r.Translate(pi.Intersection);
            r.MultMatrix(((ProximityToolkit.Collision.Plane)pi.PresenceB.CollisionObject).Basis);
            r.DrawCircle((float)r.ScaleFactor * 10.0f);
            r.PopMatrix();
          }
        }
        else if (pi.coldet.NearestPoint.Magnitude > 0)
        {
          vecs = new Vector3[] { pi.PresenceA.Location, pi.coldet.NearestPoint };

          r.SetColor(Color.Cyan);
          r.SetLineWidth(3f);
          // The dotted style is reset to solid right after drawing so later draws on the same
          // mediator are unaffected.
          r.SetDottedLine(2);
          r.DrawLine(vecs);
          r.SetSolidLine();

          vecs = new Vector3[] { pi.coldet.NearestPoint };
          r.SetLineWidth(5f);
          r.DrawPoints(vecs);
        }
      }
    }
    
    #endregion
    
    #region Private Variables
    
    /// <summary>The dictionary pointer arguments.</summary>
    private Dictionary<string, PointerArgs> dEntries = new Dictionary<string, PointerArgs>();

    /// <summary>The list of pointer arguments.</summary>
    private List<PointerArgs> lEntries = new List<PointerArgs>();

    /// <summary>The first presence.</summary>
    private IRelatable p1;

    /// <summary>The second presence.</summary>
    private IRelatable p2;

    /// <summary>The presence whose pointers are used.</summary>
    private IRelatable pointing;
    
    #endregion
  }
}
