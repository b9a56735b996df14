/*
 * Money as the screen shows it: below 1000 the plain number, above it scaled down by thousands
 * with the unit K, M, B, T, aa, ab. The digits past those shown are cut, never rounded up, so
 * the screen never shows more than there is: 1239 is 1.23K, and 999999 is 999.99K.
 */
public static class MoneyUnit
{
    static readonly string[] _units = { "", "K", "M", "B", "T", "aa", "ab" };

    /// <summary>
    /// Two decimals: 1234 gives 1.23K, 1000 gives 1.00K.
    /// </summary>
    public static string MoneyToStr(long money)
    {
        if (money < 1000)
        {
            return money.ToString();
        }
        int unit = unitOf(money);
        long div = pow1000(unit);
        return (money / div) + "." + (money % div / (div / 100)).ToString("00") + _units[unit];
    }

    /// <summary>
    /// Three significant digits: 1234 gives 1.23K, 12345 gives 12.3K, 123456 gives 123K.
    /// </summary>
    public static string MoneyToStrThree(long money)
    {
        if (money < 1000)
        {
            return money.ToString();
        }
        int unit = unitOf(money);
        long div = pow1000(unit);
        long whole = money / div;
        if (whole >= 100)
        {
            return whole + _units[unit];
        }
        if (whole >= 10)
        {
            return whole + "." + (money % div / (div / 10)) + _units[unit];
        }
        return whole + "." + (money % div / (div / 100)).ToString("00") + _units[unit];
    }

    static int unitOf(long money)
    {
        int unit = 0;
        while (money >= 1000)
        {
            money /= 1000;
            unit++;
        }
        return unit;
    }

    static long pow1000(int unit)
    {
        long div = 1;
        for (int i = 0; i < unit; i++)
        {
            div *= 1000;
        }
        return div;
    }
}
