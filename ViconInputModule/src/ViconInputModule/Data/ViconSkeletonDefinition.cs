/*
 * Loads a kinematic-model XML file and matches it against ViconSubject objects, then binds it to
 * them. The Parameters section is read once in the constructor, and its values replace quoted
 * names inside vector and bounds attributes before the numbers are parsed. MatchesSubject compares
 * marker, segment and joint counts and names. BindSubject then fills in segment parameters and
 * pointers, marker segments, local coordinates and required flags, and the subject's struts from
 * Sticks, and sets s.skeleton last. Decimal numbers are parsed in the invariant culture, and RGB
 * triples are parsed as integers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Globalization;
using ProximityToolkit;
using System.Xml;

namespace ViconInputModule.Data
{
    class ViconSkeletonDefinition : IDisposable
    {
        /// <summary>
        /// Every query goes through the KinematicModel root element, so a file without it makes
        /// these members throw NullReferenceException.
        /// </summary>
        XmlDocument xdoc = new XmlDocument();
        FileInfo fiFile = null;
        List<ViconSkeletonParameter> parameters = null;

        public ViconSkeletonDefinition(FileInfo file)
        {
            xdoc.Load(file.FullName);
            fiFile = file;

            // Must run after Load and before any ParseVector or GetSegmentParameters call, because
            // ReplaceParameters iterates this list.
            parameters = GetParameters();
        }

        #region interface

        public void Dispose()
        {

        }

        public FileInfo File
        {
            // Returns a new FileInfo for the same path, so a caller that refreshes or changes it
            // does not touch fiFile.
            get { return new FileInfo(fiFile.FullName); }
        }

        public string SubjectName
        {
            get
            {
                // Without a MODEL attribute the file name minus its extension is used: for
                // "Hand.vsk" that is the first 8 - 4 = 4 characters, "Hand".
                if (xdoc["KinematicModel"].Attributes["MODEL"] != null)
                    return xdoc["KinematicModel"].Attributes["MODEL"].InnerText;
                else
                    return fiFile.Name.Substring(0, fiFile.Name.Length - fiFile.Extension.Length);
            }
        }

        public string Version
        {
            // Throws NullReferenceException when the VERSION attribute is absent.
            get { return xdoc["KinematicModel"].Attributes["VERSION"].InnerText; }
        }

        public int MarkerCount
        {
            // Counts the child elements of Markers; comments and other nodes there do not count.
            get { return xdoc["KinematicModel"]["MarkerSet"]["Markers"].SelectNodes("*").Count; }
        }

        public int SegmentCount
        {
            // Counts every child node, comments included, whereas MarkerCount counts elements
            // only.
            get { return xdoc["KinematicModel"]["Skeleton"].ChildNodes.Count; }
        }

        public int JointCount
        {
            get { return 0; }
        }

        public bool HasMarker(string key)
        {
            // Linear search with ordinal, case-sensitive name comparison; the first match decides.
            return GetMarkerData(key) != null;
        }

        public bool HasSegment(string key)
        {
            return GetSegmentData(key) != null;
        }

        public bool HasJoint(string key)
        {
            return GetJointData(key) != null;
        }
        #endregion

        private Vector3 VectorFromAttribute(XmlNode node, string attribute)
        {
            // Throws NullReferenceException if the attribute is missing.
            return ParseVector(node.Attributes[attribute].InnerText);
        }

        private Vector3 ParseVector(string value)
        {
            // Parameter names are substituted first, so with Len = 30 the text "0 'Len' 0" becomes
            // "0 30 0" before splitting.
            string s = ReplaceParameters(value);
            // The text is split without removing empty entries, so two adjacent spaces give an
            // empty token and Double.Parse throws. Tokens after the third are ignored.
            string[] vals = s.Split(new char[] { ' ' });
            return new Vector3(Double.Parse(vals[0], CultureInfo.InvariantCulture), Double.Parse(vals[1], CultureInfo.InvariantCulture), Double.Parse(vals[2], CultureInfo.InvariantCulture));
        }

        private Color ParseRGB(string value)
        {
            string s = value;
            string[] vals = s.Split(new char[] { ' ' });
            // Parsed with the current culture. Color.FromArgb throws ArgumentException for a
            // component outside 0–255, and alpha is always 255.
            return Color.FromArgb(Int32.Parse(vals[0]), Int32.Parse(vals[1]), Int32.Parse(vals[2]));
        }

        private XmlElement GetMarkerData(string key)
        {
            // SelectNodes("*") yields only elements. An element without a NAME attribute throws
            // before the loop reaches later markers.
            foreach (XmlElement el in xdoc["KinematicModel"]["MarkerSet"]["Markers"].SelectNodes("*"))
                if (el.Attributes["NAME"].InnerText.Equals(key))
                    return el;
            return null;
        }

        private XmlElement GetSegmentData(string key)
        {
            foreach (XmlElement el in xdoc["KinematicModel"]["Skeleton"].ChildNodes)
                if (el.Attributes["NAME"].InnerText.Equals(key))
                    return el;
            return null;
        }

        private XmlNode GetJointData(string key)
        {
            return null;
        }

        private ViconSegment.ViconSkeletonSegmentParameters GetSegmentParameters(string segname)
        {
            foreach (XmlNode el in xdoc["KinematicModel"]["Skeleton"].ChildNodes)
            {
                // Only Segment elements are considered, and the first one with the matching name
                // ends the search, so later duplicates are never read.
                if (el.Name.Equals("Segment") && el.Attributes["NAME"].InnerText.Equals(segname))
                {
                    string[] bounds = null;
                    string[] inertia = null;
                    string[] masscentre = null;

                    // BOUNDS, INERTIA and MASS-CENTRE are each optional here. Splitting removes
                    // empty entries, so repeated spaces are accepted here, unlike in ParseVector.
                    if (el.Attributes["BOUNDS"] != null)
                    {
                        string bs = ReplaceParameters(el.Attributes["BOUNDS"].InnerText);
                        bounds = bs.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    if (el.Attributes["INERTIA"] != null)
                    {
                        string bs = ReplaceParameters(el.Attributes["INERTIA"].InnerText);
                        inertia = bs.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    if (el.Attributes["MASS-CENTRE"] != null)
                    {
                        string bs = ReplaceParameters(el.Attributes["MASS-CENTRE"].InnerText);
                        masscentre = bs.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    }

                    ViconSegment.ViconSkeletonSegmentParameters ret = null;
                    // All three attributes must be present, otherwise null is returned. BOUNDS
                    // then needs six numbers for two corners: "-10 -5 0 10 5 'Len'" with Len = 30
                    // gives (-10,-5,0) and (10,5,30). CONTEXT and MASS must also exist, and MASS
                    // skips parameter substitution, so it must be a plain number.
                    if (bounds != null && inertia != null && masscentre != null)
                    {
                        ret = new ViconSegment.ViconSkeletonSegmentParameters(
                             new Vector3(Double.Parse(bounds[0], CultureInfo.InvariantCulture), Double.Parse(bounds[1], CultureInfo.InvariantCulture), Double.Parse(bounds[2], CultureInfo.InvariantCulture)),
                             new Vector3(Double.Parse(bounds[3], CultureInfo.InvariantCulture), Double.Parse(bounds[4], CultureInfo.InvariantCulture), Double.Parse(bounds[5], CultureInfo.InvariantCulture)),
                             el.Attributes["CONTEXT"].InnerText,
                             new Vector3(Double.Parse(inertia[0], CultureInfo.InvariantCulture), Double.Parse(inertia[1], CultureInfo.InvariantCulture), Double.Parse(inertia[2], CultureInfo.InvariantCulture)),
                             Double.Parse(el.Attributes["MASS"].InnerText, CultureInfo.InvariantCulture),
                             new Vector3(Double.Parse(masscentre[0], CultureInfo.InvariantCulture), Double.Parse(masscentre[1], CultureInfo.InvariantCulture), Double.Parse(masscentre[2], CultureInfo.InvariantCulture)));

                    }
                    // Returns on the first matching segment even when ret is null, so a named
                    // segment never falls through to the final null.
                    return ret;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Immutable record of one Parameter element; only Name and Value are used, in
        /// ReplaceParameters.
        /// </summary>
        private class ViconSkeletonParameter
        {
            public readonly string Name = "";
            public readonly bool Hidden = false;
            public readonly double Prior = 0.0;
            public readonly double Sd = 0.0;
            public readonly double Value = 0.0;

            public ViconSkeletonParameter(string name, bool hidden, double prior, double sd, double value)
            {
                Name = name;
                Hidden = hidden;
                Prior = prior;
                Sd = sd;
                Value = value;
            }
        }

        private List<ViconSkeletonParameter> GetParameters()
        {
            List<ViconSkeletonParameter> parameters = new List<ViconSkeletonParameter>();
            ViconSkeletonParameter p;
            // Throws if the Parameters element is missing. Child nodes not named Parameter, such
            // as comments, are skipped.
            foreach (XmlNode cnode in xdoc["KinematicModel"]["Parameters"].ChildNodes)
            {
                if (cnode.Name.Equals("Parameter"))
                {
                    p = new ViconSkeletonParameter(
                        cnode.Attributes["NAME"].InnerText,
                        cnode.Attributes["HIDDEN"] != null && cnode.Attributes["HIDDEN"].InnerText == "1",
                        Double.Parse(cnode.Attributes["PRIOR"].InnerText, CultureInfo.InvariantCulture),
                        Double.Parse(cnode.Attributes["SD"].InnerText, CultureInfo.InvariantCulture),
                        Double.Parse(cnode.Attributes["VALUE"].InnerText, CultureInfo.InvariantCulture));
                    parameters.Add(p);
                }
            }
            return parameters;
        }

        /// <summary>
        /// Replaces quoted names such as 'Len' with the value formatted in the invariant culture,
        /// which Double.Parse later reads with the same culture.
        /// </summary>
        private string ReplaceParameters(string s)
        {
            foreach (ViconSkeletonParameter p in parameters)
            {
                // The surrounding quotes limit each replacement to a whole quoted name, so 'Len'
                // does not alter 'LenB'. Replacements run in document order of the parameters.
                s = s.Replace("'" + p.Name + "'", p.Value.ToString(CultureInfo.InvariantCulture));
            }
            return s;
        }

        #region subject binding

        /// <summary>
        /// determines if the current subject matches the skeleton definition
        /// </summary>
        /// <param name="subject"></param>
        /// <returns></returns>
        public bool MatchesSubject(ViconSubject subject)
        {
            //match counts
            if (MarkerCount != subject.Markers.Count)
                return false;
            // The counts are checked first as a cheap rejection, before the per-name lookups
            // below.
            if (SegmentCount != subject.Segments.Count)
                return false;
            if (JointCount != subject.Joints.Count)
                return false;

            //match marker names
            foreach (ViconMarker m in subject.Markers)
            {
                // Each subject marker must be found in the definition by its exact name.
                if (!HasMarker(m.Name))
                    return false;
            }
            //match segment names
            foreach (ViconSegment s in subject.Segments)
            {
                if (!HasSegment(s.Name))
                    return false;
            }
            //match joint names
            foreach (ViconJoint j in subject.Joints)
            {
                if (!HasJoint(j.Name))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// attempts to bind the skeleton definition to a given subject
        /// </summary>
        /// <param name="s"></param>
        public bool BindSubject(ViconSubject s)
        {
            if (!MatchesSubject(s))
            {
                // A mismatch clears any previous binding, and the result is whatever IsBound
                // reports afterwards.
                s.skeleton = null;
                return s.IsBound;
            }

            // Each lookup in the Bind methods assumes the names match, which MatchesSubject has
            // just verified.
            foreach (ViconSegment seg in s.Segments)
                BindSegment(seg);
            foreach (ViconJoint j in s.Joints)
                BindJoint(j);
            foreach (ViconMarker m in s.Markers)
                BindMarker(m);
            
            //initialize struts (sticks connecting two markers)
            s.struts = new List<ViconStrut>();
            // A new list replaces any earlier struts, so binding again does not duplicate them.
            // Each Sticks child needs MARKER1, MARKER2 and RGB attributes, and the marker names
            // are resolved through the subject's own markers.
            foreach (XmlNode n in xdoc["KinematicModel"]["MarkerSet"]["Sticks"].ChildNodes)
            {
                ViconStrut strut = new ViconStrut(s,
                    s.Markers[n.Attributes["MARKER1"].InnerText],
                    s.Markers[n.Attributes["MARKER2"].InnerText],
                    ParseRGB(n.Attributes["RGB"].InnerText)
                    );
                s.struts.Add(strut);
            }

            // Set only after all binding steps succeed, so an exception above leaves the previous
            // value in place.
            s.skeleton = this;
            return s.IsBound;
        }
        private void BindMarker(ViconMarker m)
        {
            XmlNode xmarker = GetMarkerData(m.Name);
            // The SEGMENT attribute names the owning segment among the parent subject's segments,
            // and the marker is registered there under its own name.
            m.segment = m.Parent.Segments[xmarker.Attributes["SEGMENT"].InnerText];
            m.segment.markers.AddItem(m.Name, m);
            // POSITION may contain quoted parameter names, which ParseVector resolves.
            m.localcoords = ParseVector(xmarker.Attributes["POSITION"].InnerText);
            // STATUS is optional; the marker counts as required only for the exact text
            // "required".
            if (xmarker.Attributes["STATUS"] != null)
                m.isrequired = xmarker.Attributes["STATUS"].InnerText.Equals("required");
            else
                m.isrequired = false;
        }

        private void BindSegment(ViconSegment seg)
        {
            XmlElement xseg = GetSegmentData(seg.Name);
            seg.parameters = GetSegmentParameters(seg.Name);

            ViconPointerDef pd;
            ViconPointer p;
            // GetElementsByTagName searches all descendants of the segment element, not only
            // direct children. Each Pointer needs NAME, POSITION, DIRECTION, TOUCHDISTANCE and RGB
            // attributes.
            foreach (XmlNode c in xseg.GetElementsByTagName("Pointer"))
            {
                pd = new ViconPointerDef();
                pd.name = c.Attributes["NAME"].InnerText;
                pd.position = VectorFromAttribute(c, "POSITION");
                pd.direction = VectorFromAttribute(c, "DIRECTION");
                pd.touchdistance = Double.Parse(c.Attributes["TOUCHDISTANCE"].InnerText, CultureInfo.InvariantCulture);
                pd.color = ParseRGB(c.Attributes["RGB"].InnerText);

                p = new ViconPointer(seg,pd);
                // Pointers are keyed by the name the ViconPointer reports.
                seg.pointers.AddItem(p.Name,p);
            }
        }

        private void BindJoint(ViconJoint j)
        {
            XmlNode xjoint = GetJointData(j.Name);
        }
        #endregion

    }

}
