/*
 * Upgrades loaded settings and player data from older save versions one version step at a time.
 * DoCompatibilityOperations keeps calling PerformCompatibility, which switches on
 * settings.GameVersion. Each step may change settings, ships or inventories, then writes the next
 * version and returns true so the loop runs again. The loop stops at a version whose case returns
 * false, or at any version the switch does not list. Some steps rebuild every player's inventory
 * from the TypesStore templates using FixEntityList or FixEntityList2 and then call OnDeserialize
 * on the player.
 */
namespace Yargis.LoadSave
{
    using System.Linq;

    using Yargis.Components;

    using Renderer = Rendering.Renderer;

    internal static class LoaderExtension
    {
        internal static void DoCompatibilityOperations(GameSettings settings, Loader loader)
        {
            bool ShouldRerun;

            // Every case that returns true also changes GameVersion, which lets the loop end. A
            // true return that left the version unchanged would run the same step forever.
            // Example: "FINAL-10" becomes "FINAL-11", then "FINAL-12", "FINAL-13" and "FINAL-14",
            // which returns false.
            do
            {
                ShouldRerun = PerformCompatibility(settings, loader);
            }
            while (ShouldRerun);
        }

        // Returns true if we should rerun the compatibility operations.
        private static bool PerformCompatibility(GameSettings settings, Loader loader)
        {
            // Starting from "FINAL-24", the chain runs through every later step to "RC-1". "RC-1"
            // has no case, so it reaches the final return false.
            switch (settings.GameVersion) {
                // Steps to "FINAL-09", and that case returns false, so the migration ends there.
                case "FINAL-08":
                    settings.NetMidgameJoins = true;
                    settings.GameVersion = "FINAL-09";
                    return true;
                case "FINAL-09":
                    return false;
                case "FINAL-10":
                    settings.GameVersion = "FINAL-11";
                    return true;
                case "FINAL-11":
                    settings.GameVersion = "FINAL-12";
                    return true;
                case "FINAL-12":
                    settings.GameVersion = "FINAL-13";
                    return true;
                case "FINAL-13":
                    settings.GameVersion = "FINAL-14";
                    return true;
                case "FINAL-14":
                    return false;
                case "FINAL-15":
                    return false;
                case "FINAL-16":
                    return false;
                case "FINAL-17":
                    return false;
                case "FINAL-18":
                    settings.GameVersion = "FINAL-19";
                    return true;
                case "FINAL-19":
                    return false;
                case "FINAL-20":
                    return false;
                case "FINAL-21":
                    settings.GameVersion = "FINAL-22";
                    return true;
                case "FINAL-22":
                    return false;
                case "FINAL-23":
                    // Turns vertical sync off for saves at this version.
                    settings.GraphicsVSync = false;
                    settings.GameVersion = "FINAL-24";
                    return true;
                case "FINAL-24":
                    // Gives each player without ships a default ship, adds it to the inventory and
                    // makes it the current ship. Players who already own a ship are left as they
                    // are.
                    for (int i = 0; i < Global.PlayersStore.Count; i++)
                    {
                        Player p = Global.PlayersStore[i];
                        if (p.Ships.Count == 0)
                        {
                            Entity ship = PlayerSetup.CreateDefaultShip(p);
                            p.Inventory.Add(ship);
                            p.CurrentShip = ship;
                        }
                    }
                    settings.GameVersion = "FINAL-25";
                    return true;
                case "FINAL-25":
                    settings.GameVersion = "FINAL-26";
                    return true;
                case "FINAL-26":
                    // Only a frame-rate cap that is already set is reset to the default; a null
                    // value stays null.
                    if (settings.GraphicsMaxFrameRate.HasValue)
                        settings.GraphicsMaxFrameRate = GameSettings.GraphicsMaxFrameRateDefault;
                    settings.GameVersion = "FINAL-27";
                    return true;
                case "FINAL-27":
                    settings.GameVersion = "FINAL-28";
                    return true;
                case "FINAL-28":
                    settings.GameVersion = "FINAL-29";
                    return true;
                case "FINAL-29":
                    settings.GameVersion = "FINAL-30";
                    return true;
                case "FINAL-30":
                    settings.GameVersion = "FINAL-31";
                    return true;
                case "FINAL-31":
                    settings.GameVersion = "FINAL-32";
                    return true;
                case "FINAL-32":
                    // Replaces the HP change script on every ship that has an HPComponent; ships
                    // without one are skipped.
                    for (int i = 0; i < Global.PlayersStore.Count; i++)
                    {
                        Player p = Global.PlayersStore[i];
                        for (int j = 0; j < p.Ships.Count; j++)
                        {
                            HPComponent HPComp = p.Ships[j].GetComp<HPComponent>();
                            if (HPComp != null) 
                                HPComp.ChangeScript = ShipTypes.HPChangeScriptDamageFire;
                        }
                    }

                    // Writes to Global.Settings, not to the settings parameter. SMAA
                    // post-processing is chosen when GraphicsSMAA is above 0, and None otherwise;
                    // the GUI setting follows the same rule.
                    Global.Settings.GraphicsPostProcess = (Global.Settings.GraphicsSMAA > 0) ? (int)Renderer.PostProcessingMethod.SMAA : (int)Renderer.PostProcessingMethod.None;
                    Global.Settings.GraphicsPostProcessGUI = (Global.Settings.GraphicsSMAA > 0) ? (int)Renderer.PostProcessingMethod.SMAAGUI : (int)Renderer.PostProcessingMethod.None;

                    settings.GameVersion = "FINAL-33";
                    return true;
                case "FINAL-33":
                    settings.GameVersion = "FINAL-34";
                    return true;
                case "FINAL-34":
                    for (int i = 0; i < Global.PlayersStore.Count; i++)
                    {
                        Player p = Global.PlayersStore[i];
                        // Replaces the whole inventory with rebuilt entities, then calls
                        // OnDeserialize on the player once the new entities are in place.
                        p.Inventory = FixEntityList(p.Inventory, null, p);
                        p.OnDeserialize();
                    }
                    settings.GameVersion = "FINAL-35";
                    return true;
                case "FINAL-35":
                    settings.GameVersion = "FINAL-36";
                    return true;
                case "FINAL-36":
                    for (int i = 0; i < Global.PlayersStore.Count; i++)
                    {
                        Player p = Global.PlayersStore[i];
                        for (int j = 0; j < p.Ships.Count; j++)
                        {
                            // Assigns the shared death script to each ship that has a
                            // DeathComponent.
                            DeathComponent DeathComp = p.Ships[j].GetComp<DeathComponent>();
                            if (DeathComp != null) 
                                DeathComp.DeathScript = (LuaRunner)ShipTypes.DeathScript;
                        }
                    }

                    settings.GameVersion = "FINAL-37";
                    return true;
                case "FINAL-37":
                    for (int i = 0; i < Global.PlayersStore.Count; i++)
                    {
                        Player p = Global.PlayersStore[i];
                        // Same rebuild as the "FINAL-34" step, except that upgrade levels from the
                        // old entities are copied over.
                        p.Inventory = FixEntityList2(p.Inventory, null, p);
                        p.OnDeserialize();
                    }
                    settings.GameVersion = "FINAL-38";
                    return true;
                case "FINAL-38":
                    settings.GameVersion = "FINAL-39";
                    return true;
                case "FINAL-39":
                    settings.GameVersion = "FINAL-40";
                    return true;
                case "FINAL-40":
                    settings.GameVersion = "FINAL-41";
                    return true;
                case "FINAL-41":
                    // "RC-1" has no case of its own, so the next pass ends the loop.
                    settings.GameVersion = "RC-1";
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Repairs out-of-date serializations of entities.
        /// 
        /// It works as follows:
        /// 
        /// 1) An out-of-date serialized EntityList is read into this method.
        /// 2) A new EntityList is created.
        /// 3) For each entity in the original list, a new entity is created with the correct type from the TypesStore.
        /// 4) The new entity is then parented correctly within the new list structure.
        /// 5) OnDeserialize is called on the new entity.
        /// 
        /// </summary>
        /// <param name="original">The original, outdated, entitylist.</param>
        /// <param name="newparent">The new, correct, parent.</param>
        /// <returns>The new, correct, entitylist.</returns>
        static private EntityList FixEntityList(EntityList original, Entity newparent, Player owner)
        {
            // An empty original list produces an empty new list.
            var list = new EntityList();

            for (int i = 0; i < original.Count; i++)
            {
                Entity e = original[i];
                // Only ID and Name are copied from the old entity; every other value comes from
                // the template instance.
                Entity newEntity = Global.TypesStore[e.TemplateName].CreateInstance();
                newEntity.ID = e.ID;
                newEntity.Name = e.Name;
                newEntity.Parent = newparent;
                newEntity.Owner = owner;
                // Recurses into the new instance's own Objects taken from the template, not into
                // the old entity's children. Children are therefore rebuilt with the new parent
                // and owner, and their OnDeserialize runs before the parent's.
                newEntity.Objects = FixEntityList(newEntity.Objects, newEntity, owner);
                newEntity.OnDeserialize();
                list.Add(newEntity);
            }

            return list;
        }

        /// <summary>
        /// Fixes the upgrade level serialization for old saves
        /// </summary>
        static private EntityList FixEntityList2(EntityList original, Entity newparent, Player owner)
        {
            Entity newEntity;
            int i;

            var list = new EntityList();

            for (i = 0; i < original.Count; i++)
            {
                Entity e = original[i];
                newEntity = Global.TypesStore[e.TemplateName].CreateInstance();
                newEntity.ID = e.ID;
                newEntity.Name = e.Name;
                newEntity.Parent = newparent;
                newEntity.Owner = owner;
                // Child entities go through FixEntityList, so upgrade levels are copied only for
                // entities at this level of the list.
                newEntity.Objects = FixEntityList(newEntity.Objects, newEntity, owner);
                newEntity.OnDeserialize();
                list.Add(newEntity);

                // Each old upgrade is matched by name to the rebuilt entity. Example: if
                // NumberAllowed is 5, an old level of 3 is copied (3 < 4), while a level of 4
                // keeps the template's starting level.
                foreach (UpgradePattern u in e.Components.OfType<UpgradePattern>())
                {
                    UpgradePattern newupgrade = newEntity.GetComp<UpgradePattern>(u.Name);
                    if (newupgrade != null) // there is a new version of this upgrade
                        if (u.CurrentLevel < newupgrade.NumberAllowed - 1) // if the old version had a lower level than our new max
                            newupgrade.CurrentLevel = u.CurrentLevel; // copy the upgrade level
                }
            }

            return list;
        }
    }
}
