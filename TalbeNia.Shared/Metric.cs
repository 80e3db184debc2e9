using System;

namespace TalbeNia.Shared
{
    public enum MeasureType
    {
        No,
        Temperature,
        temperatureC,
        temperatureF,
        Pressure,
        Percent,
        Frequency,
        Current,
        Step,
        Time
    }

    /// <summary>
    /// The units the program shows values in, and the unit words of the rule files.
    /// </summary>
    public class Metric
    {
        public MeasureType Temperature = MeasureType.temperatureC;

        /// <summary>
        /// Reads a rule file's Unit text: a MeasureType name, or a symbol such as "°C" or "%".
        /// Anything else is No.
        /// </summary>
        public static MeasureType Parse(string unitText)
        {
            MeasureType result;
            switch ((unitText ?? "").Trim())
            {
                case "°C":
                case "C":
                    return MeasureType.temperatureC;
                case "°F":
                case "F":
                    return MeasureType.temperatureF;
                case "%":
                    return MeasureType.Percent;
                case "Hz":
                    return MeasureType.Frequency;
                case "A":
                    return MeasureType.Current;
                case "kgf/cm2":
                    return MeasureType.Pressure;
            }
            if (Enum.TryParse(unitText, true, out result))
                return result;
            return MeasureType.No;
        }

        public static double Convert(MeasureType from, MeasureType to, double value)
        {
            if (from == MeasureType.temperatureF && to != MeasureType.temperatureF)
                return (value - 32) * 5 / 9;
            if (from != MeasureType.temperatureF && to == MeasureType.temperatureF)
                return value * 9 / 5 + 32;
            return value;
        }
    }
}
