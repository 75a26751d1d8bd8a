/// <summary>
/// Integer codes for the off, low and high blur levels, plus their count.
/// </summary>
public class BlurSetting
{
    public const int OFF = 0;
    public const int LOW = 1;
    public const int HIGH = 2;
    public const int NumberOfSettings = 3;
}
