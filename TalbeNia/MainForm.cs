/*
 * Builds the main window and wires it to the services in ServiceManager. The constructor sets up
 * the menus, and OnLoad initializes and starts the services. When the display service reports that
 * it has started, ShowFrames turns each frame into a tab of gadget views. The Frame menu is
 * rebuilt from the selected tab's frame whenever the tab changes, and the Record menu starts and
 * stops raw-data and Excel recording together, with only one of Start and Stop enabled at a time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.Shared.Gadget;
using TalbeNia.View;

namespace TalbeNia
{
    /// <summary>
    /// The main window: a tab per frame of the display rule, the service dialogs, the trend
    /// recording and the current frame's menu items.
    /// </summary>
    public class MainForm : Form
    {
        private MenuStrip _menu = new MenuStrip();
        private ToolStripMenuItem _frameMenu = new ToolStripMenuItem("Frame");
        private ToolStripMenuItem _recordStart;
        private ToolStripMenuItem _recordStop;
        private TabControl _tabs = new TabControl();
        private StatusStrip _status = new StatusStrip();
        private ToolStripStatusLabel _statusText = new ToolStripStatusLabel();

        public MainForm()
        {
            Text = "TalbeNia";
            Size = new Size(1000, 700);
            _tabs.Dock = DockStyle.Fill;
            _status.Items.Add(_statusText);

            ToolStripMenuItem tools = new ToolStripMenuItem("Tools");
            // Each Tools item creates a fresh dialog and shows it modally, owned by this window.
            tools.DropDownItems.Add("Firmware Update", null, (s, e) => new DeviceUpdateView().ShowDialog(this));
            tools.DropDownItems.Add("Unoccupied-Room Control", null, (s, e) => new EmptyRoomControlDialog().ShowDialog(this));
            tools.DropDownItems.Add("H/W Test", null, (s, e) => new HWTestView().ShowDialog(this));
            tools.DropDownItems.Add("Outdoor Abnormal Data", null, (s, e) => new OutdoorEepromHistoryView().ShowDialog(this));
            tools.DropDownItems.Add("Address Change", null, (s, e) => new RawDataView().ShowDialog(this));
            ToolStripMenuItem record = new ToolStripMenuItem("Record");
            _recordStart = new ToolStripMenuItem("Start", null, (s, e) => StartRecord());
            _recordStop = new ToolStripMenuItem("Stop", null, (s, e) => StopRecord());
            // Stop starts disabled, so StopRecord can't run before StartRecord has stored a record
            // service.
            _recordStop.Enabled = false;
            record.DropDownItems.AddRange(new ToolStripItem[] { _recordStart, _recordStop });
            _menu.Items.AddRange(new ToolStripItem[] { tools, record, _frameMenu });

            // The fill-docked tabs are added first so that the menu and status strip dock before
            // them, leaving the tabs only the space that remains.
            Controls.Add(_tabs);
            Controls.Add(_menu);
            Controls.Add(_status);
            MainMenuStrip = _menu;
            _tabs.SelectedIndexChanged += (s, e) => ShowFrameMenu();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ServiceManager.Initialize();
            // A progress report whose UserState is not a string clears the status text.
            ServiceManager.DeviceUnitService.InstallTreeProgressChanged += (s, args) => _statusText.Text = args.UserState as string;
            // These handlers are attached before Start, so an event raised while Start runs still
            // arrives.
            ServiceManager.DisplayService.ServiceStarted += (s, args) => ShowFrames();
            ServiceManager.Start(Application.StartupPath + @"\Projects\RuleScript\DisplayRule.xml");
        }

        private void ShowFrames()
        {
            _tabs.TabPages.Clear();
            foreach (GadgetFrame frame in ServiceManager.DisplayService.Frames)
            {
                TabPage page = new TabPage(frame.Title);
                // ShowFrameMenu reads the frame back from the tab's Tag.
                page.Tag = frame;
                page.AutoScroll = true;
                foreach (GadgetBase gadget in frame.ChildGadgets)
                {
                    GadgetUIBase view;
                    // Only tables and images have views, and a gadget of any other type is left
                    // off the page.
                    if (gadget is ColumnTableGadget)
                        view = new TableGadgetView((ColumnTableGadget)gadget);
                    else if (gadget is ImageGadget)
                        view = new ImageGadgetView((ImageGadget)gadget);
                    else
                        continue;
                    view.Location = new Point(gadget.LocationX, gadget.LocationY);
                    view.Size = new Size(gadget.Width, gadget.Height);
                    page.Controls.Add(view);
                }
                frame.MenuItemClicked += (s, args) =>
                {
                    if (args.Message == "OpenEmptyRoomControlDialog")
                        new EmptyRoomControlDialog().ShowDialog(this);
                };
                _tabs.TabPages.Add(page);
            }
            // Rebuilds the Frame menu for whichever tab is selected after the tabs are rebuilt.
            ShowFrameMenu();
        }

        private void ShowFrameMenu()
        {
            _frameMenu.DropDownItems.Clear();
            GadgetFrame frame = _tabs.SelectedTab == null ? null : _tabs.SelectedTab.Tag as GadgetFrame;
            // With no tab selected, the Frame menu stays empty.
            if (frame == null)
                return;
            foreach (var item in frame.MenuItems)
            {
                string command = item.Key;
                // Each entry shows the item's value and hands the item's key back to the frame
                // when clicked.
                _frameMenu.DropDownItems.Add(item.Value, null, (s, e) => frame.OnMenuItemClicked(command));
            }
        }

        private void StartRecord()
        {
            BackupInfo info = new BackupInfo();
            info.BackupDirectory = ServiceManager.ConfigService.GetRecordFolderPath();
            info.ModelName = ServiceManager.CurrentProject.Key;
            // Raw data goes under the record folder, in a subfolder named by today's date in
            // yyyy-MM-dd form.
            ServiceManager.CommunicationService.StartRawDataRecording(Path.Combine(info.BackupDirectory, DateTime.Now.ToString("yyyy-MM-dd")), info.ModelName);
            ExcelRecordService recordService = new ExcelRecordService();
            recordService.Start(info);
            // Stored in ServiceManager so that StopRecord can stop this same service.
            ServiceManager.ExcelRecordService = recordService;
            _recordStart.Enabled = false;
            _recordStop.Enabled = true;
        }

        private void StopRecord()
        {
            // Stops in the reverse order of StartRecord: the Excel recording first, then the
            // raw-data recording.
            ServiceManager.ExcelRecordService.Stop();
            ServiceManager.ExcelRecordService = null;
            ServiceManager.CommunicationService.StopRawDataRecording();
            _recordStart.Enabled = true;
            _recordStop.Enabled = false;
        }
    }
}
