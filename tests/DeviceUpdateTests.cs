using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;
using Xunit;
using static TalbeNia.Tests.ProgramFixture;

namespace TalbeNia.Tests
{
    /// <summary>
    /// Firmware update over the bus: DeviceUpdateService against the stand-in's units.
    /// </summary>
    [Collection("Program")]
    public class DeviceUpdateTests
    {
        [Fact]
        public void Update_BothIndoorUnitsConfirmTheImageAndTheNetworkRunsAgain()
        {
            DeviceUpdateItemInfo[] targets = Targets("20.00.00", "20.00.01");

            List<ProgressChangedEventArgs> progress = RunUpdate(targets, e => e.ProgressPercentage == 100);
            DateTime finished = DateTime.Now;

            // A unit whose CRC answer is not 1 keeps the CRC error text, so the success text on
            // both tells that each holds the image as sent.
            Assert.All(targets, t => Assert.Equal("Download successful.", t.Message));
            Assert.All(targets, t => Assert.Equal(DeviceUpdateItemInfo.DownloadStatus.Processing, t.Status));
            Assert.Equal("Network restarted.", progress.Last().UserState);
            Assert.True(WaitForEntity("20.00.00", "VAR_in_temp_room_f", e => e.TimeStamp > finished, 5000), "no notification after the network start");

            // A second update whose image ends before the application part fails after the
            // halt: it is reported, ends, and the network runs again.
            targets = Targets("20.00.00");
            progress = RunUpdate(targets, e => "Fail to download.".Equals(e.UserState), WriteHexFile(64));
            finished = DateTime.Now;
            Assert.Equal(-1, progress.Last().ProgressPercentage);
            Assert.False(OnUi(() => ServiceManager.DeviceUpdateService.IsDeviceUpdating));
            Assert.True(WaitForEntity("20.00.00", "VAR_in_temp_room_f", e => e.TimeStamp > finished, 5000), "no notification after the failed update");
        }

        [Fact]
        public void Update_OnlySilentTypedAddress_FailsToDownload()
        {
            DeviceUpdateItemInfo[] targets = Targets("20.00.05");
            // A unit never registered that speaks during the update is left out.
            List<ProgressChangedEventArgs> progress = RunUpdate(targets, e => "Fail to download.".Equals(e.UserState), WriteHexFile(), () =>
            {
                Assert.True(WaitUntil(() => OnUi(() => ServiceManager.DeviceUpdateService.IsDeviceUpdating), 5000));
                OnUi(() => ServiceManager.CommunicationService.FlowEntityStream(new DataEntity
                {
                    ID = "VAR_in_temp_room_f",
                    NumericValue = 22,
                    NSenderAddress = NAddress.Parse("20.00.05")
                }));
                Assert.Null(OnUi(() => Unit("20.00.05")));
            });
            DateTime failed = DateTime.Now;

            Assert.Equal(-1, progress.Last().ProgressPercentage);
            Assert.Equal(DeviceUpdateItemInfo.DownloadStatus.Failed, targets[0].Status);
            Assert.Equal("No reply to the download mode check.", targets[0].Message);
            Assert.DoesNotContain(progress, e => e.ProgressPercentage == 100);
            Assert.True(WaitForEntity("20.00.00", "VAR_in_temp_room_f", e => e.TimeStamp > failed, 5000), "no notification after the failed update");
        }

        private static DeviceUpdateItemInfo[] Targets(params string[] addresses)
        {
            return addresses.Select(a => new DeviceUpdateItemInfo
            {
                Address = NAddress.Parse(a),
                Status = DeviceUpdateItemInfo.DownloadStatus.Processing
            }).ToArray();
        }

        /// <summary>
        /// Starts the update on the UI thread, as the dialog does, and collects its progress until
        /// the last event wanted.
        /// </summary>
        private static List<ProgressChangedEventArgs> RunUpdate(DeviceUpdateItemInfo[] targets, Func<ProgressChangedEventArgs, bool> last,
            string hex = null, Action whileRunning = null)
        {
            List<ProgressChangedEventArgs> progress = new List<ProgressChangedEventArgs>();
            ProgressChangedEventHandler handler = (s, e) => { lock (progress) progress.Add(e); };
            hex = hex ?? WriteHexFile();
            // The program's start-up discovery ends with the tracking-state request; until then its
            // answers would keep the packet count moving over the halt check.
            Assert.True(WaitForEntity("20.00.01", "ENUM_NM_network_tracking_state", e => true, 20000), "discovery did not end");
            OnUi(() =>
            {
                ServiceManager.DeviceUpdateService.ProgressChanged += handler;
                ServiceManager.DeviceUpdateService.Update(targets, hex);
            });
            try
            {
                if (whileRunning != null)
                    whileRunning();
                Assert.True(WaitUntil(() => { lock (progress) return progress.Any(last); }, 60000), "the update did not end");
                lock (progress) return progress.ToList();
            }
            finally
            {
                OnUi(() => ServiceManager.DeviceUpdateService.ProgressChanged -= handler);
            }
        }

        /// <summary>
        /// An Intel HEX image in 16-byte records: 20780 bytes from 0x4000 up, or the given
        /// number of bytes from 0 up.
        /// </summary>
        private static string WriteHexFile(int shortLength = 0)
        {
            Random random = new Random(11);
            byte[] data = new byte[shortLength > 0 ? shortLength : 20 * 1024 + 300];
            random.NextBytes(data);
            StringBuilder text = new StringBuilder();
            text.AppendLine(Record(4, 0, new byte[] { 0, 0 }));
            for (int i = 0; i < data.Length; i += 16)
                text.AppendLine(Record(0, (shortLength > 0 ? 0 : 0x4000) + i, data.Skip(i).Take(16).ToArray()));
            text.AppendLine(Record(1, 0, new byte[0]));
            string dir = Path.Combine(Path.GetTempPath(), "fwupdate_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "firmware.hex");
            File.WriteAllText(path, text.ToString());
            return path;
        }

        private static string Record(int type, int address, byte[] data)
        {
            List<byte> bytes = new List<byte> { (byte)data.Length, (byte)(address >> 8), (byte)address, (byte)type };
            bytes.AddRange(data);
            bytes.Add((byte)(-bytes.Sum(b => b) & 0xFF));
            return ":" + string.Concat(bytes.Select(b => b.ToString("X2")));
        }
    }
}
