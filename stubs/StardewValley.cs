// Stand-in for Stardew Valley 1.5, the game: only the members the mod calls. Shops sell a few real items at base prices.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using StardewValley.Menus;

namespace StardewValley
{
    public static class Game1
    {
        public const int up = 0;
        public static Farmer player;
        public static GameLocation currentLocation;
        public static IClickableMenu activeClickableMenu;
        public static LocationRequest locationRequest;
    }

    /// <summary>A field of the game's netcode.</summary>
    public class NetField<T>
    {
        public T Value;

        public T Get() => Value;

        public void Set(T value) => Value = value;
    }

    public class Farmer
    {
        /// <summary>In pixels, 64 to a tile.</summary>
        public NetField<Vector2> position = new NetField<Vector2>();
        public GameLocation currentLocation;
        /// <summary>0 up, 1 right, 2 down, 3 left.</summary>
        public int FacingDirection;

        public int getFacingDirection() => FacingDirection;

        public Point getTileLocationPoint() => new Point((int)position.Value.X / 64, (int)position.Value.Y / 64);
    }

    public class GameLocation
    {
        public string mapPath;
        public NetField<bool> isStructure = new NetField<bool>();
    }

    public class LocationRequest
    {
        public string Name;
        public GameLocation Location;
        public bool IsStructure;
    }

    public interface ISalable
    {
        string Name { get; }
    }

    public class Object : ISalable
    {
        public string Name { get; set; }
        public int Price { get; set; }
    }

    public static class Utility
    {
        public static Dictionary<ISalable, int[]> getAnimalShopStock() => Stock("Hay:50,Heater:2000,Milk Pail:1000");

        public static Dictionary<ISalable, int[]> getBlacksmithStock() => Stock("Copper Ore:75,Iron Ore:150,Coal:150");

        /// <summary>
        /// Ignores who and gives the same three items every time, unlike the game, whose fish shop
        /// stock varies with the farmer.
        /// </summary>
        public static Dictionary<ISalable, int[]> getFishShopStock(Farmer who) => Stock("Trout Soup:250,Bait:5,Crab Pot:1500");

        public static Dictionary<ISalable, int[]> getCarpenterStock() => Stock("Wood:10,Stone:20,Hardwood:50");

        public static Dictionary<ISalable, int[]> getSaloonStock() => Stock("Beer:400,Pizza:600,Salad:220");

        public static List<Object> getPurchaseAnimalStock() => Objects("Chicken:800,Dairy Cow:1500,Goat:4000,Pig:16000");

        /// <summary>A new stock of "name:price" items, each unlimited.</summary>
        internal static Dictionary<ISalable, int[]> Stock(string items) =>
            Objects(items).ToDictionary(item => (ISalable)item, item => new[] { item.Price, int.MaxValue });

        private static List<Object> Objects(string items) =>
            items.Split(',').Select(item => item.Split(':')).Select(pair => new Object { Name = pair[0], Price = int.Parse(pair[1]) }).ToList();
    }
}

namespace StardewValley.Locations
{
    public class SeedShop : GameLocation
    {
        public Dictionary<ISalable, int[]> shopStock() => Utility.Stock("Parsnip Seeds:20,Bean Starter:60,Potato Seeds:50");
    }
}

namespace StardewValley.Menus
{
    public abstract class IClickableMenu { }

    public class ShopMenu : IClickableMenu
    {
        public Dictionary<ISalable, int[]> itemPriceAndStock;

        public ShopMenu(Dictionary<ISalable, int[]> itemPriceAndStock, int currency = 0, string who = null,
            object on_purchase = null, object on_sell = null, string context = null)
        {
            // Keeps only the stock and drops the other arguments, unlike the game's ShopMenu,
            // which uses them.
            this.itemPriceAndStock = itemPriceAndStock;
        }
    }

    public class PurchaseAnimalsMenu : IClickableMenu
    {
        public List<Object> stock;

        public PurchaseAnimalsMenu(List<Object> stock)
        {
            this.stock = stock;
        }
    }
}
