namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// Pairs a material name with the prefix text used for it.
    /// </summary>
    public class PrefixSetting
    {

        public string MaterialName { get; set; }

        public string PrefixValue { get; set; }
    }
}
