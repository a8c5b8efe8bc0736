/// <summary>
/// Empty abstract base type with no members of its own.
/// </summary>
public abstract class IUserData
{
    
}
