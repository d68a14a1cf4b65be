/*
 * Weapon kinds and playable character classes with fixed numeric values.
 */
namespace AlroZa.Creatures
{
    enum WeaponType
    {
        Melee,
        Ranged
    };

    enum CharacterClass
    {
        Gunner = 0,
        Rogue = 1,
        Mage = 2, 
        Priestess = 3,
    };
}
