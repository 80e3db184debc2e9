/*
 * Tests shared pieces directly, without the bus: the NASA packet codec and addresses, data entity
 * text, display rule parsing, the user command dialog's stepping, the flicker timer, Intel HEX
 * conversion and localized text. The rule tests write the XML to a temp file and parse it into one
 * frame. They then feed data entities straight into that frame to see which gadgets take them. The
 * dialog and timer tests still run on the program's UI thread through ProgramFixture.OnUi.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TalbeNia.Shared;
using TalbeNia.Shared.Gadget;
using TalbeNia.Shared.IO;
using TalbeNia.Shared.NASA;
using TalbeNia.View;
using Xunit;

namespace TalbeNia.Tests
{
    public class SharedTests
    {
        // A frame written out by hand from the NASA wire format. The CRC bytes 88 AA were
        // computed once with a separate CRC-16/XMODEM snippet over SA .. last message byte.
        static readonly byte[] HandFrame =
        {
            0x32, 0x00, 0x20,                   // start, size = 34 - 2
            0x20, 0x00, 0x05, 0x10, 0x00, 0x00, // SA 20.00.05, DA 10.00.00
            0xC8, 0x14, 0x2A, 0x04,             // info (v2, retry 1), Normal/Notification, no. 0x2A, 4 messages
            0x40, 0x06, 0x02,                   // enum 0x4006 = 2
            0x42, 0x29, 0x00, 0x7A,             // variable 0x4229 = 122
            0x44, 0x18, 0x00, 0xFA, 0x02, 0x01, // long 0x4418 = 0x00FA0201
            0x06, 0x00, 0x41, 0x42, 0x43,       // structure 0x0600 = "ABC"
            0x88, 0xAA, 0x34                    // CRC, end
        };

        [Fact]
        public void HandWrittenFrame_DecodesByWireFacts_AndEncodesToSameBytes()
        {
            // Decoding must recover every field from the bytes alone: both addresses, the packet
            // type, data type and number, and each message's number, kind and value. The structure
            // message is kept as raw bytes.
            NPacket p = NPacket.Decode(HandFrame);

            Assert.Equal("20.00.05", p.Sa.ToString());
            Assert.Equal("10.00.00", p.Da.ToString());
            Assert.Equal(NPacketType.Normal, p.Command.PacketType);
            Assert.Equal(NDataType.Notification, p.Command.DataType);
            Assert.Equal(0x2A, p.Command.PacketNumber);
            Assert.Equal(new ushort[] { 0x4006, 0x4229, 0x4418, 0x0600 }, p.MessageSetList.Select(m => m.MessageNumber));
            Assert.Equal(new[] { NMessageSet.KindEnum, NMessageSet.KindVariable, NMessageSet.KindLongVariable, NMessageSet.KindStructure },
                p.MessageSetList.Select(m => m.Kind));
            Assert.Equal(2, p.MessageSetList[0].MsgValue);
            Assert.Equal(122, p.MessageSetList[1].MsgValue);
            Assert.Equal(0x00FA0201, p.MessageSetList[2].MsgValue);
            Assert.Equal(new byte[] { 0x41, 0x42, 0x43 }, p.MessageSetList[3].Structure);

            // Encoding the decoded packet must give back all 34 bytes, CRC and end byte included,
            // so the codec's CRC agrees with the separately computed one.
            Assert.Equal(HandFrame, p.Encode());
            // Pins the checksum class, with a zero start value, to a fixed result for the ASCII
            // input "123456789". This checks it apart from the packet code.
            Assert.Equal(0x31C3, new Crc16Ccitt(InitialCrcValue.Zeros).ComputeChecksum(System.Text.Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void NAddress_ParsesPrintsKeysAndNamesBroadcasts()
        {
            NAddress a = NAddress.Parse("20.00.05");
            Assert.Equal(NAddress.AddressClass.Indoor, a.Class);
            Assert.Equal(5, a.SetAddress);
            // The first byte gives the class and the last gives the set address, and the key packs
            // all three bytes: 20.00.05 becomes 0x200005.
            Assert.Equal(0x200005, a.Key);
            // Hex digits parse in either case and print in upper case. With false as the second
            // argument, bad input yields null instead: only two parts, a non-hex digit, or a part
            // with three digits.
            Assert.Equal("B6.FF.0A", NAddress.Parse("b6.ff.0a").ToString());
            Assert.Null(NAddress.Parse("20.00", false));
            Assert.Null(NAddress.Parse("20.0G.01", false));
            Assert.Null(NAddress.Parse("20.00.100", false));

            // The own address and the broadcast addresses are fixed. Each broadcast's class is
            // compared as its raw byte value.
            Assert.Equal("80.FF.00", NAddress.GetMyAddress().ToString());
            Assert.Equal("B0.FF.FF", NAddress.SelfBroadCast.ToString());
            Assert.Equal(0xB2, (int)NAddress.SetBoradCast.Class);
            Assert.Equal(0xB4, (int)NAddress.ModuleBroadCast.Class);
            Assert.Equal(0xB7, (int)NAddress.AllBroadCast.Class);
        }

        [Fact]
        public void DataEntity_TextOfPlainNumberIsTheNumber()
        {
            // With only NumericValue set, TextValue renders the number itself, so 25.5 reads
            // "25.5".
            Assert.Equal("25.5", new DataEntity { NumericValue = 25.5 }.TextValue);
        }

        /// <summary>
        /// The rule holds one frame with a menu command, an indoor-only column table with two
        /// items, and an image gadget with one factor.
        /// </summary>
        const string Rule =
@"<?xml version='1.0' encoding='utf-8'?>
<DisplayRule xmlns='urn:DisplayRule'>
  <Frame ID='F1' Width='800' Height='600'>
    <Name>Test frame</Name>
    <MenuItem Command='UpdateAllHtFsv'>Update HT FSV</MenuItem>
    <ColumnTableGadget AddressClass='Indoor'>
      <Name>Indoor units</Name>
      <Item ProtocolID='VAR_in_temp_room_f'><Name>Room</Name></Item>
      <Item ProtocolID='ENUM_in_fan_mode'><Name>Fan</Name></Item>
    </ColumnTableGadget>
    <ImageGadget DeviceRange='100000' LocationX='0' LocationY='0'>
      <Name>Cycle</Name>
      <Factor ProtocolID='VAR_out_sensor_highpress' LocationX='20' LocationY='20'><Name>High pressure</Name></Factor>
    </ImageGadget>
  </Frame>
</DisplayRule>";

        // Parses the rule the way DisplayService does: each created gadget joins its frame.
        static GadgetFrame ParseRule()
        {
            // A fresh GUID name keeps separate calls from sharing a file, and the finally block
            // removes the file even when parsing fails.
            string path = Path.Combine(Path.GetTempPath(), "rule_" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, Rule);
            try
            {
                var frames = new List<GadgetFrame>();
                var parser = new DisplayRuleParser();
                // Frames and gadgets arrive through events. One handler collects the frames, and
                // the other attaches each gadget to its ParentFrame's ChildGadgets, which the
                // tests search later. Assert.Single fails unless exactly one frame was created.
                parser.GadgetFrameCreated += (s, e) => frames.Add(e.Content);
                parser.GadgetCreated += (s, e) => e.Content.ParentFrame.ChildGadgets.Add(e.Content);
                Assert.True(parser.Parse(path, new Metric()));
                return Assert.Single(frames);
            }
            finally { File.Delete(path); }
        }

        static DataEntity Data(string id, string sender, double value, string text = null)
        {
            // TextValue is set only when text is given; otherwise it comes from the number.
            var d = new DataEntity { ID = id, NumericValue = value, NSenderAddress = NAddress.Parse(sender) };
            if (text != null) d.TextValue = text;
            return d;
        }

        [Fact]
        public void DisplayRule_TableJoinsIndoorDevicesOnly_AndTakesTheirValues()
        {
            GadgetFrame frame = ParseRule();
            Assert.Equal("Test frame", frame.Title);
            Assert.Equal("UpdateAllHtFsv", Assert.Single(frame.MenuItems).Key);
            var table = frame.ChildGadgets.OfType<ColumnTableGadget>().Single();
            var added = new List<GadgetEntity>();
            table.GadgetValueEntityAdded += (s, e) => added.Add(e.Value);

            // The outdoor unit adds nothing to the indoor table. The indoor unit 20.00.01 adds one
            // entity per item, in rule order, each carrying that unit's key.
            frame.AddContent(new DeviceUnit(NAddress.Parse("10.00.00")));
            Assert.Empty(added);
            frame.AddContent(new DeviceUnit(NAddress.Parse("20.00.01")));
            Assert.Equal(new[] { "Room", "Fan" }, added.Select(g => g.Name));
            Assert.All(added, g => Assert.Equal(0x200001, g.Address));

            var changed = new List<GadgetEntity>();
            // Only the room entity is watched. The update from 20.00.02 names a unit the frame
            // never got, and the fan update goes to the other entity, so exactly one change is
            // expected.
            added[0].ValueChanged += (s, e) => changed.Add(e.Value);
            frame.UpdateDataEntity(Data("VAR_in_temp_room_f", "20.00.02", 30));
            frame.UpdateDataEntity(Data("VAR_in_temp_room_f", "20.00.01", 25.5));
            frame.UpdateDataEntity(Data("ENUM_in_fan_mode", "20.00.01", 2, "Mid"));
            Assert.Equal(new[] { added[0] }, changed);
            Assert.Equal("25.5", added[0].ToString());
            Assert.Equal("Mid", added[1].ToString());
        }

        [Fact]
        public void DisplayRule_ImageFactorShowsIncomingDataOfItsDevice()
        {
            GadgetFrame frame = ParseRule();
            var image = frame.ChildGadgets.OfType<ImageGadget>().Single();
            // The cast to FactorInfo gives access to PropertyChanged, and the rule has exactly one
            // factor.
            var factor = (FactorInfo)Assert.Single(image.FactorInfos);
            var raised = new List<string>();
            factor.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            // Data from 10.00.00 reaches the factor with the same protocol ID, which must then
            // show 24.5 and raise a change for TextValue alone.
            frame.UpdateDataEntity(Data("VAR_out_sensor_highpress", "10.00.00", 24.5));

            Assert.Equal("24.5", factor.TextValue);
            Assert.Equal(new[] { "TextValue" }, raised);
        }

        static void Click(UserCommandDialog dialog, string handler, int times)
        {
            // Calls the private click handler by reflection, with a null sender and empty args, as
            // many times as asked. If the handler is renamed, GetMethod returns null and the
            // Invoke call throws.
            MethodInfo m = typeof(UserCommandDialog).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic);
            for (int i = 0; i < times; i++)
                m.Invoke(dialog, new object[] { null, EventArgs.Empty });
        }

        [Fact]
        public void UserCommandDialog_StepsWithinMinMaxAndOverEnumKeys()
        {
            // Forms are made on the program's UI thread: under Mono the first thread that makes a
            // control is the one every posted call goes to.
            ProgramFixture.OnUi(() =>
            {
                // Starting at 24.5 with step 0.5, three ups would reach 26 but stop at Max 25.
                // From there, five downs stop at Min 24.
                var info = new UserCommandInfo { Step = 0.5, Min = 24, Max = 25 };
                using (var dialog = new UserCommandDialog(info, new DataEntity { NumericValue = 24.5 }))
                {
                    Click(dialog, "_uiUpButton_Click", 3);
                    Assert.Equal(25, dialog.CurrentValue);
                    Click(dialog, "_uiDownButton_Click", 5);
                    Assert.Equal(24, dialog.CurrentValue);
                }

                // With enum items the buttons step over the keys instead. From 1, two ups stop at
                // the last key, 2, and four downs stop at the first key, 0.
                var items = new Dictionary<int, string> { { 0, "Auto" }, { 1, "Low" }, { 2, "Mid" } };
                using (var dialog = new UserCommandDialog(new UserCommandInfo { EnumItems = items }, new DataEntity { NumericValue = 1 }))
                {
                    Click(dialog, "_uiUpButton_Click", 2);
                    Assert.Equal(2, dialog.CurrentValue);
                    Click(dialog, "_uiDownButton_Click", 4);
                    Assert.Equal(0, dialog.CurrentValue);
                }
            });
        }

        [Fact]
        public void FlickerTimer_TogglesTrueThenFalse()
        {
            // The timer ticks on the thread that runs the message loop, as in the program.
            var toggles = new List<bool>();
            EventHandler<BoolEventArgs> handler = (s, e) => toggles.Add(e.Value);
            ProgramFixture.OnUi(() =>
            {
                FlickerTimer.FlickerToggled += handler;
                FlickerTimer.Start();
            });
            // Waits up to 3 seconds for two toggles. The wait's result is not checked, so a slow
            // timer shows up as a failed sequence comparison below.
            ProgramFixture.WaitUntil(() => ProgramFixture.OnUi(() => toggles.Count >= 2), 3000);
            ProgramFixture.OnUi(() =>
            {
                // The timer is static, so it is stopped and unsubscribed to keep later ticks out
                // of this test's list.
                FlickerTimer.Stop();
                FlickerTimer.FlickerToggled -= handler;
            });
            Assert.Equal(new[] { true, false }, toggles.Take(2));
        }

        [Fact]
        public void HexToBin_FillsGapsWithFF_AndRejectsBadChecksum()
        {
            string hex = Path.Combine(Path.GetTempPath(), "fw_" + Guid.NewGuid().ToString("N") + ".hex");
            // The records set an extended address of 0, write four bytes at 0 and two bytes at 8,
            // and then end. The unwritten bytes 4 to 7 must come out as 0xFF.
            File.WriteAllLines(hex, new[] { ":020000040000FA", ":0400000001020304F2", ":02000800AABB91", ":00000001FF" });
            // HexToBin works through the static downloadFile field: it reads the HEX path from it
            // and leaves the .bin path in it. The output path is therefore copied before the next
            // run overwrites the field.
            HexToBin.downloadFile = hex;
            HexToBin.Hex2BinIntel();
            string bin = HexToBin.downloadFile;
            try
            {
                Assert.EndsWith(".bin", bin);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 0xFF, 0xFF, 0xFF, 0xFF, 0xAA, 0xBB }, File.ReadAllBytes(bin));

                // This data record differs from the earlier one only in its last byte, so its
                // checksum no longer matches and the conversion must throw.
                File.WriteAllLines(hex, new[] { ":0400000001020304F3", ":00000001FF" });
                HexToBin.downloadFile = hex;
                Assert.ThrowsAny<Exception>(() => HexToBin.Hex2BinIntel());
            }
            finally
            {
                File.Delete(hex);
                File.Delete(bin);
            }
        }

        [Fact]
        public void LocalText_GivesUpdateDialogTextsAndUnknownKeyAsItself()
        {
            LocalText text = LocalText.GetInstance();
            Assert.Equal("Network Halt Successful", text.GetAppText("DlgSWUpdate_SuccessHalt"));
            Assert.Equal("Network packet found. Network halt failed", text.GetAppText("DlgSWUpdate_FailHalt"));
            Assert.Equal("Fail to download.", text.GetAppText("DlgSWUpdate_FailDownload"));
            // An unknown key comes back as itself, not as null or empty.
            Assert.Equal("No_Such_Key_42", text.GetAppText("No_Such_Key_42"));
        }
    }
}
