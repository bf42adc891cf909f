using System.Linq;
using Yargis.Components;

namespace Yargis
{
    /// <summary>
    /// Statistics of an entity shown beside its name in lists.
    /// </summary>
    public class EntityStats
    {
        private readonly Entity entity;

        public EntityStats(Entity entity)
        {
            this.entity = entity;
        }

        /// <summary>
        /// The rank: how many upgrade levels have been bought for the entity's values in all.
        /// </summary>
        public int GetRank()
        {
            return entity.Components.OfType<IValueComponent>()
                .Select(c => c.GetInterceptors())
                .Where(i => i != null && i.Count > 0)
                .Select(i => i.Get<UpgradePattern>())
                .Where(u => u != null)
                .Sum(u => u.CurrentLevel);
        }
    }
}
