/*
 * Polls for up to 15 seconds until the list view of the last table gadget on the main window's
 * first tab has exactly three columns, one of them headed 20.00.00, and the first row's text in
 * that column starts with "0JHX".
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static TalbeNia.Tests.ProgramFixture;

namespace TalbeNia.Tests
{
    /// <summary>
    /// Watching the units: the main window against the bus stand-in.
    /// </summary>
    [Collection("Program")]
    public class ProgramTests
    {
        private ProgramFixture _program;

        public ProgramTests(ProgramFixture program)
        {
            _program = program;
        }

        [Fact]
        public void MainWindowShowsEachUnitWithItsValues()
        {
            Assert.True(WaitUntil(() => OnUi(() =>
            {
                // Single fails if the form has other than one TabControl or the gadget other than
                // one ListView; Last picks the final gadget on the page.
                ListView table = _program.MainForm.Controls.OfType<TabControl>().Single().TabPages[0]
                    .Controls.OfType<TableGadgetView>().Last().Controls.OfType<ListView>().Single();
                int column = table.Columns.Cast<ColumnHeader>().Single(c => c.Text == "20.00.00").Index;
                return table.Columns.Count == 3 && table.Items[0].SubItems[column].Text.StartsWith("0JHX");
            }), 15000));
        }
    }
}
