/*
 * Links one stat to another by adding a fixed fraction of the source stat's value to a layer of
 * the target stat.
 */
namespace Zaltanix.RPG.Stats.Linking
{
    public class RatioBasedLinker : StatLinker
    {
        float ratio;

        /// <summary>
        /// Recomputed on every call and truncated to int, e.g. source 57 with ratio 0.1 gives 5. If
        /// the source changes between ApplyTo and UnApplyFrom, a different amount is subtracted
        /// than was added.
        /// </summary>
        private int Value => (int)(Stat.GetValue(valueType) * ratio);

        public RatioBasedLinker(IStat stat, float ratio, EStatValueType valueType = EStatValueType.Modified) : base(stat, valueType)
        {
            this.ratio = ratio;
        }

        public override void ApplyTo(Stat statToApply)
        {
            statToApply.InternalSetValue(valueType, statToApply.GetValue(valueType) + Value);
        }

        public override void UnApplyFrom(Stat statToApply)
        {
            statToApply.InternalSetValue(valueType, statToApply.GetValue(valueType) - Value);
        }
    }
}
