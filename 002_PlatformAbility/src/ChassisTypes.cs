/*
 * Names the chassis codes that WMI reports, so AbilityTool can cast a raw code. Codes 8, 9, 10 and
 * 14 count as laptops there.
 */
namespace PlatformAbility
{
    /// <summary>
    /// Chassis type values of WMI Win32_SystemEnclosure.ChassisTypes (1 to 24).
    /// </summary>
    public enum ChassisTypes
    {
        /// <summary>
        /// There is no member 0, so default(ChassisTypes) is not a named value.
        /// GetCurrentChassisType returns Unknown (2) instead.
        /// </summary>
        Other = 1,
        Unknown = 2,
        Desktop = 3,
        LowProfileDesktop = 4,
        PizzaBox = 5,
        MiniTower = 6,
        Tower = 7,
        Portable = 8,
        Laptop = 9,
        Notebook = 10,
        Handheld = 11,
        DockingStation = 12,
        AllInOne = 13,
        SubNotebook = 14,
        SpaceSaving = 15,
        LunchBox = 16,
        MainSystemChassis = 17,
        ExpansionChassis = 18,
        SubChassis = 19,
        BusExpansionChassis = 20,
        PeripheralChassis = 21,
        StorageChassis = 22,
        RackMountChassis = 23,
        SealedCasePC = 24
    }
}
