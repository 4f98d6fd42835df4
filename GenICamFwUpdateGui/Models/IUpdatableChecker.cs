/*
 * Contract for a single yes-or-no updatable check that takes no arguments.
 */
namespace GenICamFwUpdateGui.Models
{
    interface IUpdatableChecker
    {
        bool IsUpdatable();
    }
}
