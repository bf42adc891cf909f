/*
 * Builds the four armor plating entities (iron, aluminium, titanium and steel) and appends them,
 * in that order, to the given list. Each entity is assembled from components: a defense value
 * stored under a combined component name, unlock terms, several upgrade patterns, a mass, an
 * interceptor tied to the parent's HP component, and a model. Each entity is then tagged as armor
 * and given a description. Each model is adjusted after construction by fetching its
 * ModelComponent back from the entity. Titanium alone also carries a power generator, a power
 * upgrade and an extra power-valued component.
 */
namespace Yargis
{
    using Microsoft.Xna.Framework;

    using Yargis.Components;

    using Scalar = XEL.GUI.Scalar;

    internal static class ArmorTypes
    {
        /// <summary>
        /// Mutates and returns the same list instance that was passed in, so the caller can either
        /// chain the call or ignore the return value.
        /// </summary>
        static internal EntityList AddArmorTree(EntityList armor)
        {
            #region Iron
            // CompNames.Defense + CompNames.HP is concatenated here, in the "Iron Value" selector
            // and in the interceptor. The selectors find components by that combined name, so
            // every spelling of it must stay identical. The upgrade names are matched by name when
            // old saves are migrated, so renaming one stops saved levels from carrying over. Mass
            // is 200 * 500 = 100,000. The interceptor uses a 0.05f factor as a Multiplier, selects
            // the parent's HPComponent and uses Variables.SizeVar.
            Entity iron = new Entity(
                name: "Iron Plating",
                components: new IEntityComponent[]
                {
                    new ValueComponent<float>(Components.CompNames.Defense + Components.CompNames.HP, 200),
                    new Unlockable(2000, new UnlockReqs(4)),
                    new UpgradePattern(
                        "Iron Hull",
                        new ComponentSelector(Components.CompNames.HP, typeof(Components.IValueComponent)),
                        Scalar.Parse("2"),
                        5,
                        500,
                        Scalar.Parse("2")),
                    new UpgradePattern(
                        "Iron Value",
                        new ComponentSelector(Components.CompNames.Defense + Components.CompNames.HP, typeof(Components.IValueComponent)),
                        Scalar.Parse("2"),
                        5,
                        500,
                        Scalar.Parse("2")),
                    new UpgradePattern(
                        "Iron Plating Mass",
                        new ComponentSelector(Components.CompNames.MASS, typeof(Components.IValueComponent)),
                        Scalar.Parse("1.05"),
                        5,
                        100,
                        Scalar.Parse("2")),
                    CompFactory.Mass(200 * 500),
                    new InterceptorComponent<float>(
                        Components.CompNames.Defense + Components.CompNames.HP,
                        0.05f,
                        ArithmeticRole.Multiplier,
                        new ComponentSelector(Components.CompNames.HP, typeof(Components.HPComponent)),
                        Variables.SizeVar,
                        EntitySelector.Parent, false, false, false, true),
                    new ModelComponent(@"Models/Armor/IronArmor")})
            {
                // The plain properties are set in an object initializer after the constructor has
                // received the component array.
                Category = CategoryEnum.Armor,
                type = typeEnum.armor,
                Description =
@"Bonus: [STAT Armor]5%[BLACK] increase, Hull [STAT Armor]10%[BLACK] increase, Value [STAT Armor]10%[BLACK] increase, Mass [STAT Mass]5%[BLACK] increase per level."
            };
           // GetComp finds the ModelComponent added in the array above. The adjustment is applied
           // to that stored component, not to a copy.
           var ironModel = iron.GetComp<ModelComponent>();
            // The single-float Vector3 constructor sets X, Y and Z to the same value, so the scale
            // is uniform.
            ironModel.Adjust.Scale = new Vector3(18.05142f);
            // Rotates the model 90 degrees about the X axis. Every plating in this method uses the
            // same rotation.
            ironModel.Adjust.RotationInDegrees = new Vector3(90, 0, 0);
            // Entities are appended in tier order: iron, aluminium, titanium, steel.
            armor.Add(iron);
            #endregion
            #region Aluminium
            // Same layout as iron, with a defense value of 150, unlock terms of 5000 and 12, and
            // mass 150 * 500 = 75,000. Its upgrades keep the iron names but use different
            // arguments, and its interceptor factor is 0.
            Entity aluminium = new Entity(
                name: "Aluminium Plating",
                components: new IEntityComponent[]
                {
                    new ValueComponent<float>(Components.CompNames.Defense + Components.CompNames.HP, 150),
                    new Unlockable(5000, new UnlockReqs(12)),
                    new UpgradePattern(
                        "Iron Hull",
                        new ComponentSelector(Components.CompNames.HP, typeof(Components.IValueComponent)),
                        Scalar.Parse("2"),
                        5,
                        400,
                        Scalar.Parse("2")),
                    new UpgradePattern(
                        "Iron Value",
                        new ComponentSelector(Components.CompNames.Defense + Components.CompNames.HP, typeof(Components.IValueComponent)),
                        Scalar.Parse("6"),
                        5,
                        300,
                        Scalar.Parse("2")),
                    new UpgradePattern(
                        "Iron Plating Mass",
                        new ComponentSelector(Components.CompNames.MASS, typeof(Components.IValueComponent)),
                        Scalar.Parse("1.05"),
                        6,
                        600,
                        Scalar.Parse("2")),
                    CompFactory.Mass(150 * 500),
                    new InterceptorComponent<float>(
                        Components.CompNames.Defense + Components.CompNames.HP,
                        0,
                        ArithmeticRole.Multiplier,
                        new ComponentSelector(Components.CompNames.HP, typeof(Components.HPComponent)),
                        Variables.SizeVar,
                        EntitySelector.Parent, false, false, false, true),
                    new ModelComponent(@"Models/Armor/AluminiumArmor")})
            {
                // The [STAT ...] and [BLACK] tokens are inline markup inside the description text.
                Category = CategoryEnum.Armor,
                type = typeEnum.armor,
                Description =
@"Bonus: [STAT Armor]10%[BLACK] increase, Hull [STAT Armor]10%[BLACK] increase, Value [STAT Armor]30%[BLACK] increase, Mass [STAT Mass]6%[BLACK] increase per level."
            };
            // Aluminium uses its own scale, 18.11413, instead of the 18.05142 shared by the other
            // three platings.
            var aluminiumModel = aluminium.GetComp<ModelComponent>();
            aluminiumModel.Adjust.Scale = new Vector3(18.11413f);
            aluminiumModel.Adjust.RotationInDegrees = new Vector3(90, 0, 0);
            armor.Add(aluminium);
            #endregion
            #region Titanium
            // Shares aluminium's defense value, mass and first two upgrades, with unlock terms of
            // 5000 and 16. It adds a "Titanium Power" upgrade on the POWER component, a power
            // generator created with 20f for the parent entity, and a value of 200 under
            // CompNames.Defense + CompNames.POWER.
            Entity titanium = new Entity(
                name: "Titanium Plating",
                components: new IEntityComponent[]
                {
                    new ValueComponent<float>(Components.CompNames.Defense + Components.CompNames.HP, 150),
                    new Unlockable(5000, new UnlockReqs(16)),
                    new UpgradePattern(
                        "Iron Hull",
                        new ComponentSelector(Components.CompNames.HP, typeof(Components.IValueComponent)),
                        Scalar.Parse("2"),
                        5,
                        400,
                        Scalar.Parse("2")),
                    new UpgradePattern(
                        "Iron Value",
                        new ComponentSelector(Components.CompNames.Defense + Components.CompNames.HP, typeof(Components.IValueComponent)),
                        Scalar.Parse("6"),
                        5,
                        300,
                        Scalar.Parse("2")),
                    new UpgradePattern(
                        "Titanium Power",
                        new ComponentSelector(Components.CompNames.POWER, typeof(Components.IValueComponent)),
                        Scalar.Parse("2"),
                        6,
                        600,
                        Scalar.Parse("2")),
                    new UpgradePattern(
                        "Titanium Plating Mass",
                        new ComponentSelector(Components.CompNames.MASS, typeof(Components.IValueComponent)),
                        Scalar.Parse("1.06"),
                        6,
                        600,
                        Scalar.Parse("2")),
                    CompFactory.Mass(150 * 500),
                    new InterceptorComponent<float>(
                        Components.CompNames.Defense + Components.CompNames.HP,
                        0,
                        ArithmeticRole.Multiplier,
                        new ComponentSelector(Components.CompNames.HP, typeof(Components.HPComponent)),
                        Variables.SizeVar,
                        EntitySelector.Parent, false, false, false, true),
                    new ModelComponent(@"Models/Armor/TitaniumArmor"),
                    CompFactory.PowerGenerator(20f, EntitySelector.Parent),
                    new ValueComponent<float>(Components.CompNames.Defense + Components.CompNames.POWER, 200)})
            {
                // The description lists a Power bonus, which only this plating has.
                Category = CategoryEnum.Armor,
                type = typeEnum.armor,
                Description = 
@"Bonus: [STAT Armor]10%[BLACK] increase, Hull [STAT Armor]10%[BLACK] increase, Value [STAT Armor]30%[BLACK] increase, Power [STAT Power]10%[BLACK] increase, Mass [STAT Mass]6%[BLACK] increase per level."
            };
            // The model comes from the "Models/Armor/TitaniumArmor" entry in the component array.
            var titaniumModel = titanium.GetComp<ModelComponent>();
            titaniumModel.Adjust.Scale = new Vector3(18.05142f);
            titaniumModel.Adjust.RotationInDegrees = new Vector3(90, 0, 0);
            armor.Add(titanium);
            #endregion
            #region Steel
            // Has the highest tier values: a defense value of 350, unlock terms of 10000 and 22,
            // and an interceptor factor of 0.15f. Its mass is 300 * 500 = 150,000.
            Entity steel = new Entity(
                name: "Steel Plating",
                components: new IEntityComponent[]
                {
                    new ValueComponent<float>(Components.CompNames.Defense + Components.CompNames.HP, 350),
                    new Unlockable(10000, new UnlockReqs(22)),
                    new UpgradePattern(
                        "Iron Hull",
                        new ComponentSelector(Components.CompNames.HP, typeof(Components.IValueComponent)),
                        Scalar.Parse("2"),
                        7,
                        600,
                        Scalar.Parse("2")),
                    new UpgradePattern(
                        "Iron Value",
                        new ComponentSelector(Components.CompNames.Defense + Components.CompNames.HP, typeof(Components.IValueComponent)),
                        Scalar.Parse("2"),
                        7,
                        600,
                        Scalar.Parse("2")),
                    new UpgradePattern(
                        "Iron Plating Mass",
                        new ComponentSelector(Components.CompNames.MASS, typeof(Components.IValueComponent)),
                        Scalar.Parse("1.05"),
                        5,
                        600,
                        Scalar.Parse("2")),
                    CompFactory.Mass(300 * 500),
                    new InterceptorComponent<float>(
                        Components.CompNames.Defense + Components.CompNames.HP,
                        0.15f,
                        ArithmeticRole.Multiplier,
                        new ComponentSelector(Components.CompNames.HP, typeof(Components.HPComponent)),
                        Variables.SizeVar,
                        EntitySelector.Parent, false, false, false, true),
                    new ModelComponent(@"Models/Armor/SteelArmor")})
            {
                Category = CategoryEnum.Armor,
                type = typeEnum.armor,
                Description =
@"Bonus: [STAT Armor]15%[BLACK] increase, Hull [STAT Armor]10%[BLACK] increase, Value [STAT Armor]10%[BLACK] increase, Mass [STAT Mass]5%[BLACK] increase per level."
            };
            // Uses the same scale and rotation as iron and titanium.
            var steelModel = steel.GetComp<ModelComponent>();
            steelModel.Adjust.Scale = new Vector3(18.05142f);
            steelModel.Adjust.RotationInDegrees = new Vector3(90, 0, 0);
            armor.Add(steel);
            #endregion
            // The caller receives its own list back with the four platings appended after any
            // entries it already held.
            return armor;
        }
    }
}
