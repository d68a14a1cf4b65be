/*
 * Holds a creature's numeric stats and movement flags, and combines sets of them field by field
 * with + and *, so base values can be summed with item bonuses or scaled by multipliers. Both
 * operators only touch the ten numeric fields. The four flags CanAttackWhileWalking, Flying,
 * Luring and Trampling come back false in the result. Attributes(0) is the neutral value for + and
 * Attributes(1) the neutral value for * on those numeric fields.
 */
using System.Linq;


namespace TorteNor
{
    /// <summary>
    /// This class stores the attributes of a hero or zombie.
    /// This class is used for attributes of a certain hero type (class)
    /// or for temporary changes of these attributes because of items.
    /// 
    /// To get the actual attributes, you have to add the values from
    /// hero type and all items thats should be taken into consideration.
    /// 
    /// </summary>
    public class Attributes
    {
        #region Fields
        public float AttackRate { get; set; }
        public bool CanAttackWhileWalking { get; set; }
        public int Experience { get; set; }
        public bool Flying { get; set; }
        public float Life { get; set; }
        public float LifeRegenerationRate { get; set; }
        public bool Luring { get; set; }
        public float Mana { get; set; }
        public float ManaRechargeRate { get; set; }
        public float MaxLife { get; set; }
        public float MaxMana { get; set; }
        public float Speed { get; set; }
        public bool Trampling { get; set; }
        public float TurningSpeed { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// All numeric fields start at 0 and all flags at false.
        /// </summary>
        public Attributes()
            : this(0)
        {
        }

        /// <summary>
        /// Construct object with a default value.
        /// </summary>
        public Attributes(int val)
        {
            // Sets every numeric field to the same value and leaves the flags false. Passing 1
            // builds a multiplier that leaves stats unchanged under *.
            AttackRate = val;
            Experience = val;
            Life = val;
            LifeRegenerationRate = val;
            
            MaxLife = val;
            Mana = val;
            ManaRechargeRate = val;
            MaxMana = val;
            Speed = val;
            TurningSpeed = val;
        }

        /// <summary>
        /// Life starts equal to maxLife, so the creature begins at full health. Mana, MaxMana,
        /// LifeRegenerationRate and ManaRechargeRate stay 0.
        /// </summary>
        public Attributes(int experience, float attackRate, int maxLife, float speed, float turningSpeed)
        {
            AttackRate = attackRate;
            Experience = experience;
            Life = maxLife;
            MaxLife = maxLife;
            Speed = speed;
            TurningSpeed = turningSpeed;
        }

        #endregion


        #region Operators

        /// <summary>
        /// Example: Speed 2 plus an item's Speed 0.5 gives 2.5. Neither operand is changed; a new
        /// object is returned.
        /// </summary>
        public static Attributes operator +(Attributes left, Attributes right)
        {
            return new Attributes()
            {
                AttackRate = left.AttackRate + right.AttackRate,
                Experience = left.Experience + right.Experience,
                Life = left.Life + right.Life,
                LifeRegenerationRate = left.LifeRegenerationRate + right.LifeRegenerationRate,
                Mana = left.Mana + right.Mana,
                ManaRechargeRate = left.ManaRechargeRate + right.ManaRechargeRate,
                MaxLife = left.MaxLife + right.MaxLife,
                MaxMana = left.MaxMana + right.MaxMana,
                Speed = left.Speed + right.Speed,
                TurningSpeed = left.TurningSpeed + right.TurningSpeed
            };
        }

        /// <summary>
        /// Experience is multiplied as an integer. A multiplier built with Attributes() zeroes
        /// every numeric field, so multipliers need Attributes(1) as their base.
        /// </summary>
        public static Attributes operator *(Attributes left, Attributes right)
        {
            return new Attributes()
            {
                AttackRate = left.AttackRate * right.AttackRate,
                Experience = left.Experience * right.Experience,
                Life = left.Life * right.Life,
                LifeRegenerationRate = left.LifeRegenerationRate * right.LifeRegenerationRate,
                Mana = left.Mana * right.Mana,
                ManaRechargeRate = left.ManaRechargeRate * right.ManaRechargeRate,
                MaxLife = left.MaxLife * right.MaxLife,
                MaxMana = left.MaxMana * right.MaxMana,
                Speed = left.Speed * right.Speed,
                TurningSpeed = left.TurningSpeed * right.TurningSpeed
            };
        }
        #endregion

        /// <summary>
        /// Shallow-copy this instance.
        /// </summary>
        public Attributes Clone()
        {
            // Every field is a value type, so the copy shares nothing with the original and can be
            // changed on its own.
            return (Attributes)MemberwiseClone();
        }
    }

}
