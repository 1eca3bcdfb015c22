/**
*
* 可以使用NumberString class来代替String，减少new的次数
*
*/

public class NumberString
{
    private string x = "0";
	
    /// <summary>
    /// Null or empty text later reads as 0 in arithmetic, since every read goes through
    /// GetIntValue.
    /// </summary>
    public NumberString(string x)
    {
        this.x = x;
    }

    public NumberString(int x)
    {
        this.x = x.ToString();
    }

    /// <summary>
    /// Parses the stored text, adds y, stores the sum back as text and returns this so calls chain:
    /// "5" then Increase(3) gives "8".
    /// </summary>
    public NumberString Increase(int y)
    {
        int xn = StringUtils.GetIntValue(x) + y;
        x = xn.ToString();
        return this;
    }

    public NumberString Decrease(int y)
    {
        int xn = StringUtils.GetIntValue(x) - y;
        x = xn.ToString();
        return this;
    }

    public int toInt()
    {
        return StringUtils.GetIntValue(x);
    }

    public string toString()
    {
        return x;
    }
}
