/// <summary>
/// Adds coins to the saved total, then broadcasts COINS_CHANGE with no body.
/// </summary>
public class IAPManager : Manager
{
    public void AddCoins(int coins)
    {
        InitScript.AddCoinsCount(coins);
        AppFacade.Instance.SendMessageCommand("COINS_CHANGE", null);
    }
}
