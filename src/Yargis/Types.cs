using System;
using Yargis.Components;
using Microsoft.Xna.Framework;
using XEL;

namespace Yargis
{
    /// <summary>
    /// Handles building all sorts of entities that do stuff in the world.
    /// </summary>
    public static class Types
    {
        /// <summary>
        /// Scales the model uniformly so its bounding sphere radius equals targetRadius; a radius
        /// of 10 with target 50 gives scale 5. Position is not changed.
        /// </summary>
        public static void ScaleAndCenter(ModelComponent model, float targetRadius)
        {
            if (model == null || model.Model == null)
                return;

            BoundingSphere sphere = XEL.GraphicsExtensions.MeasureModel(model.Model);
            float scale = targetRadius / sphere.Radius;

            model.Adjust.Scale = new Vector3(scale);
        }

        /// <summary>
        /// Builds all of the assets in the game.
        /// </summary>
        /// <returns>A list of the assets built.</returns>
        public static EntityList BuildTypes()
        {
            EntityList L = new EntityList();

            // Each Create call adds its group to L, and the list is sorted only after every group
            // is in.
            // Order matters: the static objects bring the death emitters that later groups look
            // up by name, ships take weapons and utility parts by name, and turrets take weapons.
            _CreateObj.CreateObjects(L);
            EntityCreator.CreateAsteroids(L);
            ItemList.Load(L);
            WeaponCatalog.AddWeapons(L);
            ArmorTypes.AddArmorTree(L);
            EngineStore.CreateDragonStore(L);
            comps.defaults(L);
            Weapons.Create(L);
            ShipTypes.Create(L);
            _CreateObj.CreateTurrets(L);

            // Entities with no Unlockable sort first, then entities by requirements, then price,
            // then name.
            L.Sort(Unlockable.CompareEntities);

            return L;
        }
    }
}
