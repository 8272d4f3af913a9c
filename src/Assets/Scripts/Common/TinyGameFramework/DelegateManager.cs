/// <summary>
/// Groups delegate types used across the game: lookup by ID, damage and death callbacks, UI events
/// and plain callbacks.
/// </summary>
public class DelegateManager
{
    public delegate T FindT<T>(int id);

    public delegate void ObjectDelegate(object obj);

    public delegate void PlayerDamageDelegate(BattlePlayer attacker, BattlePlayer player, int lastlife);

    public delegate void PlayerDeathDelegate(BattlePlayer player);

    public delegate void UIEventDelegate(UnityEngine.GameObject go);

    public delegate void VoidDelegate();
    
    public delegate void VoidDelegate2(int n);
}
