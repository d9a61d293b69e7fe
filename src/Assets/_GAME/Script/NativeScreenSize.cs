/// <summary>
/// Holds the 4:3 screen ratio as a float, about 1.333.
/// </summary>
public class NativeScreenSize
{
	public const float Ratio_4_3 = 4.0f / 3.0f;
}
