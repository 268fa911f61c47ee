/*
 * String state names shared by KButton, KScrollbar and KSlider for their state children.
 */
namespace Game.UI
{
	public class KButtonState
	{
		public const string NORMAL = "normal";
		public const string OVER = "over";
		public const string DOWN = "down";
		public const string DISABLE = "disable";
	}
}
