/*
 * Plain string record naming a class and describing its weapon and stats.
 */
namespace AlroZa 
{
    public struct ClassDescription
    {
        #region attributes
        public string ClassName;
        public string Weapon, Damage, Firerate, Speed, Life, Secondary, Special;
        #endregion
    }
}
