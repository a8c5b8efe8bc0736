/// <summary>
/// Names three kinds of task as plain enum values numbered from 0.
/// </summary>
public enum TaskType
{
    PassLevel,
    DestroyItem,
    PurchaseTime
}
