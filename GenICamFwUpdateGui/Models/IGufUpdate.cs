/*
 * One GUF update: file location, release information and its device condition.
 */
namespace GenICamFwUpdateGui.Models
{
    interface IGufUpdate
    {
        string LocationPath { get; }
        IUpdateInfo Info { get; }
        ICondition Condition { get; }
    }    
}
