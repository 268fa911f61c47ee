/*
 * Text variant of StateChangeable that keeps the default localScale scaling.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Game.UI
{
	public class StateText
		: StateChangeable<Text>
	{
		
	}
}
