using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ProximityServer.Controls {
    /// <summary>
    /// A cache of unique module icons for use in TreeView and ListView nodes.
    /// </summary>
    [Description("Stores module icons for display in the InputTree control.")]
    public class ModuleIconCache {

        /// <summary>
        /// Dictionary for keeping track of the indices in the ImageLists for each icon.
        /// </summary>
        static Dictionary<string, int> indices = new Dictionary<string, int>();

        /// <summary>
        /// ImageList containing all of the 16x16 module icons.  Used by the Small view in the strokes grids.
        /// </summary>
        static ImageList imlSmall = new ImageList();

        /// <summary>
        /// ImageList containing all of the 24x24 module icons.  Used by the Module tree and the Details view in the strokes grids.
        /// </summary>
        static ImageList imlMedium = new ImageList();

        static ModuleIconCache() {
            // If we're running in design mode, don't hook up the icon image lists
            if (Application.ExecutablePath.EndsWith("devenv.exe")) {
                return;
            }

            // Size and depth are set here, before any image is added, because changing them on an
            // ImageList that already holds images discards those images. The 32-bit depth keeps
            // the icons' alpha channel.
            imlSmall.ColorDepth = ColorDepth.Depth32Bit;
            imlSmall.ImageSize = new Size(16, 16);

            imlMedium.ColorDepth = ColorDepth.Depth32Bit;
            imlMedium.ImageSize = new Size(24, 24);
        }

        /// <summary>
        /// An ImageList component containing all of the small (16x16) icons.
        /// </summary>
        [Description("An ImageList component containing all of the small (16x16) icons.")]
        public static ImageList SmallIcons {
            get {
                return imlSmall;
            }
        }

        /// <summary>
        /// An ImageList component containing all of the medium (24x24) icons.
        /// </summary>
        [Description("An ImageList component containing all of the medium (24x24) icons.")]
        public static ImageList MediumIcons {
            get {
                return imlMedium;
            }
        }

        /// <summary>
        /// Adds an icon to the cache.
        /// </summary>
        /// <param name="key">The unique key for which the icon is uniquely stored in the cache.</param>
        /// <param name="imgSmall">The 16x16 icon.</param>
        /// <param name="imgMedium">The 24x24 icon.</param>
        [Description("Adds an icon to the cache.")]
        public static void Add(string key, Image imgSmall, Image imgMedium) {
            // Duplicate keys are ignored, so the first icons added under a key are kept. A null
            // key makes the dictionary throw.
            if (!indices.ContainsKey(key)) {
                // The index comes from the small list only and is reused for the medium list, so
                // both lists must stay in step. Each key adds exactly one image to each, in the
                // same order: the third unique key gets index 2 in both.
                indices.Add(key, imlSmall.Images.Add(imgSmall, Color.Transparent));
                imlMedium.Images.Add(imgMedium);
            }
        }

        /// <summary>
        /// Adds a collection of icons to the cache.
        /// </summary>
        /// <param name="keys">A collection of unique string keys whose values correspond to the icon collections to add.</param>
        /// <param name="smallicons">The 16x16 icons corresponding to the keys.</param>
        /// <param name="mediumicons">The 24x24 icons corresponding to the keys.</param>
        [Description("Adds a collection of icons to the cache.")]
        public static void AddRange(ICollection<string> keys, Dictionary<string, Image> smallicons, Dictionary<string, Image> mediumicons) {
            foreach (string key in keys) {
                // Every key must be present in both dictionaries, or a KeyNotFoundException stops
                // the loop. Keys handled before that point stay in the cache.
                Add(key, smallicons[key], mediumicons[key]);
            }
        }

        /// <summary>
        /// Clears the cache.
        /// </summary>
        [Description("Clears the cache.")]
        public static void Clear() {
            // All three stores are emptied together so that indices handed out later start again
            // at 0 in both lists.
            indices.Clear();
            imlSmall.Images.Clear();
            imlMedium.Images.Clear();
        }

        /// <summary>
        /// Gets the ImageList index corresponding to a key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The index in the ImageList of the icon corresponding to the key.  Note that the small icons and medium icons ImageLists use the same index for each icon.</returns>
        [Description("Gets the ImageList index corresponding to a key.")]
        public static int GetIndex(string key) {
            // Throws KeyNotFoundException for an unknown key, unlike the image getters, which
            // return null.
            return indices[key];
        }

        /// <summary>
        /// Gets the small image corresponding to a key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The 16x16 icon corresponding to the key.</returns>
        [Description("Gets the small image corresponding to a key.")]
        public static Image GetSmallImage(string key) {
            // An unknown key or an out-of-range index gives null rather than an exception.
            if (imlSmall == null) {
                return null;
            }
            else if (!indices.ContainsKey(key)) {
                return null;
            }
            else if (indices[key] >= imlSmall.Images.Count) {
                return null;
            }
            else {
                return imlSmall.Images[indices[key]];
            }
        }

        /// <summary>
        /// Gets the medium image corresponding to a key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The 24x24 icon corresponding to the key.</returns>
        [Description("Gets the medium image corresponding to a key.")]
        public static Image GetMediumImage(string key) {
            // Follows the same rules as GetSmallImage, but against the medium list.
            if (imlMedium == null) {
                return null;
            }
            else if (!indices.ContainsKey(key)) {
                return null;
            }
            else if (indices[key] >= imlMedium.Images.Count) {
                return null;
            }
            else {
                return imlMedium.Images[indices[key]];
            }
        }

    } // ModuleIconCache
}
