/// <summary>
/// Hero names and ids (1-based, 0 = none). The names equal HeroBoard's list and the heroList
/// children; ids 4-6 are the store heroes.
/// </summary>
public class Hero
{
    public static string[] HERO_NAMES = { "Assault", "Recon", "Engineer", "Support", "HeavyGunner", "Marksman" };

    public static int GetHeroIdByName(string name)
    {
        return System.Array.IndexOf(HERO_NAMES, name) + 1;
    }

    public static string GetHeroNameById(int id)
    {
        return id >= 1 && id <= HERO_NAMES.Length ? HERO_NAMES[id - 1] : null;
    }
}
