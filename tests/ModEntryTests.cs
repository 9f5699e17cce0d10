/*
 * Drives ModEntry through the stub ModHelper under xUnit, which builds the class anew for each
 * test: the constructor resets the static game state and registers the mod, Stand places the
 * player, and helper.Press or helper.Tick runs the mod's handlers before the checks. Each expected
 * price is the stub's base price plus ten percent, so Parsnip Seeds at 20 show as 22 and Bait at 5
 * as 6.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using StardewModdingAPI;
using StardewValley;
using StardewValley.Menus;
using xTile;
using xTile.Layers;
using Xunit;

namespace VendingMachine.Tests
{
    public class ModEntryTests
    {
        private readonly ModHelper helper = new ModHelper();
        private readonly ModEntry mod;

        public ModEntryTests()
        {
            // These statics outlive a test, so each is reset here; otherwise the Android platform
            // from the tap test or a menu left open would carry into the next test.
            Constants.TargetPlatform = GamePlatform.Linux;
            Context.IsWorldReady = Context.CanPlayerMove = true;
            Game1.activeClickableMenu = null;
            Game1.player = new Farmer();
            mod = new ModEntry { Helper = helper, Monitor = helper };
            mod.Entry(helper);
        }

        /// <summary>
        /// Each row names a machine's upper tile; the player stands two tiles below it facing down
        /// and right-clicks the tile between, so Town 32,55 means standing at 32,57 and clicking
        /// 32,56.
        /// </summary>
        [Theory]
        [InlineData("Maps/Town", 32, 55, "Parsnip Seeds 22, Bean Starter 66, Potato Seeds 55")]
        [InlineData("Maps/Forest", 91, 16, "Hay 55, Heater 2200, Milk Pail 1100")]
        [InlineData("Maps/Town", 98, 79, "Copper Ore 82, Iron Ore 165, Coal 165")]
        [InlineData("Maps/Beach", 36, 33, "Trout Soup 275, Bait 6, Crab Pot 1650")]
        [InlineData("Maps/Mountain", 8, 24, "Wood 11, Stone 22, Hardwood 55")]
        [InlineData("Maps/Town", 48, 69, "Beer 440, Pizza 660, Salad 242")]
        public void RightClickFromBelowOpensTheShopAtTheMarkup(string map, int x, int y, string stock)
        {
            Stand(map, x, y + 2, 2);
            helper.Press(SButton.MouseRight, new Vector2(x, y + 1));

            ShopMenu menu = Assert.IsType<ShopMenu>(Game1.activeClickableMenu);
            Assert.Equal(stock, string.Join(", ", menu.itemPriceAndStock.Select(item => $"{item.Key.Name} {item.Value[0]}")));
            Assert.Equal(new[] { SButton.MouseRight }, helper.Suppressed);
        }

        [Fact]
        public void MachineStaysShutUnlessFacedOrClickedOnceFromBelow()
        {
            Vector2 machine = new Vector2(32, 56);
            // Facing 2 turns the player away from the machine above, so the controller press, the
            // right click on the upper tile 32,55 and the left click all leave no menu.
            Stand("Maps/Town", 32, 57, 2);
            helper.Press(SButton.ControllerA, machine);
            helper.Press(SButton.MouseRight, new Vector2(32, 55));
            helper.Press(SButton.MouseLeft, machine);
            Assert.Null(Game1.activeClickableMenu);

            helper.Press(SButton.MouseRight, machine);
            IClickableMenu menu = Game1.activeClickableMenu;
            helper.Press(SButton.MouseRight, machine);
            Assert.Same(menu, Game1.activeClickableMenu);
            Assert.Single(helper.Suppressed);
        }

        [Fact]
        public void AnimalMachineOpensAnimalsAtTheMarkupAndKeepsThePlayerThere()
        {
            // The cursor sits at 0,0 here, so only the player's place and facing, up from 88,18,
            // can pick the machine; the map path uses backslashes.
            Stand("Maps\\Forest", 88, 18, 0);
            GameLocation forest = Game1.currentLocation;
            helper.Press(SButton.ControllerA, Vector2.Zero);
            PurchaseAnimalsMenu menu = Assert.IsType<PurchaseAnimalsMenu>(Game1.activeClickableMenu);
            Assert.Equal("Chicken 880, Dairy Cow 1650, Goat 4400, Pig 17600", string.Join(", ", menu.stock.Select(animal => $"{animal.Name} {animal.Price}")));

            // With the animal menu open, a Town request is left alone but an AnimalShop one is
            // pointed at the forest the player stood in.
            Game1.locationRequest = new LocationRequest { Name = "Town" };
            helper.Tick();
            Assert.Null(Game1.locationRequest.Location);
            Game1.locationRequest = new LocationRequest { Name = "AnimalShop" };
            helper.Tick();
            Assert.Same(forest, Game1.locationRequest.Location);

            // The player is moved to tile 10,10; closing the menu and ticking brings them back to
            // 88,18.
            Game1.player.position.Set(new Vector2(640, 640));
            Game1.activeClickableMenu = null;
            helper.Tick();
            Assert.Equal(new Point(88, 18), Game1.player.getTileLocationPoint());
        }

        [Fact]
        public void EditingTownPutsItsThreeMachinesOnIt()
        {
            Map map = new Map();
            map.Layers.AddRange(new[] { "Back", "Buildings", "Front" }.Select(id => new Layer(id, 100, 100)));
            AssetData town = new AssetData { AssetName = "Maps/Town", Data = map };
            Assert.False(mod.CanEdit<string>(new AssetData { AssetName = "Strings/Town", Data = "" }));
            Assert.True(mod.CanEdit<Map>(town));
            mod.Edit<Map>(town);

            // Tiles list by layer, then x, then y: each machine is a Buildings tile of index 1
            // under a Front tile of index 0.
            Assert.Equal(new[] { "Buildings 32,56 1", "Buildings 48,70 1", "Buildings 98,80 1", "Front 32,55 0", "Front 48,69 0", "Front 98,79 0" },
                from layer in map.Layers from i in Enumerable.Range(0, 100 * 100) let tile = layer.Tiles[i / 100, i % 100]
                where tile != null select $"{layer.Id} {i / 100},{i % 100} {tile.TileIndex}");
        }

        [Fact]
        public void TapOnMachineOpensItOnAndroidButDragDoesNot()
        {
            Constants.TargetPlatform = GamePlatform.Android;
            Stand("Maps/Beach", 36, 35, 2);
            // On Android a left click whose grab tile differs from its tile is a drag and opens
            // nothing; without a grab tile the two match and the shop opens.
            helper.Press(SButton.MouseLeft, new Vector2(36, 34), new Vector2(30, 30));
            Assert.Null(Game1.activeClickableMenu);
            helper.Press(SButton.MouseLeft, new Vector2(36, 34));
            Assert.IsType<ShopMenu>(Game1.activeClickableMenu);
        }

        /// <summary>Puts the player on a tile of a map, facing that way (0 up, 2 down).</summary>
        private static void Stand(string map, int x, int y, int facing)
        {
            Game1.currentLocation = Game1.player.currentLocation = new GameLocation { mapPath = map };
            Game1.player.position.Set(new Vector2(x, y) * 64);
            Game1.player.FacingDirection = facing;
        }
    }
}
