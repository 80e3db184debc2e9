/*
 * Declares the outdoor unit models as enum members numbered from 0 in declaration order.
 */
namespace TalbeNia.Shared.DataObject
{
    /// <summary>
    /// The outdoor unit models a project can name.
    /// </summary>
    public enum OutdoorModelType
    {
        /// <summary>
        /// No values are given explicitly, so DVM is 0 and each later member is one higher.
        /// Inserting or reordering members changes their numbers but not their names.
        /// </summary>
        DVM,
        DVM_S,
        DVM_Geo,
        DVMHR,
        DVMPLUS,
        DVMPLUS2,
        DVMPLUS2HR,
        DVMPLUS3,
        DVMPLUS3_HighAmbient,
        DVMPLUS4,
        MiniDVM_INVERTER3HP,
        MiniDVM_INVERTER456HP,
        MiniDVM_DIGITAL,
        SlimDVM_INVERTER10HP,
        SlimDVM_INVERTER568HP,
        WaterDVM_INVERTER10HP,
        WaterDVM_INVERTER678HP,
        EHS,
        FJM,
        FJM_PLUS,
        SUPER_FJM_3HP,
        SUPER_FJM_456HP,
        GHP_R410A_E,
        GHP_D_Series,
        Home_DVM_INVERTER,
        Home_DVM_INVERTER2,
        RAC_INV_485,
        RAC_INV_AC,
        CAC_INV,
        CAC_INV_VALUE_2011,
        CAC_NON_INV
    }
}
