using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using StardewModdingAPI;
using StardewModdingAPI.Events;
using StardewValley;
using StardewValley.Locations;
using StardewValley.Menus;
using xTile;
using xTile.Layers;
using xTile.Tiles;

namespace VendingMachine
{
    /// <summary>The mod entry point.</summary>
    public class ModEntry : Mod, IAssetEditor
    {

        /// <summary>holds a list of machines</summary>
        private List<Machine> Machines;
        private Vector2 currentPlayerPosition;
        private GameLocation currentPlayerLocation;

        private bool isMenuOpened = false;
        /// <summary>The mod entry point, called after the mod is first loaded.</summary>
        /// <param name="helper">Provides simplified APIs for writing mods.</param>
        public override void Entry(IModHelper helper)
        {
            helper.Events.Input.ButtonPressed += this.OnButtonPressed;
            helper.Events.GameLoop.SaveLoaded += this.InitMod;
            helper.Events.Display.MenuChanged += this.OnMenuChanged;
            helper.Events.GameLoop.UpdateTicking += this.GameLoop_UpdateTicking;

            Machines = new List<Machine>();
            Machines.Add(new Machine() { Map = "Maps/Town", X = 32, Y = 55, Type = "Pierre", Modifier = 1.1, Mapfile = "bin.tmx" });
            Machines.Add(new Machine() { Map = "Maps/Forest", X = 91, Y = 16, Type = "Marnie", Modifier = 1.1, Mapfile = "geode.tmx" });
            Machines.Add(new Machine() { Map = "Maps/Forest", X = 88, Y = 16, Type = "MarnieAnimal", Modifier = 1.1, Mapfile = "computer.tmx" });
            Machines.Add(new Machine() { Map = "Maps/Town", X = 98, Y = 79, Type = "Clint", Modifier = 1.1, Mapfile = "bench.tmx" });
            Machines.Add(new Machine() { Map = "Maps/Mountain", X = 8, Y = 24, Type = "Robin", Modifier = 1.1, Mapfile = "bench.tmx" });
            Machines.Add(new Machine() { Map = "Maps/Town", X = 48, Y = 69, Type = "Gus", Modifier = 1.1, Mapfile = "recyclingmachine.tmx" });
            Machines.Add(new Machine() { Map = "Maps/Beach", X = 36, Y = 33, Type = "Willy", Modifier = 1.1, Mapfile = "fridge.tmx" });
            isMenuOpened = false;
        }

        private void OnMenuChanged(object sender, MenuChangedEventArgs e)
        {
            if (!Context.IsWorldReady)
                return;

            // If the player has left the menu revert his position to the value before he entered the machine.
            // This prevents the player from moving if he abuses the opened store.
            if (e.NewMenu == null && currentPlayerPosition != Vector2.Zero)
            {
                // Vector2.Zero means nothing was recorded. Only the MarnieAnimal machine records a
                // position.
                Game1.player.position.Set(currentPlayerPosition);
            }
            if(e.NewMenu == null)
            {
                isMenuOpened = false;
            }
            else if(e.NewMenu is ShopMenu || e.NewMenu is PurchaseAnimalsMenu)
            {
                // Blocks reopening a machine while any shop or animal menu is up, including ones
                // not opened here.
                isMenuOpened = true;
            }
            else
                // always reset after leaving a ShopMenu or PurchaseAnimalsMenu
                isMenuOpened = false;
        }

        /// <summary>Raised after the player uses any action/presses any action button.</summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        private void OnButtonPressed(object sender, ButtonPressedEventArgs e)
        {
            if (!Context.IsWorldReady)
                return;

            if (!Context.CanPlayerMove)
                return;


            // Tracking is cleared only after the CanPlayerMove check. While a machine menu is open
            // the press returns early, so the stored position survives until the menu closes.
            this.currentPlayerLocation = null;
            this.currentPlayerPosition = Vector2.Zero;

            // if a Mouse button was pressed compare the cursor.tile with the cursor.grabtile
            if (Constants.TargetPlatform == GamePlatform.Android)
            {
                if (e.Button != SButton.MouseLeft)
                    return;

                // On Android only a tap whose grab tile equals the cursor tile counts.
                if (e.Cursor.GrabTile != e.Cursor.Tile)
                    return;
            }
            // if a Controller button was pressed checks the action button
            else
            {
                if(!e.Button.IsActionButton())
                {
                    return;
                }
            }

            // The button name decides which check applies. Any name other than ControllerA,
            // MouseRight or MouseLeft finds no machine.
            Machine machine = CheckForMachine(e.Button.ToString());
            if (machine != null && !isMenuOpened)
            {
                // Suppressed so the game does not also act on the same press.
                Helper.Input.Suppress(e.Button);
                AccessMachine(machine);
            }
        }

        private Machine CheckForMachine(string buttonName)
        {
            ICursorPosition c = Helper.Input.GetCursorPosition();
            int cursorx = (int)c.Tile.X;
            int cursory = (int)c.Tile.Y;
            Farmer current_player = Game1.player;
            int playerx = Game1.player.getTileLocationPoint().X;
            int playery = Game1.player.getTileLocationPoint().Y;
            // mapPath may use backslashes, and Machine.Map uses forward slashes.
            string playerlocation = current_player.currentLocation.mapPath.ToString().Replace("\\", "/");

            foreach (Machine machine in Machines)
            {
                if (machine.Map == playerlocation)
                {
                    // the player must stand directly below the machine => x, y + 2
                    if (playerx == machine.X && playery - 2 == machine.Y)
                    {
                        // the machine can be opened if the player faces up and the controller's action button was pressed
                        if (buttonName == "ControllerA")
                        {
                            // A controller can only open the machine while facing it.
                            if (current_player.getFacingDirection() == Game1.up)
                            {
                                return machine;
                            }
                        }
                        // the machine can be opened if the player clicks directly to the machine on pc/mac, or taps it on Android
                        else if (buttonName == "MouseRight" || buttonName == "MouseLeft")
                        {
                            // Clicks must land on the lower machine tile. For Pierre that is
                            // (32,56).
                            if (cursorx == machine.X && cursory - 1 == machine.Y)
                            {
                                return machine;
                            }
                        }
                    }
                }
            }
            return null;
        }
            
        private void AccessMachine(Machine machine)
        {
            switch (machine.Type)
            {
                // Vending machine Pierre
                case "Pierre":
                    Game1.activeClickableMenu = new ShopMenu(
                        UpdateItemCosts(new SeedShop().shopStock(), machine.Modifier),
                        currency: 0, who: null, on_purchase: null, on_sell: null, context: null);
                    break;
                // Vending machine Marnie
                case "Marnie":
                    Game1.activeClickableMenu = new ShopMenu(
                        UpdateItemCosts(Utility.getAnimalShopStock(), machine.Modifier),
                        currency: 0, who: null, on_purchase: null, on_sell: null, context: null);
                    break;
                // Vending machine Blacksmith
                case "Clint":
                    Game1.activeClickableMenu = new ShopMenu(
                        UpdateItemCosts(Utility.getBlacksmithStock(), machine.Modifier),
                        currency: 0, who: null, on_purchase: null, on_sell: null, context: null);
                    break;
                // Vending machine Fish
                case "Willy":
                    Game1.activeClickableMenu = new ShopMenu(
                        UpdateItemCosts(Utility.getFishShopStock(Game1.player), machine.Modifier),
                        currency: 0, who: null, on_purchase: null, on_sell: null, context: null);
                    break;
                // Vending machine Carpenter
                case "Robin":
                    Game1.activeClickableMenu = new ShopMenu(
                        UpdateItemCosts(Utility.getCarpenterStock(), machine.Modifier),
                        currency: 0, who: null, on_purchase: null, on_sell: null, context: null);
                    break;
                // Vending machine Stardrop Saloon
                case "Gus":
                    Game1.activeClickableMenu = new ShopMenu(
                        UpdateItemCosts(Utility.getSaloonStock(), machine.Modifier),
                        currency: 0, who: null, on_purchase: null, on_sell: null, context: null);
                    break;
                // vending machine animals available to buy
                case "MarnieAnimal":
                    List<StardewValley.Object> animalPurchaseItems = Utility.getPurchaseAnimalStock();
                    List<StardewValley.Object> animalsMenuItems = new List<StardewValley.Object>();

                    foreach (StardewValley.Object current in animalPurchaseItems)
                    {
                        // The purchase object itself is repriced before being handed to the menu.
                        current.Price = (int)Math.Round(current.Price * machine.Modifier, 0);
                        animalsMenuItems.Add(current);
                    }

                    // Both values are stored before the menu opens, for the warp redirect and the
                    // position restore on close.
                    currentPlayerLocation = Game1.currentLocation;
                    currentPlayerPosition = Game1.player.position.Get();
                    Game1.activeClickableMenu = new PurchaseAnimalsMenu(animalsMenuItems);
                    break;
            }

        }

        /// <summary>check if a player entered the animalshop</summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        private void GameLoop_UpdateTicking(object sender, UpdateTickingEventArgs e)
        {
            // Only acts after the animal machine stored a location. A warp toward these shops is
            // sent back to where the machine was used.
            if (this.currentPlayerLocation != null && (Game1.locationRequest?.Name == "AnimalShop" || Game1.locationRequest?.Name == "WizardHouse" || Game1.locationRequest?.Name == "ScienceHouse"))
            {
                // redirect the request to the location where the machine was used
                Game1.locationRequest.Location = this.currentPlayerLocation;
                // The structure flag must match the substituted location, or the warp resolves it
                // the wrong way.
                Game1.locationRequest.IsStructure = this.currentPlayerLocation.isStructure.Value;
            }
        }


        /// <summary>
        /// Index 0 of each price array is the price, scaled in place. The source dictionary's
        /// arrays change too, so a given stock should pass through here once (100 becomes 110 at
        /// 1.1).
        /// </summary>
        private Dictionary<ISalable, int[]> UpdateItemCosts(Dictionary<ISalable, int[]> sourceStock, double modifier)
        {
            Dictionary<ISalable, int[]> stock = new Dictionary<ISalable, int[]>();
            foreach (KeyValuePair<ISalable, int[]> current in sourceStock)
            {
                current.Value[0] = (int)Math.Round(current.Value[0] * modifier, 0);

                stock.Add(current.Key, current.Value);
            }
            return stock;
        }

        /// <summary>Raised after the save is loaded.</summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        private void InitMod(object sender, SaveLoadedEventArgs e)
        {

        }


        /// <summary>
        /// Logging to console
        /// </summary>
        /// <param name="message">the text to log</param>
        private void log(string message)
        {
            // A null message logs as empty text.
            this.Monitor.Log(message ?? "", LogLevel.Debug);
        }

        /// <summary>
        /// Claims every map asset. Edit then filters by each machine's Map name.
        /// </summary>
        public bool CanEdit<T>(IAssetInfo asset)
        {
            return typeof(xTile.Map).IsAssignableFrom(asset.DataType);
        }

        public void Edit<T>(IAssetData asset)
        {
            if (typeof(T) == typeof(xTile.Map))
            {
                foreach (Machine machine in Machines)
                {
                    if (asset.AssetNameEquals(machine.Map))
                    {
                        // Loaded from the mod's assets folder. Several machines may share one
                        // file.
                        Map source = Helper.Content.Load<Map>("assets/" + machine.Mapfile, ContentSource.ModFolder);
                        // A null source area copies the whole patch map into the 1x2 target area
                        // at the machine's tile.
                        asset.AsMap().PatchMap(source, null, new Rectangle(machine.X, machine.Y, 1, 2));
                    }
                }
            }
        }
    }


}
