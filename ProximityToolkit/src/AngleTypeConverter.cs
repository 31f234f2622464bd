/*
 * Converts text of the form "<number> <unit>" into an Angle. The text is split on spaces, the
 * first part is parsed as a double, and the second part is parsed as an AngleUnit name, ignoring
 * case.
 */
using System;

using System.ComponentModel;

using ProximityToolkit;

namespace ProximityToolkit
{
  public class AngleTypeConverter : System.ComponentModel.StringConverter {
    
    public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType) {
      if (sourceType.Equals(typeof(string))) {
        return true;
      }
      return false;
    }
    
    public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
      if (value.GetType() == typeof(string)) {
        string[] parts = value.ToString().Split(' ');
        // If the number or unit fails to parse, or the text has no second part, an
        // InvalidCastException carrying the input text is raised.
        try {
          return new Angle(double.Parse(parts[0]), (AngleUnit)Enum.Parse(typeof(AngleUnit), parts[1], true));
        }
        catch {
          throw new InvalidCastException(value.ToString());
        }
      }
      else {
        throw new InvalidCastException(value.ToString());
      }
    }

    /// <summary>
    /// Only values that are already Angle instances count as valid, so even a convertible string
    /// returns false here.
    /// </summary>
    public override bool IsValid(System.ComponentModel.ITypeDescriptorContext context, object value) {
      return value is Angle ? true : false;
    }
  }
}
