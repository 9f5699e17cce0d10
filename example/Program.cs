// The mod's start: plays SMAPI's and the game's part for it. README.md lists the lines it reads.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using StardewModdingAPI;
using StardewModdingAPI.Events;
using StardewValley;
using StardewValley.Menus;
using VendingMachine;
using xTile;
using xTile.Layers;

if (args.Length > 0)
{
    // An optional first argument names the platform, such as Android; Enum.Parse throws on any
    // name GamePlatform lacks.
    Constants.TargetPlatform = Enum.Parse<GamePlatform>(args[0]);
}
ModHelper helper = new ModHelper();
ModEntry mod = new ModEntry { Helper = helper, Monitor = helper };
mod.Entry(helper);
foreach (string name in new[] { "Maps/Town", "Maps/Forest", "Maps/Mountain", "Maps/Beach" })
{
    // a blank map with the game's layers, which SMAPI asks the mod to edit
    Map map = new Map();
    map.Layers.AddRange(new[] { "Back", "Buildings", "Front" }.Select(id => new Layer(id, 100, 100)));
    AssetData asset = new AssetData { AssetName = name, Data = map };
    if (mod.CanEdit<Map>(asset))
    {
        mod.Edit<Map>(asset);
    }
    // Each tile the edit left on the map is printed as name, x,y, layer and index, such as
    // Maps/Town 32,56 Buildings 1; i / 100 is the x index and i % 100 the y.
    foreach (Layer layer in map.Layers)
    {
        for (int i = 0; i < 100 * 100; i++)
        {
            if (layer.Tiles[i / 100, i % 100] != null)
                Console.WriteLine($"{name} {i / 100},{i % 100} {layer.Id} {layer.Tiles[i / 100, i % 100].TileIndex}");
        }
    }
}
helper.SaveLoaded?.Invoke(helper, new SaveLoadedEventArgs());
Context.IsWorldReady = Context.CanPlayerMove = true;
Game1.player = new Farmer();

string line;
while ((line = Console.ReadLine()) != null)
{
    // A press line reads map, player tile x and y, facing 0 to 3, button, and cursor tile x and y,
    // as in press Maps/Town 32 57 2 MouseRight 32 56; a button name SButton lacks falls through to
    // not understood.
    Match press = Regex.Match(line, @"^press (\S+) (\d{1,4}) (\d{1,4}) ([0-3]) ([A-Z]\w*) (\d{1,4}) (\d{1,4})$");
    Match warp = Regex.Match(line, @"^warp (\w+)$");
    if (press.Success && Enum.TryParse(press.Groups[5].Value, out SButton button))
    {
        int Number(int group) => int.Parse(press.Groups[group].Value);
        // Each press makes a new location, so nothing on it carries over from the line before; an
        // open menu does, until a close line.
        Game1.currentLocation = Game1.player.currentLocation = new GameLocation { mapPath = press.Groups[1].Value };
        Game1.player.position.Set(new Vector2(Number(2), Number(3)) * 64);
        Game1.player.FacingDirection = Number(4);
        helper.Press(button, new Vector2(Number(6), Number(7)));
        Console.WriteLine(Game1.activeClickableMenu switch
        {
            ShopMenu shop => "ShopMenu: " + string.Join(", ", shop.itemPriceAndStock.Select(item => $"{item.Key.Name} {item.Value[0]}")),
            PurchaseAnimalsMenu animals => "PurchaseAnimalsMenu: " + string.Join(", ", animals.stock.Select(animal => $"{animal.Name} {animal.Price}")),
            _ => "no menu",
        });
    }
    else if (warp.Success)
    {
        string name = warp.Groups[1].Value;
        // The tick lets the mod's update handler answer the request; a Location it leaves null
        // prints the asked name.
        Game1.locationRequest = new LocationRequest { Name = name };
        helper.Tick();
        Console.WriteLine($"warp {name} -> {Game1.locationRequest.Location?.mapPath ?? name}");
        Game1.locationRequest = null;
    }
    else if (line == "close")
    {
        // Clearing the menu and ticking raises MenuChanged with no menu, and the printed tile
        // shows where the mod left the player.
        Game1.activeClickableMenu = null;
        helper.Tick();
        Point tile = Game1.player.getTileLocationPoint();
        Console.WriteLine($"player at {tile.X},{tile.Y}");
    }
    else
    {
        Console.WriteLine($"not understood: {line}");
    }
}
