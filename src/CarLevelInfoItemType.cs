/*
 * A car config row is either a normal car of one level or the universal car that merges with any
 * normal car.
 */
public enum CarLevelInfoItemType
{
    Normal,
    Universal,
}
