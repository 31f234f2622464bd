/*
 * Holds one labelled numeric reading parsed from raw Vicon data, named by subject, marker and
 * label, whose value can be changed only through the internal SetValue. Equality and hashing use
 * just the three name strings, so a tag can act as a key in hashed collections while its value
 * changes.
 */
using System;
using System.Windows.Forms.Design;
using System.Linq;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using ProximityToolkit;

namespace ViconInputModule.Data {
	[Description("A data value obtained from parsing raw Vicon data.")]
	public class DataTag {

		internal int index = 0;
		internal double value = 0;
		internal string subject = "", marker = "", label = "";

		public DataTag(int index, string subject, string marker, string label) {
			this.index = index;
			this.subject = subject;
			this.marker = marker;
			this.label = label;
		}

		[Description("Gets the index of the tag in the tag list.")]		
		public int Index { get { return index; } }

		[Description("Gets the name of the subject that the tag belongs to.")]
		public string Subject { get { return subject; } }

		[Description("Gets the name of the marker that the tag belongs to.")]
		public string Marker { get { return marker; } }

		[Description("Gets the label of the tag.")]
		public string Label { get { return label; } }

		[Description("Gets the value of the tag.")]
		public double Value { get { return value; } }

		[Description("Sets the value of the tag.")]
		internal void SetValue(double value) {
			this.value = value;
		}

		public override bool Equals(object obj) {
			if (obj is DataTag) {
				DataTag tag = (DataTag)obj;
				// Index and value are ignored here, so tags at index 0 and index 5 with the same
				// subject, marker and label compare equal.
				return subject == tag.Subject && marker == tag.Marker && label == tag.Label;
			}
			return false;
		}

		public override int GetHashCode() {
			// Hashes the same three strings that Equals compares, so equal tags always produce
			// equal hash codes.
			return (subject + ":" + marker + ":" + label).GetHashCode();
		}
	}
}
