using System.Linq;
using System.Windows.Forms;
using GroupLab.Networking;
using Xunit;

namespace ProximityToolkit.Tests
{
    public class DictionaryInspectorTests
    {
        [Fact]
        public void TheInspectorListsKeysAndValuesAndFollowsChanges()
        {
            using (TestConnection dm = new TestConnection(true))
            using (Form form = new Form())
            {
                DictionaryInspector inspector = new DictionaryInspector();
                inspector.Dock = DockStyle.Fill;
                form.Controls.Add(inspector);
                dm.AddKey("/a", 1);
                dm.SetInspector(inspector);
                form.Show();
                ListView list = inspector.Controls.OfType<ListView>().Single();
                System.Func<string> rows = () =>
                {
                    Application.DoEvents();
                    return string.Join(";", list.Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + "=" + i.SubItems[1].Text));
                };
                Assert.True(Net.WaitFor(() => rows() == "/a=1"));
                dm.AddKey("/b", "two");
                dm.RemoveKey("/a");
                Assert.True(Net.WaitFor(() => rows() == "/b=two"));
            }
        }
    }
}
