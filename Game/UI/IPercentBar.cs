/*
 * Exposes a bar's fill both as an integer percent and as a value.
 */
namespace Game.UI
{
    public interface IPercentBar
    {
        int Percent { get; set; }
        float Value { get; set; }
    }
}
