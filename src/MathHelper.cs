using UnityEngine;

public class MathHelper : MonoBehaviour 
{
    static float EPSILON = 0.00000001f;

    public static bool is_zero(float val)
    {
        // Inclusive band of ±1e-8, so only values that are extremely close to zero count as zero.
        return within_inclusive(val, -EPSILON, EPSILON);
    }

	/// <summary>
	/// Half-open range [target - epsilon, target + epsilon). With target 10 and epsilon 2, 8 passes
	/// and 12 fails. A negative epsilon is treated by its absolute value.
	/// </summary>
	public static bool approximate( int index, int target_value, int epsilon )
	{
		if( epsilon < 0 )
		{
			epsilon = Mathf.Abs(epsilon);
		}
		return ( ( index >= ( target_value - epsilon ) ) && ( index < ( target_value + epsilon ) ) );
	}
	
	public static bool approximate( float index, float target_value, float epsilon )
	{
		if( epsilon < 0 )
		{
			epsilon = Mathf.Abs(epsilon);
		}
		return ( ( index >= ( target_value - epsilon ) ) && ( index < ( target_value + epsilon ) ) );
	}

	/// <summary>
	/// The band grows with the target (a millionth of it), so values that differ only by rounding
	/// pass at any size.
	/// </summary>
	public static bool approximate( float index, float target_value )
	{
		return approximate( index, target_value, Mathf.Max( Mathf.Abs( target_value ) * 0.000001f, EPSILON ) );
	}

	/// <summary>
	/// Half-open: the minimum is included and the maximum is excluded. within(5, 0, 5) is false.
	/// </summary>
	public static bool within( int index, int min_var, int max_var )
	{
		return ( ( index >= min_var ) && ( index < max_var) );
	}

	public static bool within( float index, float min_var, float max_var )
	{
		return ( ( index >= min_var ) && ( index < max_var) );
	}

	public static bool within_inclusive( int index, int min_var, int max_var )
	{
		return ( ( index >= min_var ) && ( index <= max_var) );
	}

	public static bool within_inclusive( float index, float min_var, float max_var )
	{
		return ( ( index >= min_var ) && ( index <= max_var) );
	}

    // Returns the percent of the remaining value while guarding against 0 as a value.
    static public float compute_percent( float current_value, float current_max )
    {
        // The result is a fraction and is not clamped: 30 of 120 gives 0.25, and 150 of 100 gives
        // 1.5. A zero or negative max gives 0.
        if (current_max > 0.0f)
        {
            return current_value / current_max;
        }
        else
        {
            return 0.0f;
        }
    }
}
