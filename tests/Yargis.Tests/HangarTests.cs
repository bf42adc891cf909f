using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;
using Yargis.Components;
using Yargis.GUI.Screens;
using Yargis.LoadSave;
using Xunit;

namespace Yargis.Tests
{
    // The hangar, its store and the item catalogue: the catalogue Types.BuildTypes makes at load and
    // the Garage reached from the main menu, driven by clicks through XEL's input path.
    public class HangarTests
    {
        static void Click(Control c)
        {
            TestGame.ClickAt(Center(c).X, Center(c).Y, wheel);
        }

        static int wheel;

        /// <summary>Turns the mouse wheel over a list until the row is inside it.</summary>
        static void ScrollTo(Control row)
        {
            Control list = row.Parent;
            for (int i = 0; i < 50 && Center(row).Y > list.DisplayRectangle.Y.ToFloat(0) + list.DisplayRectangle.Height.ToFloat(0); i++)
            {
                Microsoft.Xna.Framework.Point p = Center(list);
                wheel -= 120;
                Xel.Input.Mouse.Update(new MouseState(p.X, p.Y, wheel, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
                Xel.GUI.Update(0.016f);
            }
        }

        static Microsoft.Xna.Framework.Point Center(Control c)
        {
            ScalarRectangle r = c.DisplayRectangle;
            return new Microsoft.Xna.Framework.Point((int)(r.X.ToFloat(0) + r.Width.ToFloat(0) / 2), (int)(r.Y.ToFloat(0) + r.Height.ToFloat(0) / 2));
        }

        internal static void Press(Keys key)
        {
            Xel.Input.Keyboard.Update(new KeyboardState(key));
            Xel.GUI.Update(0.016f);
            Xel.Input.Keyboard.Update(new KeyboardState());
            Xel.GUI.Update(0.016f);
        }

        static Control Find(string selector) { return ControlSelector.Parse(selector).Get(Xel.GUI.Screen); }

        /// <summary>Answers the dialog the last click opened with the given button; returns its title.</summary>
        static string Answer(string text)
        {
            DialogWindow d = Xel.GUI.Screen.GetAllControls().OfType<DialogWindow>().Last();
            Click(d.ButtonArea.Children.First(b => b.Text == text));
            return d.Title;
        }

        /// <summary>Picks a catalogue entry on its store tab (the row carries the type as its drag object).</summary>
        static void SelectInStore(CategoryEnum cat, Entity type)
        {
            Click(Find("#" + cat.ToString().ToLowerInvariant() + "tab"));
            Control row = Find("#storeList").Children.First(c => ((DefaultEntity)c.Style.Get("dragObject")).Object == type);
            ScrollTo(row);
            Click(row);
        }

        static void WithLoadedGame(Action<YargisGame, Player> body)
        {
            YargisGame game = TestGame.Get();
            string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            Assert.EndsWith("testhome", home);
            Directory.CreateDirectory(home);
            GUIManager oldGui = game.GUI;
            List<IYargisMod> oldMods = game.Mods;
            GameSettings oldSettings = game.Settings;
            EntityList oldTypes = game.ObjectTypesStore;
            PlayerList oldPlayers = game.PlayersStore;
            Player oldActive = Global.ActivePlayer;
            NLua.Lua oldLua = Global.Lua;
            LevelCache oldMulti = game.MultiplayerLevelList;
            SinglePlayerLevelList oldSingle = game.SinglePlayerLevelList;
            bool oldSkip = Yargis.GUI.UIInput.SkipUIInput;
            try
            {
                // What YargisGame.LoadContent does before the menus: Lua, models, sprites, catalogue.
                game.GDM.ApplyChanges();
                game.GUI = Xel.GUI;
                game.Mods = new List<IYargisMod>();
                game.Settings = new GameSettings();
                game.Settings.SetVersionNumber();
                game.MultiplayerLevelList = new LevelCache();
                game.SinglePlayerLevelList = new SinglePlayerLevelList();
                typeof(YargisGame).GetMethod("LoadLua", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, null);
                ModelComponent.LoadAllModels();
                SpriteComponent.LoadAllSprites();
                game.ObjectTypesStore = new EntityManager(Types.BuildTypes());
                game.PlayersStore = new PlayerList();
                Global.ActivePlayer = PlayerSetup.CreateDefaultPlayer(null);
                game.PlayersStore.Add(Global.ActivePlayer);
                body(game, Global.ActivePlayer);
            }
            finally
            {
                Xel.GUI.SwitchToScreenNoHistory(null);
                wheel = 0; // the mouse back at rest, its wheel at zero
                Xel.Input.Mouse.Update(new MouseState());
                Xel.Input.Mouse.Update(new MouseState());
                if (Global.Lua != null && Global.Lua != oldLua) Global.Lua.Dispose();
                Global.Lua = oldLua;
                game.GUI = oldGui;
                game.Mods = oldMods;
                game.Settings = oldSettings;
                game.ObjectTypesStore = oldTypes;
                game.PlayersStore = oldPlayers;
                Global.ActivePlayer = oldActive;
                game.MultiplayerLevelList = oldMulti;
                game.SinglePlayerLevelList = oldSingle;
                Yargis.GUI.UIInput.SkipUIInput = oldSkip; // the rename's Enter sets it for the next frame
                if (Directory.Exists(home)) Directory.Delete(home, true);
                Directory.CreateDirectory(home); // the game's start needs its home
            }
        }

        /// <summary>The EngineStore engine for level 4 at 2000.</summary>
        static Entity EngineType(YargisGame game)
        {
            return game.ObjectTypesStore.GetAllByCategory(CategoryEnum.Engine).First(e => e.GetComp<Unlockable>().Price == 2000 && e.GetComp<Unlockable>().Reqs.PlayerLevel == 4);
        }

        [Fact]
        public void GarageBuysFitsUpgradesAndSellsAndTheSavedPlayerHoldsIt()
        {
            WithLoadedGame((game, player) =>
            {
                player.Level = 4;
                player.Money = 5000;
                player.ExpPoints = Player.ExpForLv(5) / 2;
                // An engine from EngineStore and a weapon from WeaponCatalog, picked by their unlock terms.
                Entity engineType = EngineType(game);
                Entity weaponType = game.ObjectTypesStore.GetAllByCategory(CategoryEnum.Weapon).First(e => e.GetComp<Unlockable>() != null && e.GetComp<Unlockable>().Price == 1000);

                // What the main menu's Garage button runs.
                var hangar = new Hangar();
                Xel.GUI.Screen = hangar;
                Xel.GUI.Update(0.016f);
                // Half the experience the next level needs shows as a half-full bar.
                Assert.Equal(0.5f, ((ProgressBarX)Find("#pgbStat")).NormalizedValue, 2);

                SelectInStore(CategoryEnum.Engine, engineType);
                Click(Find("#Buy"));
                Answer("Yes");
                Assert.Equal(3000, player.Money);
                Entity engine = player.Inventory.GetAllByCategory(CategoryEnum.Engine).Single();
                Ship ship = (Ship)player.CurrentShip;

                // Preview fits the selected inventory item into the ship's free engine slot.
                Click(Find("#invList").Children.Single());
                Click(Find("#Preview"));
                Assert.Same(engine, ship.Slots[CategoryEnum.Engine, 0].Link);
                Assert.DoesNotContain(engine, player.Inventory);

                // A double click on the bought weapon in the inventory fits it into the next weapon slot.
                SelectInStore(CategoryEnum.Weapon, weaponType);
                Click(Find("#Buy"));
                Answer("Yes");
                Assert.Equal(2000, player.Money);
                Entity weapon = player.Inventory.GetAllByCategory(CategoryEnum.Weapon).Single();
                Control row = Find("#invList").Children.Single();
                Click(row);
                Click(row);
                Assert.Same(weapon, ship.Slots[CategoryEnum.Weapon, 1].Link);

                // The fitted engine's first upgrade costs its price at level 1.
                Click(Find("#engine0slot"));
                UpgradePattern upgrade = engine.Components.OfType<UpgradePattern>().First();
                decimal upgradePrice = upgrade.PriceAt(1);
                Click(Find("#displayEdit").GetAllControls().OfType<Button>().First());
                Assert.Equal(1, upgrade.CurrentLevel);
                Assert.Equal(2000 - upgradePrice, player.Money);

                // Selling the weapon from its slot gives back its sell price.
                Click(Find("#weapon1slot"));
                Click(Find("#Sell"));
                Answer("Yes");
                Assert.True(ship.Slots[CategoryEnum.Weapon, 1].IsEmpty);
                decimal money = 2000 - upgradePrice + weaponType.GetComp<Unlockable>().SellPrice;
                Assert.Equal(money, player.Money);

                // A click on the ship's name opens a box; typing and Enter rename the ship.
                Click(Find("#shipName"));
                foreach (Keys key in new[] { Keys.Z, Keys.E, Keys.D, Keys.Enter })
                    Press(key);
                Assert.Equal("zed", ship.Name);

                // A free ship bought on the Ships tab; a double click on it in the inventory switches to it.
                Entity shipType = game.ObjectTypesStore.GetAllByCategory(CategoryEnum.ship).First(e => e.Name != ship.Name && e.GetComp<Unlockable>() != null && e.GetComp<Unlockable>().Price == 0);
                SelectInStore(CategoryEnum.ship, shipType);
                Click(Find("#Buy"));
                Answer("Yes");
                Entity other = player.Ships.Single(e => e != ship.Object);
                row = Find("#invList").Children.First(c => ((DefaultEntity)c.Style.Get("dragObject")).Object == other);
                ScrollTo(row);
                Click(row);
                Click(row);
                Assert.Same(other, player.CurrentShip);
                Assert.Same(other, hangar.Ship.Object);
                Assert.Equal(money, player.Money);

                // The saved player, read back as the game does at its next start, holds the result.
                new Saver().SavePlayerData(false, false);
                game.PlayersStore = new PlayerList();
                Global.ActivePlayer = null;
                new Loader().LoadPlayerData(true, false, false);
                Player loaded = Global.ActivePlayer;
                Assert.Equal(money, loaded.Money);
                Assert.Equal(other.ID, loaded.CurrentShip.ID);
                Ship loadedShip = (Ship)loaded.Ships.Single(e => e.ID == ship.Object.ID);
                Assert.Equal("zed", loadedShip.Name);
                Entity loadedEngine = loadedShip.Slots[CategoryEnum.Engine, 0].Link;
                Assert.Equal(engine.Name, loadedEngine.Name);
                Assert.Equal(1, loadedEngine.Components.OfType<UpgradePattern>().First().CurrentLevel);
                Assert.True(loadedShip.Slots[CategoryEnum.Weapon, 1].IsEmpty);
            });
        }

        [Fact]
        public void GarageRefusesWhatThePlayerHasNotTheLevelOrFundsFor()
        {
            WithLoadedGame((game, player) =>
            {
                Entity engineType = EngineType(game);
                var hangar = new Hangar();
                Xel.GUI.Screen = hangar;
                Xel.GUI.Update(0.016f);

                // The level is checked first, then the funds; a refused purchase leaves money and inventory alone.
                player.Money = 100000;
                SelectInStore(CategoryEnum.Engine, engineType);
                Click(Find("#Buy"));
                Assert.Equal("Level insufficient", Answer("OK"));
                player.Level = 4;
                player.Money = 1999;
                Click(Find("#Buy"));
                Assert.Equal("Insufficient Funds", Answer("OK"));
                Assert.Equal(1999, player.Money);
                Assert.Empty(player.Inventory.GetAllByCategory(CategoryEnum.Engine));

                // Exactly the price buys it; the upgrade then lacks the funds and is refused.
                player.Money = 2000;
                Click(Find("#Buy"));
                Answer("Yes");
                Assert.Equal(0, player.Money);
                Entity engine = player.Inventory.GetAllByCategory(CategoryEnum.Engine).Single();
                Click(Find("#invList").Children.Single());
                Click(Find("#Preview"));
                Click(Find("#engine0slot"));
                Click(Find("#displayEdit").GetAllControls().OfType<Button>().First());
                Assert.Equal("Insufficient Funds", Answer("OK"));
                Assert.Equal(0, engine.Components.OfType<UpgradePattern>().First().CurrentLevel);
                Assert.Equal(0, player.Money);
            });
        }
    }
}
