/*
 * Marks a UI component whose look is switched by a state name.
 */
namespace Game.UI
{
    public interface IStateChangeable
    {
        string State { get; set; }
    }
}
