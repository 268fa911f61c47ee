/*
 * Shows a 0 to 1 value by horizontally scaling the StateImage on the "bar" child.
 */
using System;

namespace Game.UI
{
	public class KProgressBar : KContainer
	{
	    private float _value;
	    private StateImage _bar;

	    protected override void Awake()
	    {
	        _bar = GetChild("bar").GetComponent<StateImage>();
	    }

	    public int Percent
	    {
	        get
	        {
	            // The cast truncates, so a value of 0.999 reads as 99, not 100.
	            return (int) (_value * 100);
	        }
	        set
	        {
	            Value = value/100f;
	        }
	    }

	    public float Value
	    {
	        get
	        {
	            return _value;
	        }
	        set
	        {
	            // Clamped to 0 to 1 before scaling, so Percent = 150 shows a full bar and reads
	            // back as 100.
	            _value = Math.Max(0.0f, Math.Min(1.0f, value));
	            _bar.ScaleX =_value;
	        }
	    }
	}
}
