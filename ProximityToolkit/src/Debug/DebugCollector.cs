/*
 * Tracks named lists of string keys in one static dictionary shared by all callers, and prints to
 * the console when a key is added to a list that already holds it. Add, Remove, Clear and ClearAll
 * carry Conditional("DEBUG"), so calls to them are dropped from callers compiled without that
 * symbol. Check does not, and prints a list's current keys. The verbose flags only turn on the
 * extra add, remove and clear messages.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.Generic;


namespace ProximityToolkit.Debug
{
  /// <summary>
  /// Adds a list collector that is usually used to check
  /// for overlaps.
  /// </summary>
  [Description("Used to find overlaps in sets.")]
  public class DebugCollector
  {
    /// <summary>Appends a key to the list.</summary>
    [Conditional("DEBUG")]
    [Description("Adds a key to a list.")]
    public static void Add(string name, string key, bool verbose)
    {
      if (lists.ContainsKey(name) == true)
      {
        // A duplicate is reported and not stored again, so each list holds a key at most once; the
        // early return also skips the verbose message.
        if (lists[name].Contains(key))
        {
          Console.WriteLine("OVERLAP: \"" + name + "\" <- " + key);
          return;
        }
        else
          lists[name].Add(key);
      }
      else
        lists.Add(name, new List<string>(new string[] { key }));

      if (verbose == true)
      {
        Console.WriteLine("++ADD: \"" + name + "\" <- " + key);
      }
    }

    /// <summary>Removes a key from the list.</summary>
    [Conditional("DEBUG")]
    [Description("Removes a key from a list.")]
    public static void Remove(string name, string key, bool verbose)
    {
      // An unknown list or absent key does nothing and prints nothing.
      if (lists.ContainsKey(name) == true && lists[name].Contains(key))
        lists[name].Remove(key);
      else
        return;

      if (verbose == true)
      {
        Console.WriteLine("--REM: \"" + name + "\" -> " + key);
      }
    }

    /// <summary>Outputs the set.</summary>
    [Description("Outputs the list of keys.")]
    public static void Check(string name)
    {
      // Without DEBUG in the callers, Add calls are dropped, so lists stay empty and Check returns
      // here.
      if (lists.ContainsKey(name) == false)
        return;

      Console.WriteLine("CHECK: \"" + name + "\"");
      foreach (string s in lists[name])
        Console.WriteLine("  " + s);
    }

    /// <summary>Clears a list.</summary>
    [Conditional("DEBUG")]
    [Description("Clears a list.")]
    public static void Clear(string name, bool verbose)
    {
      if (lists.ContainsKey(name) == false)
        return;

      if (verbose == true)
      {
        Console.WriteLine("__CLEAR: \"" + name + "\" at " + lists[name].Count);
      }

      // The whole entry goes, so a later Add starts a fresh list.
      lists.Remove(name);
    }

    /// <summary>Clears all sets.</summary>
    [Conditional("DEBUG")]
    [Description("Clears all lists.")]
    public static void ClearAll(bool verbose)
    {
      lists.Clear();

      if (verbose == true)
      {
        Console.WriteLine("----------");
      }
    }

    /// <summary>The list hash.</summary>
    private static Dictionary<string, List<string>> lists = new Dictionary<string, List<string>>();
  }
}
