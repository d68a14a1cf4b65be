/*
 * Puts the casting hero into a temporary frenzy. Trigger saves the hero's weapon and controller,
 * equips a secondary weapon built from weapon id 8 with twice the current weapon's sphere damage,
 * grants the Frenzy power-up and hands control to the frenzy controller. That controller receives
 * Callback, which restores the saved weapon and controller, so Trigger must run first and the
 * caster must be a Hero.
 */
using Microsoft.Xna.Framework;
using AlroZa.Loader;
using TorteNor;

namespace AlroZa.Creatures.Specials
{
    internal class GunnerSpecial : Special
    {
        private Weapon frenzyWeapon_;
        private Weapon heroWeapon_;
        private AlroZa.Creatures.Controller.ICreatureController heroDefaultController_;

        public override void Trigger(Vector2 position, Vector2 orientation)
        {
            Hero owner = caster_ as Hero;

            // This is read before SetController below replaces it, so Callback can restore the
            // hero's own controller.
            heroDefaultController_ = owner.Controller;

            heroWeapon_ = caster_.EquippedWeapon;
            frenzyWeapon_ = WeaponLoader.GetWeapon(8);
            frenzyWeapon_.IsSecondaryWeapon = true;
            // For example, a sphere damage of 15 gives a base damage of 30, which the next line
            // copies into the frenzy weapon's sphere.
            frenzyWeapon_.BaseDamage = (short)(heroWeapon_.DamageSphere.Damage * 2);
            frenzyWeapon_.DamageSphere.Damage = frenzyWeapon_.BaseDamage;
            frenzyWeapon_.Owner = owner;
            frenzyWeapon_.DamageLevel = heroWeapon_.DamageLevel;

            owner.EquippedWeapon = frenzyWeapon_;

            PowerUp powerUp = PowerUpLoader.GetPowerUpByName("Frenzy", 1,"Gunner","Spile Gun");
            owner.TakePowerUp(powerUp, false);

            owner.SetController(Creature.ControllerType.FrenzyController);
            owner.Controller.Initialize(GameState.GameTime);
            owner.Controller.CallbackFunction = Callback;
        }

        public void Callback()
        {
            caster_.EquippedWeapon = heroWeapon_;
            caster_.Controller = heroDefaultController_;
        }
    }
}
