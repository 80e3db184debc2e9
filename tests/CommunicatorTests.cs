/*
 * Tests that notification frames, encoded the way the bus sends them, come out of the tokenizer
 * and parser as named entities with their numeric and text values. Each test builds frames with
 * Frame, pushes their bytes in with Feed, and reads what the parser raised from _got through its
 * EntityReceived handler. Most tests first call OpenGate, because the parser raises nothing until
 * enough normal traffic has passed; OpenGate then empties _got so that only the test's own frames
 * are checked.
 */
using System.Collections.Generic;
using System.Linq;
using TalbeNia.Communicator.NASA;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;
using Xunit;

namespace TalbeNia.Tests
{
    public class CommunicatorTests
    {
        readonly NPacketTokenizer _tokenizer = new NPacketTokenizer();
        readonly NPacketParser _parser;
        readonly List<DataEntity> _got = new List<DataEntity>();

        public CommunicatorTests()
        {
            // Loads Projects/RuleScript/NASA.ptc from the output folder, validated by its schema.
            _parser = new NPacketParser { PacketTokenizer = _tokenizer };
            // Every entity the parser raises is collected here in arrival order; the tests assert
            // on this list.
            _parser.EntityReceived += (s, e) => _got.Add(e.DataEntity);
        }

        static byte[] Frame(string sa, ushort number, int value, byte[] structure = null)
        {
            // All frames are Normal notifications to the all-broadcast address; a structure
            // overload is chosen only when bytes are given.
            NPacket p = structure == null
                ? NPacket.Create(NAddress.AllBroadCast, NPacketType.Normal, NDataType.Notification, number, value)
                : NPacket.Create(NAddress.AllBroadCast, NPacketType.Normal, NDataType.Notification, number, structure);
            p.Sa = NAddress.Parse(sa);
            p.Command.PacketNumber = 0x11; // fixed, so no stray start byte 0x32 hides in a frame
            return p.Encode();
        }

        void Feed(params byte[][] frames)
        {
            foreach (byte[] f in frames)
                _tokenizer.Append(f, f.Length);
        }

        void OpenGate()
        {
            // Thirty frames are more than the twenty-six that the next test shows are needed for
            // the first entity to be raised.
            for (int i = 0; i < 30; i++)
                Feed(Frame("20.00.01", 0x4006, 1));
            Assert.True(_parser.isNormalconnectionEstd);
            _got.Clear();
        }

        DataEntity Got(string id)
        {
            return _got.Single(d => d.ID == id);
        }

        [Fact]
        public void NoEntityUntilNormalTrafficOpensTheGate()
        {
            // Twenty-five frames raise no entity; the twenty-sixth is the first one that does.
            for (int i = 0; i < 25; i++)
                Feed(Frame("20.00.01", 0x4006, 2));
            Assert.Empty(_got);

            Feed(Frame("20.00.01", 0x4006, 2));
            Assert.Equal("Mid", Got("ENUM_in_fan_mode").TextValue);
        }

        [Fact]
        public void EnumGivesItsText_SignedVariableGoesThroughArithmetic()
        {
            // The same tokenizer set again still gives each value once.
            _parser.PacketTokenizer = _tokenizer;
            OpenGate();
            // 65486 is 0xFFCE, which is -50 when read as a signed 16-bit value; the expected -5 is
            // that value divided by ten.
            Feed(Frame("20.00.01", 0x4006, 2), Frame("20.00.01", 0x4201, 65486));

            DataEntity fan = Got("ENUM_in_fan_mode");
            Assert.Equal(2, fan.NumericValue);
            Assert.Equal("Mid", fan.TextValue);
            Assert.Equal("20.00.01", fan.NSenderAddress.ToString());
            Assert.Equal(-5, Got("VAR_in_temp_target_f").NumericValue, 6);
        }

        [Fact]
        public void SerialAndDbCodeStructuresGiveTheirTexts()
        {
            OpenGate();
            byte[] db = { 0x91, 0x01, 0x47, 0x2A, 0x24, 0x05, 0x17 };
            Feed(Frame("20.00.01", 0x0607, 0, System.Text.Encoding.ASCII.GetBytes("0TKAPAB123")),
                 Frame("20.00.01", 0x0608, 0, db),
                 Frame("20.00.01", 0x060C, 0, new byte[] { 0x92, 0x02, 0x10, 0x0B, 0x23, 0x11, 0x04 }));

            Assert.Equal("0TKAPAB123", Got("STR_ad_id_serial_number").TextValue);
            // The text is the first four bytes in hex, 91-01472A, followed by the last three bytes
            // as a date, 24/05/17.
            Assert.Equal("DB91-01472A 24/05/17", Got("STR_ad_dbcode_micom_main").TextValue);
            Assert.Equal("DB92-02100B 23/11/04", Got("STR_ad_dbcode_eeprom").TextValue);
        }

        [Fact]
        public void BasicOptionGivesCodeAndDerivedValues()
        {
            OpenGate();
            byte[] option = { 0x02, 0x1A, 0x03, 0x00, 0x00, 0x1A, 0xB3, 0x40, 0x00, 0x50 };
            Feed(Frame("20.00.01", 0x0600, 0, option));

            Assert.Equal("1021A0300001AB3400050", Got("STR_ad_option_basic").TextValue);
            Assert.Equal(5, Got("ENUM_in_chassis_size").NumericValue);
            // Cool capacity takes the low nibble of byte 5 and the high nibble of byte 6: (0x1A &
            // 0x0F) << 4 is 0xA0, plus 0xB3 >> 4 gives 0xB, so 171. Heat capacity takes the next
            // two nibbles: 3 and 4 make 0x34, which is 52, read as 5.2.
            Assert.Equal(171, Got("VAR_in_capacity_cool_absolute").NumericValue, 6);
            Assert.Equal(5.2, Got("VAR_in_capacity_heat_absolute").NumericValue, 6);
            Assert.Equal(3, Got("ENUM_in_fan_type").NumericValue);
            Assert.Equal(0x23AB5, Got("VAR_in_refrigerant_id").NumericValue);
        }

        [Fact]
        public void EmptyRoomControlAndAutoInspectAreSplitIntoTheirValues()
        {
            OpenGate();
            // Result0: bits 1-0 = 1 (SvcValve OK), bits 3-2 = 2 (PressureSensor NG); byte 1 bits 3-2 = 2 (HighPressure NG).
            Feed(Frame("20.00.01", 0x4418, 0x00FA0201), Frame("10.00.00", 0x840B, 0x0809), Frame("10.00.00", 0x840C, 0x40));

            Assert.Equal("Cool", Got("Enum_in_Empty_Room_Operation_Mode").TextValue);
            Assert.Equal("Mid", Got("Enum_in_Empty_Room_Fan_Mode").TextValue);
            Assert.Equal(25, Got("VAR_in_Empty_Room_Set_Temp").NumericValue, 6);

            Assert.Equal("OK", Got("AutoCheck_SvcValve").TextValue);
            Assert.Equal("NG", Got("AutoCheck_PressureSensor").TextValue);
            Assert.Equal("NG", Got("AutoCheck_HighPressure").TextValue);
            Assert.Equal("OK", Got("AutoCheck_4wayValve").TextValue);
            Assert.Equal("10.00.00", Got("AutoCheck_4wayValve").NSenderAddress.ToString());
        }

        [Fact]
        public void HighPressureGivesSaturatedTemperature()
        {
            OpenGate();
            Feed(Frame("10.00.00", 0x8206, 2450));

            Assert.Equal(24.5, Got("VAR_out_sensor_highpress").NumericValue, 6);
            Assert.Equal(41.5, Got("Saturated T_Pd").NumericValue, 6);
        }

        [Fact]
        public void OwnAddressBadCrcAndCutFramesYieldNothing_NextFrameStillDecodes()
        {
            OpenGate();
            byte[] bad = Frame("20.00.01", 0x4006, 3);
            // Flipping one bit of the second-to-last byte breaks the CRC, so that frame is
            // dropped.
            bad[bad.Length - 2] ^= 0x01;
            byte[] cut = Frame("20.00.01", 0x4006, 4).Take(12).ToArray();

            // A frame whose sender is 80.FF.00 raises nothing.
            Feed(Frame("80.FF.00", 0x4006, 1), bad);
            Assert.Empty(_got);
            // The 12-byte cut frame does not swallow the full frame that follows it; only the two
            // complete frames give values.
            Feed(Frame("20.00.02", 0x4006, 2), cut, Frame("20.00.03", 0x4006, 0));

            Assert.Equal(new[] { "20.00.02 Mid", "20.00.03 Auto" }, _got.Select(d => d.NSenderAddress + " " + d.TextValue));
        }

        [Fact]
        public void FramesInSmallChunksWithNoiseBetweenThemDecode()
        {
            OpenGate();
            var stream = new List<byte> { 0x00, 0xFF, 0x34 };
            stream.AddRange(Frame("20.00.01", 0x4006, 3));
            stream.AddRange(new byte[] { 0x55, 0x32, 0xFF, 0xFF, 0x34 }); // a stray start byte with an impossible size
            stream.AddRange(Frame("20.00.02", 0x4201, 245));
            stream.Add(0xAA);

            byte[] bytes = stream.ToArray();
            // Three-byte chunks split frames across Append calls, so the tokenizer has to keep
            // partial bytes between calls and skip the noise.
            for (int i = 0; i < bytes.Length; i += 3)
            {
                byte[] chunk = bytes.Skip(i).Take(3).ToArray();
                _tokenizer.Append(chunk, chunk.Length);
            }

            Assert.Equal(new[] { "ENUM_in_fan_mode", "VAR_in_temp_target_f" }, _got.Select(d => d.ID));
            Assert.Equal("High", _got[0].TextValue);
            Assert.Equal(24.5, _got[1].NumericValue, 6);
        }
    }
}
