using System.ComponentModel;

using ProximityToolkit.Module;

namespace ProximityToolkit.Presence
{
  /// <summary>
  /// Argument information about an update for the decorator objects
  /// before they are processed.
  /// </summary>
  [Description("A collection of common arguments passed to a decorator during an update.")]
  public class DecoratorUpdateArgs
  {
    #region Constructors
    
    /// <summary>
    /// Initializes a new instance of the DecoratorUpdateArgs class.
    /// </summary>
    public DecoratorUpdateArgs()
    {

    }

    /// <summary>
    /// Initializes a new instance of the DecoratorUpdateArgs class.
    /// </summary>
    /// <param name="src">Source input module.</param>
    /// <param name="conf">Confidence value.</param>
    /// <param name="abs">Absolute/relative value.</param>
    /// <param name="vis">Visible value.</param>
    public DecoratorUpdateArgs(ProximityInputModule src, float conf,
      bool abs, bool vis)
    {
      // Fields are public and assigned straight from the arguments with no range check on
      // Confidence.
      Source = src;
      Confidence = conf;
      IsAbsolute = abs;
      IsVisible = vis;
    }

    #endregion
    
    #region Public Varaibles

    /// <summary>Source for the update.</summary>
    [Description("The source input module for the update.")]
    public ProximityInputModule Source;

    /// <summary>The confidence factor of the update data.</summary>
    [Description("The confidence factor of the update data.")]
    public float Confidence;

    /// <summary>If the update values are absolute or relative.</summary>
    [Description("Whether coordinates for this update are absolute or relative.")]
    public bool IsAbsolute;

    /// <summary>The decorators visible state.</summary>
    [Description("Whether the presence is detected.")]
    public bool IsVisible;
    
    #endregion
  }
}
