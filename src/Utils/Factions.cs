/*
 * The sides an entity can belong to. Neutral is the zero value and therefore the default.
 */
namespace Utils
{
    public enum EntityFaction
    {
        Neutral,
        Player,
        Enemy
    }
}
