using System.Collections.Generic;

namespace TalbeNia.Shared
{
    /// <summary>
    /// What a user command may set: the enum items by value (null when the value is a number),
    /// or the step and range of the number.
    /// </summary>
    public class UserCommandInfo
    {
        public Dictionary<int, string> EnumItems;
        public double Step;
        public double Min;
        public double Max;
    }
}
