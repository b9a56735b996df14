/*
 * Where a car is: parked in its slot, out on the track, or still a closed gift box (a plain one or
 * one bought from the shop). The values are stored as numbers in the save file, so the order stays.
 */
public enum eCarState
{
    Standby,
    Racing,
    Package,
    ShopPak,
}
