// Stand-in for the air-conditioning units on the NASA bus (a device), not part of the program.
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeNia.Shared.NASA;

namespace NasaBus
{
    /// <summary>
    /// The outdoor unit's EEPROM history: every few seconds it records its own and the indoor
    /// units' current values into a ring, and a history request encodes the latest snapshots
    /// as 488-byte pages in the layout ErrorHistoryBackup reads: 8 common bytes, four 44-byte
    /// outdoor blocks, 64 four-byte indoor blocks (by set address), 16 three-byte MCU blocks.
    /// </summary>
    internal class History
    {
        public const int Capacity = 60, RecordSeconds = 5, PageSize = 488;
        private const int OutdoorStart = 8, OutdoorSize = 44, IndoorStart = 184;

        private class UnitRecord
        {
            public NAddress.AddressClass Class;
            public int SetAddress;
            public int CoolCapacity;
            public Dictionary<ushort, int> Values;

            public int Get(ushort number)
            {
                int value;
                return Values.TryGetValue(number, out value) ? value : 0;
            }

            /// <summary>A signed tenths-of-a-degree value in whole degrees.</summary>
            public int Degrees(ushort number)
            {
                return (int)Math.Round((short)Get(number) / 10.0);
            }
        }

        private class Snapshot
        {
            public int Seconds;
            public List<UnitRecord> Units;
        }

        private readonly List<Snapshot> _ring = new List<Snapshot>();

        public void Record(int seconds, IEnumerable<Unit> units)
        {
            _ring.Add(new Snapshot
            {
                Seconds = seconds,
                Units = units.Where(u => u.Address.Class == NAddress.AddressClass.Outdoor || u.Address.Class == NAddress.AddressClass.Indoor)
                    .Select(u => new UnitRecord { Class = u.Address.Class, SetAddress = u.Address.SetAddress, CoolCapacity = u.CoolCapacity, Values = new Dictionary<ushort, int>(u.Values) })
                    .ToList()
            });
            if (_ring.Count > Capacity) _ring.RemoveAt(0);
        }

        /// <summary>The pages of an operation, oldest first: 1 = 30, 2 = 60, 3 = 6 pages.</summary>
        public List<byte[]> Pages(int operation)
        {
            int count = operation == 1 ? 30 : operation == 2 ? 60 : 6;
            return _ring.Skip(Math.Max(0, _ring.Count - count)).Select(Encode).ToList();
        }

        private static byte[] Encode(Snapshot snapshot)
        {
            byte[] page = Enumerable.Repeat((byte)0xFF, PageSize).ToArray();
            List<UnitRecord> outdoor = snapshot.Units.Where(u => u.Class == NAddress.AddressClass.Outdoor).OrderBy(u => u.SetAddress).ToList();
            List<UnitRecord> indoor = snapshot.Units.Where(u => u.Class == NAddress.AddressClass.Indoor).ToList();

            // Common block: time (s), sum of indoor capacity, error code, error unit, cool/heat.
            int error = outdoor.Count > 0 ? outdoor[0].Get(0x0202) : 0;
            Le16(page, 0, snapshot.Seconds % 65000 + 1);
            Le16(page, 2, indoor.Sum(u => u.CoolCapacity));
            Le16(page, 4, error);
            page[6] = error != 0 ? (byte)outdoor[0].SetAddress : (byte)0xFF;
            bool cool = indoor.Any(u => u.Get(0x4000) == 1 && u.Get(0x4001) != 4);
            bool heat = indoor.Any(u => u.Get(0x4000) == 1 && u.Get(0x4001) == 4);
            page[7] = (byte)(cool && heat ? 0x21 : heat ? 0x02 : cool ? 0x01 : 0x00);

            for (int i = 0; i < 4; i++)
            {
                int offset = OutdoorStart + i * OutdoorSize;
                if (i < outdoor.Count)
                    EncodeOutdoor(page, offset, outdoor[i], heat && !cool);
            }

            foreach (UnitRecord u in indoor.Where(u => u.SetAddress < 64))
            {
                int offset = IndoorStart + 4 * u.SetAddress;
                page[offset] = Signed(u.Degrees(0x4203));
                page[offset + 1] = Signed(u.Degrees(0x4205));
                page[offset + 2] = Signed(u.Degrees(0x4206));
                page[offset + 3] = Unsigned(u.Get(0x4217) / 10);
            }
            // No MCU on this bus: its blocks stay 0xFF.
            return page;
        }

        /// <summary>One outdoor block, from the unit's recorded values (one compressor).</summary>
        private static void EncodeOutdoor(byte[] page, int o, UnitRecord u, bool heating)
        {
            Array.Clear(page, o, OutdoorSize);
            int frequency = u.Get(0x8238);
            int air = u.Degrees(0x8204), discharge = u.Degrees(0x820A);
            int low = u.Get(0x8208) / 10;
            int condOut = heating ? air - 5 : air + 6;
            int suction = low / 5 - 6;
            int eev = u.Get(0x42F0);

            page[o] = (byte)(frequency > 0 ? 0x02 : 0x00);
            page[o + 1] = 28;
            page[o + 2] = 10;
            page[o + 3] = 1;
            page[o + 4] = Unsigned(frequency / 8);
            page[o + 5] = Unsigned(frequency + 2);
            page[o + 6] = Unsigned(frequency);
            page[o + 7] = Unsigned(frequency > 0 ? frequency - 1 : 0);
            Le16(page, o + 14, u.Get(0x8206) / 10);
            Le16(page, o + 16, low);
            page[o + 18] = Unsigned(discharge);
            page[o + 21] = Unsigned(discharge - 4);
            page[o + 24] = Unsigned(frequency / 5);
            page[o + 27] = Unsigned(40 + frequency / 6);
            page[o + 30] = Signed(air);
            page[o + 31] = Signed(condOut);
            page[o + 32] = Signed(condOut - 2);
            page[o + 33] = Signed(suction);
            page[o + 34] = Signed(condOut - 8);
            page[o + 35] = Signed(condOut - 5);
            page[o + 36] = Unsigned(eev / 10);
            page[o + 37] = Unsigned(eev / 20);
            page[o + 39] = 100;
            page[o + 40] = (byte)(frequency > 0 ? 0x02 : 0x20);
            page[o + 41] = (byte)(0x04 | (heating ? 0x10 : 0));
            page[o + 42] = (byte)(frequency > 0 ? 0x01 : 0x00);
            page[o + 43] = Signed(suction);
        }

        private static void Le16(byte[] page, int offset, int value)
        {
            page[offset] = (byte)value;
            page[offset + 1] = (byte)(value >> 8);
        }

        private static byte Signed(int value)
        {
            return (byte)(sbyte)Math.Max(-100, Math.Min(100, value));
        }

        /// <summary>0..254: 0xFF would read as "no value".</summary>
        private static byte Unsigned(int value)
        {
            return (byte)Math.Max(0, Math.Min(254, value));
        }
    }
}
