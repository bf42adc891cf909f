/*
 * Builds six engine shop entries and appends them to a list the caller passes in. Each entry
 * follows the same sequence: build an Entity from a fixed component array, set its category and
 * description, fetch its ModelComponent to set scale and rotation, then add it to the list. The
 * entries differ only in base speed and power, generator amount, mass, model key, unlock values,
 * model adjustment and text. The three upgrade patterns are identical across all six.
 */
using Yargis;
using Yargis.Components;
using Microsoft.Xna.Framework;

using Scalar = XEL.GUI.Scalar;


/// <summary>
/// Holds no state; its only member is a factory that fills a given list.
/// </summary>
static class EngineStore
{

    /// <summary>
    /// Entries are appended in a fixed order, Tortoise first and Ruin last, so anything that reads
    /// the list by position sees that order. The list object passed in is both modified and
    /// returned, and a null list fails at the first Add.
    /// </summary>
    internal static EntityList CreateDragonStore(EntityList cart)
    {
        // Base speed and power are stored under keys formed by prefixing "Blueprint" to the
        // component names. The first two upgrade patterns select those exact keys with the float
        // value type, so changing the prefix in only one place leaves the pattern with nothing to
        // match. The third pattern selects CompNames.POWER_GENERATION without the prefix. Mass is
        // written as a product, here 100 * 300 = 30000.
        Entity tortoise = new Entity(
            "Tortoise, Angel",
            new IEntityComponent[]
        {
            new ValueComponent<float>("Blueprint" + CompNames.SPEED, 40),
            new ValueComponent<float>("Blueprint" + CompNames.POWER, 40),
            CompFactory.PowerGenerator(10, EntitySelector.Parent),
            new UpgradePattern("Boost speed", new ComponentSelector("Blueprint" + CompNames.SPEED, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            new UpgradePattern("Boost power", new ComponentSelector("Blueprint" + CompNames.POWER, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            new UpgradePattern("Boost power generation", new ComponentSelector(CompNames.POWER_GENERATION, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            CompFactory.Mass(100 * 300),
            new ModelComponent("TortoiseShell"),
            new Unlockable(0, new UnlockReqs(1))
        });
        // Category and description are set after construction, on the entity itself rather than
        // through a component.
        tortoise.Category = CategoryEnum.Engine;
        tortoise.Description = "Updated engine designed around a legendary beast capped at 300.";

        // GetComp retrieves the ModelComponent placed in the array above, so the adjustments act
        // on that instance. The scale multiplies Vector3.One, giving the same factor on all three
        // axes.
        ModelComponent model = tortoise.GetComp<ModelComponent>();
        model.Adjust.Scale = Vector3.One * 6.337489f;
        model.Adjust.RotationInDegrees = new Vector3(90, 0, 0);
        cart.Add(tortoise);

        // Compared with Tortoise, every stat rises: speed and power go from 40 to 70, the
        // generator from 10 to 18, mass from 30000 to 45000, and the two Unlockable arguments from
        // 0 and 1 to 2000 and 4.
        Entity dragon = new Entity(
            "Dragon",
            new IEntityComponent[]
        {
            new ValueComponent<float>("Blueprint" + CompNames.SPEED, 70),
            new ValueComponent<float>("Blueprint" + CompNames.POWER, 70),
            CompFactory.PowerGenerator(18, EntitySelector.Parent),
            new UpgradePattern("Boost speed", new ComponentSelector("Blueprint" + CompNames.SPEED, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            new UpgradePattern("Boost power", new ComponentSelector("Blueprint" + CompNames.POWER, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            new UpgradePattern("Boost power generation", new ComponentSelector(CompNames.POWER_GENERATION, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            CompFactory.Mass(150 * 300),
            new ModelComponent("Dragon"),
            new Unlockable(2000, new UnlockReqs(4))
        });
        dragon.Category = CategoryEnum.Engine;
        dragon.Description = "Updated engine designed around the brute momentum capped at 300.";

        // The model variable is reused for each entity, so it must be reassigned from the new
        // entity before adjusting. Otherwise the previous engine's model would be changed again.
        model = dragon.GetComp<ModelComponent>();
        model.Adjust.Scale = Vector3.One * 20.3054f;
        model.Adjust.RotationInDegrees = new Vector3(0, 0, 0);
        cart.Add(dragon);

        // Kraken keeps Dragon's mass of 150 * 300 but raises speed and power to 80 and the
        // generator to 20.
        Entity kraken = new Entity(
            "Kraken",
            new IEntityComponent[]
        {
            new ValueComponent<float>("Blueprint" + CompNames.SPEED, 80),
            new ValueComponent<float>("Blueprint" + CompNames.POWER, 80),
            CompFactory.PowerGenerator(20, EntitySelector.Parent),
            new UpgradePattern("Boost speed", new ComponentSelector("Blueprint" + CompNames.SPEED, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            new UpgradePattern("Boost power", new ComponentSelector("Blueprint" + CompNames.POWER, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            new UpgradePattern("Boost power generation", new ComponentSelector(CompNames.POWER_GENERATION, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            CompFactory.Mass(150 * 300),
            new ModelComponent("Kraken"),
            new Unlockable(3500, new UnlockReqs(7))
        });
        kraken.Category = CategoryEnum.Engine;
        kraken.Description = "Updated engine designed like a true cephalopod, capped at 300.";

        model = kraken.GetComp<ModelComponent>();
        model.Adjust.Scale = Vector3.One * 19.53753f;
        model.Adjust.RotationInDegrees = new Vector3(0, 0, 0);
        cart.Add(kraken);

        // The model key "Kronos" differs from the display name, so renaming the entry does not
        // change which model is loaded, and the reverse also holds.
        Entity hellfire = new Entity(
            "Hellfire",
            new IEntityComponent[]
        {
            new ValueComponent<float>("Blueprint" + CompNames.SPEED, 110),
            new ValueComponent<float>("Blueprint" + CompNames.POWER, 110),
            CompFactory.PowerGenerator(30, EntitySelector.Parent),
            new UpgradePattern("Boost speed", new ComponentSelector("Blueprint" + CompNames.SPEED, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            new UpgradePattern("Boost power", new ComponentSelector("Blueprint" + CompNames.POWER, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            new UpgradePattern("Boost power generation", new ComponentSelector(CompNames.POWER_GENERATION, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            CompFactory.Mass(300 * 300),
            new ModelComponent("Kronos"),
            new Unlockable(5000, new UnlockReqs(10))
        });
        hellfire.Category = CategoryEnum.Engine;
        hellfire.Description = "Updated engine designed to burn up Yarg'Dantis with brute forcing the EM drive to narrow the wavelength with a focused beam, capped at 300.";

        // Like Tortoise, this model is rotated 90 degrees about X, while Dragon and Kraken use no
        // rotation.
        model = hellfire.GetComp<ModelComponent>();
        model.Adjust.Scale = Vector3.One * 4.978982f;
        model.Adjust.RotationInDegrees = new Vector3(90, 0, 0);
        cart.Add(hellfire);

        // Unlock values continue the upward sequence, 6500 and 13 here after 5000 and 10, and mass
        // reaches 400 * 300 = 120000.
        Entity bahamut = new Entity(
            "Bahamut",
            new IEntityComponent[]
        {
            new ValueComponent<float>("Blueprint" + CompNames.SPEED, 140),
            new ValueComponent<float>("Blueprint" + CompNames.POWER, 140),
            CompFactory.PowerGenerator(40, EntitySelector.Parent),
            new UpgradePattern("Boost speed", new ComponentSelector("Blueprint" + CompNames.SPEED, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            new UpgradePattern("Boost power", new ComponentSelector("Blueprint" + CompNames.POWER, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            new UpgradePattern("Boost power generation", new ComponentSelector(CompNames.POWER_GENERATION, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            CompFactory.Mass(400 * 300),
            new ModelComponent("HerbiSlayer"),
            new Unlockable(6500, new UnlockReqs(13))
        });
        bahamut.Category = CategoryEnum.Engine;
        bahamut.Description = "Updated engine attuned to the largest entities but still refined, but will heat the ship up faster, capped at 300.";

        model = bahamut.GetComp<ModelComponent>();
        model.Adjust.Scale = Vector3.One * 4.469546f;
        model.Adjust.RotationInDegrees = new Vector3(90, 0, 0);
        cart.Add(bahamut);

        // This is the last and heaviest entry: 180 speed and power, generator 60, mass 500 * 300 =
        // 150000, and unlock values 7500 and 15.
        Entity ruin = new Entity(
            "Ruin",
            new IEntityComponent[]
        {
            new ValueComponent<float>("Blueprint" + CompNames.SPEED, 180),
            new ValueComponent<float>("Blueprint" + CompNames.POWER, 180),
            CompFactory.PowerGenerator(60, EntitySelector.Parent),
            new UpgradePattern("Boost speed", new ComponentSelector("Blueprint" + CompNames.SPEED, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            new UpgradePattern("Boost power", new ComponentSelector("Blueprint" + CompNames.POWER, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            new UpgradePattern("Boost power generation", new ComponentSelector(CompNames.POWER_GENERATION, typeof(ValueComponent<float>)), Scalar.Parse("0.50 raw / upgrade"), 5, 500, Scalar.Parse("0.50 raw / upgrade")),
            CompFactory.Mass(500 * 300),
            new ModelComponent("Draco"),
            new Unlockable(7500, new UnlockReqs(15))
        });
        ruin.Category = CategoryEnum.Engine;
        ruin.Description = "Updated engine made to super boost the entire crew and ship and further like Yargkea, capped at 300.";

        model = ruin.GetComp<ModelComponent>();
        model.Adjust.Scale = Vector3.One * 8.846597f;
        // This is the only entry rotated about Y, by a half turn of 180 degrees.
        model.Adjust.RotationInDegrees = new Vector3(0, 180, 0);
        cart.Add(ruin);

        // Returns the caller's list, now six entries longer.
        return cart;
    }
}
