using System;
using System.Collections.Generic;

using ViconInputModule.Data;

using Vector3 = ProximityToolkit.Vector3;

namespace ViconInputModule
{
    /// <summary>
    /// Receives Vicon data from a input source, converts the raw data into processed framework compatible
    /// structures.
    /// </summary>
    [System.ComponentModel.Description("Processed raw data received from the Vicon each update, into data structures.")]
    public class ViconDataProcessor : IDisposable
    {

        /// <summary>
        /// The world left direction, where the X axis describes longitudinal position.
        /// </summary>
        [System.ComponentModel.Description("The world left direction, where the X axis describes longitudinal position.")]
        public static readonly Vector3 WorldLeft = new Vector3(1, 0, 0);


        /// <summary>
        /// The world front direction, where the Y axis describes lattitudinal position.
        /// </summary>
        [System.ComponentModel.Description("The world front direction, where the Y axis describes lattitudinal position.")]
        public static readonly Vector3 WorldFront = new Vector3(0, 1, 0);


        /// <summary>
        /// The world up direction, where the Z axis describes vertical position.
        /// </summary>
        [System.ComponentModel.Description("The world up direction, where the Z axis describes vertical position.")]
        public static readonly Vector3 WorldUp = new Vector3(0, 0, -1);


        /// <summary>
        /// Occurs when a subject is added.
        /// </summary>
        [System.ComponentModel.Description("Occurs when a subject is added.")]
        public event ViconSubjectHandler SubjectAdded;


        /// <summary>
        /// Occurs when a subject is removed.
        /// </summary>
        [System.ComponentModel.Description("Occurs when a subject is removed.")]
        public event ViconSubjectHandler SubjectRemoved;


        /// <summary>
        /// Collection of subjects returned from the input data source.
        /// </summary>
        private ProximityToolkit.DataSet<ViconSubject> subjects = new ProximityToolkit.DataSet<ViconSubject>();

        /// <summary>
        /// List of data tags that mirrors the raw data provided by the data source.
        /// </summary>
        private List<DataTag> datatags = new List<DataTag>();

        /// <summary>
        /// Dictionary containing subjects that should be removed on the next channel information update.
        /// </summary>
        private Dictionary<string, ViconSubject> old = new Dictionary<string, ViconSubject>();

        /// <summary>
        /// List containing subjects that should be added on the next channel information update.
        /// </summary>
        private List<ViconSubject> add = new List<ViconSubject>();


        /// <summary>
        /// Lock used to prevent access to subjects collection while updating.
        /// </summary>
        public Object UpdateLock = new Object();


        /// <summary>
        /// The input module to which this data processor belongs.
        /// </summary>
        private ViconInputModule parent;

        /// <summary>
        /// The Vicon data source monitored by this data processor.
        /// </summary>
        private IViconDataSource source = null;

        /// <summary>
        /// The frame rate parsed from the schema information.
        /// </summary>
        private float framerate = 0;


        /// <summary>
        /// Initializes a new instance of the ViconDataProcessor class.
        /// </summary>
        /// <param name="parent">The ViconInputModule to which this instance belongs.</param>
        public ViconDataProcessor(ViconInputModule parent)
        {
            this.parent = parent;
        }


        /// <summary>
        /// Disposes of the Vicon Data Processor and removes event handlers.
        /// </summary>
        public void Dispose()
        {
            // Going through the setter detaches both handlers from the current source.
            DataSource = null;
        }


        /// <summary>
        /// Gets or set the data source that this processor will monitor.
        /// </summary>
        [System.ComponentModel.Description("Gets or set the data source that this processor will monitor.")]
        public IViconDataSource DataSource
        {
            get
            {
                return source;
            }
            set
            {
                // Handlers are removed from the old source before the swap, so it can no longer
                // push schema or data into this processor.
                if (source != null)
                {
                    source.SchemaReceived -= UpdateSchema;
                    source.DataReceived -= UpdateData;
                }
                source = value;
                if (source != null)
                {
                    source.SchemaReceived += UpdateSchema;
                    source.DataReceived += UpdateData;
                }
            }
        }


        /// <summary>
        /// A list of ViconSubject objects representing subject data returned from the Nexus.
        /// </summary>
        [System.ComponentModel.Description("A list of ViconSubject objects representing subject data returned from the Nexus.")]
        public List<ViconSubject> Subjects
        {
            get { return subjects.GetList(); }
        }
       
        
        /// <summary>
        /// Gets the frame rate returned by the Nexus.
        /// </summary>
        [System.ComponentModel.Description("Gets the frame rate returned by the Nexus.")]
        public float FrameRate
        {
            get
            {
                return framerate;
            }
        }


        /// <summary>
        /// Gets the associated input module.
        /// </summary>
        [System.ComponentModel.Description("The Input Module to which this Data Processor belongs.")]
        public ViconInputModule Module
        {
            get
            {
                return parent;
            }
        }


        /// <summary>
        /// Gets the subject at the given index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>A ViconSubject object at the given index.</returns>
        [System.ComponentModel.Description("Gets the subject at the given index.")]
        public ViconSubject GetSubject(int index)
        {
            return subjects[index];
        }

        
        /// <summary>
        /// Returns true if a subject with the given key name exists in the collection of subjects.
        /// </summary>
        /// <param name="key">The key name.</param>
        [System.ComponentModel.Description("Returns true if a subject with the given key name exists in the collection of subjects.")]
        public bool HasSubject(string key)
        {
            return subjects.ContainsKey(key.ToLower());
        }


        
        /// <summary>
        /// Sets applicable subjects to be marked for removal and clears the data tag list.
        /// This is done in response to an update of schema data.
        /// </summary>
        private void InvalidateSchema()
        {
            // Every current subject is suspended and parked in the removal set keyed by
            // lower-cased name; a later channel naming it revives it, and any still parked after
            // parsing is reported as removed. A duplicate lower-cased name makes Add throw.
            foreach (ViconSubject s in Subjects)
            {
                s.BeginUpdate();
                old.Add(s.Name.ToLower(), s);
            }
            // Both collections are rebuilt from the new channel list, so tag indices restart at
            // zero and match positions in the next data array.
            subjects.Clear();
            datatags.Clear();
        }


        /// <summary>
        /// Retrieves the corresponding ViconSubject object by name. If a ViconSubject object does not exist, a
        /// new one will be created and registered.
        /// </summary>
        /// <param name="name">The name of the ViconSubject object.</param>
        /// <returns>The ViconSubject object with the given name.</returns>
        private ViconSubject GetSubject(String name)
        {
            ViconSubject sub = null;
            // Lookups are case-insensitive because every key is lower-cased. Order matters: the
            // live set first, then subjects parked by InvalidateSchema, and only then a new
            // subject, so an existing subject keeps its identity across schema updates.
            if (subjects.ContainsKey(name.ToLower()))
                sub = subjects[name.ToLower()];
            else if (old.ContainsKey(name.ToLower()))
            {
                sub = old[name.ToLower()];
                subjects.AddItem(name.ToLower(), sub);
                old.Remove(name.ToLower());
            }
            else
            {
                sub = new ViconSubject(this, name);
                subjects.AddItem(name.ToLower(), sub);
                // Only newly created subjects are queued for the added notification; revived ones
                // raise neither event.
                add.Add(sub);
            }
            return sub;
        }


        /// <summary>
        /// Updates schema data with the given channel information.
        /// </summary>
        /// <param name="channels">The channel descriptions.</param>
        private void UpdateSchema(String[] channels)
        {
            // The lock covers rebuilding only; events are raised after it is released so handlers
            // can read Subjects without blocking data updates.
            lock (UpdateLock)
            {
                InvalidateSchema();

                // first pull in skeleton information from profile, for the subjects parked above
                foreach (ViconSubject subj in old.Values)
                    subj.LoadSkeleton();

                ViconSubject subject = null;
                // Channels that split into anything but two or three parts are skipped without a
                // tag, so they take no slot in the value array.
                for (int n = 0; n < channels.Length; n++)
                {
                    // Colons and angle brackets are all separators and empty pieces are dropped,
                    // so "Sub:Mark <A-X>" gives three parts: "Sub", "Mark " and "A-X".
                    string[] parts = channels[n].Split(new char[] { ':', '<', '>' }, StringSplitOptions.RemoveEmptyEntries);

                    // Protect against corrupt schema data
                    switch (parts.Length)
                    {
                        case 2:		// Assume to be time, containing the frame rate in fps
                            // The first part must end in "fps " with a trailing space; the text
                            // between "Time" and "fps" is parsed as the frame rate. If parsing
                            // fails, framerate becomes 0.
                            if (parts[0].StartsWith("Time") && parts[0].EndsWith("fps "))
                            {
                                float.TryParse(parts[0].Replace("Time", "").Replace("fps", "").Trim(), out framerate);
                                // A time channel that does not match the pattern gets no tag,
                                // which shifts every later index.
                                datatags.Add(new DataTag(datatags.Count, parts[0].Trim(), "", parts[1].Trim()));
                            }
                            break;
                        case 3:		// Assume to be data tag for subject "subject:marker axis"
                            {
                                // The tag index equals its position in datatags, which is also its
                                // position in the incoming data array.
                                DataTag tag = new DataTag(datatags.Count, parts[0].Trim(), parts[1].Trim(), parts[2].Trim());
                                datatags.Add(tag);
                                // The subject is found or created from the tag's subject name, so
                                // channels for one subject need not be adjacent.
                                subject = GetSubject(tag.Subject);

                                // now set up the corresponding channel in the appropriate object
                                if (subject.Markers.ContainsKey(tag.Marker.ToLower()))
                                {
                                    ViconMarker marker = subject.Markers[tag.Marker.ToLower()];
                                    marker.AddTag(tag);
                                }
                                else if (subject.Segments.ContainsKey(tag.Marker.ToLower()))
                                {
                                    ViconSegment segment = subject.Segments[tag.Marker.ToLower()];
                                    if (segment.RootJoint != null)
                                        segment.RootJoint.AddTag(tag);
                                }
                                else if (subject.Joints.ContainsKey(tag.Marker.ToLower()))
                                {
                                    ViconJoint joint = subject.Joints[tag.Marker.ToLower()];
                                    joint.AddTag(tag);
                                }
                            }
                            break;
                    }
                }
            }

            // notify all subscribers of removed subjects
            foreach (ViconSubject s in old.Values)
            {
                if (SubjectRemoved != null)
                    SubjectRemoved(this, s);
            }
            old.Clear();

            // notify all subscribers of added subjects
            foreach (ViconSubject s in add)
            {
                if (SubjectAdded != null)
                    SubjectAdded(this, s);
            }
            add.Clear();
        }


        /// <summary>
        /// Updates data using the given data.
        /// </summary>
        /// <param name="data">The updated values.</param>
        /// <param name="notify">Whether subjects should notify their subscribers.</param>
        private void UpdateData(double[] data, bool notify)
        {
            // A data array that does not match the current schema length is dropped whole, because
            // values are assigned to tags by position.
            if (data.Length != datatags.Count)
            {
                Console.WriteLine("ViconDataProcessor.UpdateData(): Data length mismatch.");
                return;
            }
            lock (UpdateLock)
            {
                // Every value is stored before any subject finishes its update, so each subject
                // sees a full frame.
                for (int n = 0; n < datatags.Count; n++)
                {
                    datatags[n].SetValue(data[n]);
                }
                foreach (ViconSubject subj in Subjects)
                    subj.EndUpdate();
            }
            // Subscribers are notified outside the lock so they can read subject data without
            // blocking the next update.
            if (notify)
            {
                foreach (ViconSubject subj in subjects)
                    subj.NotifyUpdate();
            }
        }
    }
}
