/*
 * Declares the namespace-wide enumerations for teams, value modifiers, attenuation curves,
 * creature states, playfield locations, and power-up kinds and targets; each holds only named
 * constants and no logic.
 */
using System;

namespace TorteNor
{
    public enum Team
    {
        /// <summary>
        /// As the first member, None has the value 0, so a Team field left unset reads as None.
        /// </summary>
        None,
        Heroes,
        Zombies
    }

    public enum Modifier
    {
        Add,
        Multiply
    }

    public enum AttenuationType
    {
        None,
        SquareRoot,
        Linear,
        Squared,
        Cubic
    }

    public enum CreatureState
    {
        Idle,
        Walking,
        Attacking,
        Dying,
        Dead,
        Spawning,
        Casting,
        Escaping,
        Escaped,
        Flying
    }

    public enum PlayfieldLocation
    {
        AnyBorder,
        BorderTop,
        BorderBottom,
        BorderLeft,
        BorderRight,
        Center,
        Frame,
        Random
    }

    public enum PowerUpType
    {
        Upgrade,
        Booster,
        AutoBooster,
        Consumable
    }

    public enum PowerUpTarget
    {
        Character,
        Weapon,
        Both
    }

}
