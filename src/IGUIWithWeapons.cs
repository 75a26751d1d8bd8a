/// <summary>
/// A screen with a weapon choice that WeaponLevelUpModule reports to.
/// </summary>
public interface IGUIWithWeapons
{
    WeaponData GetCurrentWeapon();
    void OnNoGunKit();
    void OnLevelUpSuccessful();
}
