/*
 * Holds one gift box's contents and open state, and rolls a car level relative to a given level
 * when the box is opened.
 */
using UnityEngine;

public class Gift
{
    public enum eGiftStat
    {
        Pack,
        Open
    }

    public struct GiftContent
    {
        public int GiftID;
        public int CarLevel;
    }

    public GiftContent GiftData;
    private int _giftid;
    private string _giftImagePath;
    private eGiftStat _giftStats;

    public void initData()
    {
        GiftData.GiftID = 0;
        GiftData.CarLevel = 1;
    }


    public eGiftStat GiftStat
    {
        get { return _giftStats; }
        set
        {
            if (_giftStats == value) return;
            _giftStats = value;
        }
    }

    public int OpenBox(int Level)
    {

        // The integer Range excludes 100, so the roll is 1..99. Ten rolls give Level/2, fifty give
        // Level/2-2, thirty give Level/2-1 and nine give Level/2-3; Level 9 with roll 50 returns
        // 2.
        int roll = UnityEngine.Random.Range(1, 100);

        _giftStats = eGiftStat.Open;

        if (roll <= 10)
        {
            return (Level / 2);
        }
        else if (roll > 10 && roll <= 60)
        {
            return (Level / 2 - 2);
        }
        else if (roll > 60 && roll <= 90)
        {
            return (Level / 2 - 1);
        }
        else
        {
            return (Level / 2 - 3);
        }
    }

}
